/*
 * Drives a shark through attacking a raft block, and all of its logic runs on the host. While
 * approaching, UpdateState gives priority to a visible player target, otherwise finds a block and
 * swims to it. Inside biteBlockRange, InitiateAttackOnBlock locks the shark in: it freezes the
 * rigidbody, parents the shark to the bait or the locked pivot, and stores a local bite point.
 * Each later update eases the shark to that point, turns it toward the block and bites every
 * attackRate seconds. The shark leaves for dive when the block is gone, destroyed, reinforced or
 * past its health limit, and dives or retreats once the damage it has taken reaches dmgTreshhold.
 * ExitState resets the shared flags and restores physics after a delay.
 */
using System.Collections.Generic;
using UnityEngine;

public class AI_State_Attack_Block_Shark : AI_State_Attack_Block
{
    /// <summary>
    /// Damage the shark can take in this state before OnDamageTaken sends it away;
    /// currentDmgRecieved holds the running total.
    /// </summary>
    [SerializeField] private float dmgTreshhold= 30.0f;

    //A target block is found
    public Block currentTargetBlock;

    /// <summary>
    /// For square blocks, y raises the bite point above the block centre and z moves it back toward
    /// the shark along the horizontal line between them.
    /// </summary>
    [SerializeField] private Vector3 offsetBlock;

    /// <summary>
    /// Used like offsetBlock, but measured from the collider point of a triangular block that is
    /// closest to the shark.
    /// </summary>
    [SerializeField] private Vector3 offsetTriangular;

    [SerializeField] private Vector3 offsetBait;

    /// <summary>
    /// AttackBlock deals damage only while this is true; FindBlockToAttack or OnStateChange sets
    /// it, and ExitState clears it.
    /// </summary>
    public bool foundBlockToAttack = false;

    //The shark is charging but hasnt done bite damage and doesnt have a position locked in
    public bool startedBitingBlock = false;

    /// <summary>
    /// Distance from the shark to the block centre at which UpdateState locks in and starts biting.
    /// </summary>
    private float biteBlockRange = 4f;

    /// <summary>
    /// Set by InitiateAttackOnBlock; it switches UpdateState to the biting branch and stops
    /// OnBlockIsPlaced from changing the target.
    /// </summary>
    public bool isBitingRaft = false;

    private AI_StateMachine_Shark stateMachineShark;

    /// <summary>
    /// Block health when biting began; DealDamageToBlock subtracts MaxHealth from it to get the
    /// health at which the shark breaks off.
    /// </summary>
    private int initialTargetBlockHealth;

    private bool isTargetBlockSharkBait = false;

    private float currentDmgRecieved = 0f;

    /// <summary>
    /// Closest collider point of a triangular block, in the locked pivot's local space, so it
    /// follows the pivot as it moves.
    /// </summary>
    private Vector3 biteVertexLocalPosition;

    /// <summary>
    /// Bite point in the local space of the shark's parent (the bait block or the locked pivot),
    /// which is why it is applied to localPosition.
    /// </summary>
    private Vector3 targetBitePoint = new Vector3();

    protected override void Awake()
    {
        base.Awake();
        stateMachineShark = stateMachine as AI_StateMachine_Shark;
    }

    protected override void Start()
    {
        base.Start();
        // Only the host reacts to damage and new blocks, matching UpdateState and EnterState,
        // which also return early on clients.
        if (Raft_Network.IsHost)
        {
            stateMachineShark.OnDamageTakenAction += OnDamageTaken;
            BlockCreator.PlaceBlockCallStack += OnBlockIsPlaced;
        }
    }

    protected override void Destroy()
    {
        base.Destroy();
        if (Raft_Network.IsHost)
        {
            stateMachineShark.OnDamageTakenAction -= OnDamageTaken;
        }
    }

    private void OnDestroy()
    {
        // Removing a handler that was never added leaves a C# event unchanged, so this line also
        // runs harmlessly on clients.
        BlockCreator.PlaceBlockCallStack -= OnBlockIsPlaced;
    }

    private void OnDrawGizmos()
    {
        if (currentTargetBlock != null && isBitingRaft)
        {
            Gizmos.color = Color.red;
            Gizmos.DrawSphere(currentTargetBlock.transform.position, 0.2f);
            Gizmos.color = Color.white;
            // White marks the bite point and magenta the triangular-block vertex, both turned back
            // into world space from the pivot's local space.
            Gizmos.DrawSphere(stateMachineShark.lockedPivot.TransformPoint(targetBitePoint), 0.2f);
            Gizmos.color = Color.magenta;
            Gizmos.DrawSphere(stateMachineShark.lockedPivot.TransformPoint(biteVertexLocalPosition), 0.2f);
        }
    }

    public void StartAttackingBlock(Block p_targetBlock)
    {
        // Flags the bite as started and deals one hit at once; the hit lands only if
        // foundBlockToAttack is already set.
        startedBitingBlock = true;
        AttackBlock(p_targetBlock);
    }

    public bool CheckBlockDiveAwayFromBlock()
    {
        if (foundBlockToAttack)
        {

            // Once a target has been chosen, the shark dives if the block is missing, destroyed or
            // reinforced, and the return value tells callers that the state changed.
            if (currentTargetBlock == null || currentTargetBlock.Health <= 0 || (currentTargetBlock is SharkBait && currentTargetBlock.Health <= 0) || currentTargetBlock.Reinforced)
            {
                bitingBlock = false;
                stateMachineShark.animController.SetBool("BitingRaft", false);
                stateMachineShark.StopParticleWaterSplash();
                stateMachineShark.ChangeState(stateMachineShark.diveState);
                return true;
            }
        }
        return false;
    }

    public void InitiateAttackOnBlock(Block p_targetBlock)
    {
        // A kinematic body with zero velocity stops physics from moving the shark while it is
        // parented and placed by hand; ExitState undoes this after a delay.
        stateMachineShark.rigid.isKinematic = true;
        stateMachineShark.rigid.velocity = Vector3.zero;

        isBitingRaft = true;

        initialTargetBlockHealth = p_targetBlock.Health;

        stateMachineShark.animController.SetBool("BitingRaft", true);

        isTargetBlockSharkBait = p_targetBlock is SharkBait; 

        if (isTargetBlockSharkBait)
        {
            //Set the shark as a child of the block so that the shark will follow the block around if the block gets picked up
            stateMachineShark.transform.SetParent(p_targetBlock.transform);

        }
        else
        {
            //Set this line to be the parent of the shark so that the animations can rotate it without causing the shark to dive
            stateMachineShark.transform.SetParent(stateMachineShark.lockedPivot);
        }


        // The point is returned in the local space of the transform the shark was just parented
        // to, so UpdateState can apply it to localPosition.
        targetBitePoint = CalculateLocalBitePosition(p_targetBlock, isTargetBlockSharkBait);



        
        isBitingRaft = true;
        DoBiteSoundAndParticles();


    }

    /// <summary>
    /// Builds a bite point a little in front of the target. For bait and square blocks it starts at
    /// the block centre, raises it by the offset's y and moves it toward the shark by z; for
    /// triangular foundations it starts at the collider point nearest the shark. The result is
    /// local to the bait block for bait and local to the locked pivot otherwise.
    /// </summary>
    public Vector3 CalculateLocalBitePosition(Block targetBlock, bool isTargetBlockSharkBait)
    {
        Vector3 targetBlockpos = targetBlock.transform.position;
        Vector3 sharkPos = transform.position;
        //Keep it at the same level as the block so that we dont try to look up or down at it
        sharkPos.y = targetBlockpos.y;

        Vector3 targetPos = Vector3.zero;
        
        if (isTargetBlockSharkBait)
        {
            // Example: shark at (10,0,0), bait at the origin and offsetBait.z of 2 give a
            // direction of (-1,0,0) and a point at (2, offsetBait.y, 0).
            Vector3 dirToTarget = (targetBlockpos - sharkPos).normalized;
            targetPos = targetBlock.transform.position + new Vector3(0, offsetBait.y, 0);
            targetPos -= (dirToTarget * offsetBait.z);

        }

        else if (Block.IsBlockIndexFoundationTriangular(targetBlock.buildableItem.UniqueIndex))
        {
            //Get the meshcollider
            var meshCollider = targetBlock.GetComponentInChildren<MeshCollider>();
            // The closest point on the collider puts the bite on the triangle's nearest surface
            // rather than at its transform centre.
            var vertex = Physics.ClosestPoint(sharkPos, meshCollider, meshCollider.bounds.center, meshCollider.transform.rotation);
            // Flattening the point to the block's height keeps the step toward the shark
            // horizontal.
            vertex.y = targetBlockpos.y;

            //Calculate the dir from the closest point to the shark
            var dirToShark = (sharkPos - vertex).normalized;

            Vector3 newTargetPos = vertex;
            newTargetPos += dirToShark * offsetTriangular.z;
            newTargetPos.y += offsetTriangular.y;

            //Set a point towards the shark
            targetPos = newTargetPos;

            //Set the local bite position so that we can take the vertex position in a later state(to rotate the shark towards the vertex etc)
            biteVertexLocalPosition = stateMachineShark.lockedPivot.transform.InverseTransformPoint(vertex);
        }

        else
        {
            Vector3 dirToTarget = (targetBlockpos - sharkPos).normalized;
            targetPos = targetBlock.transform.position + new Vector3(0, offsetBlock.y, 0);
            targetPos -= (dirToTarget * offsetBlock.z);
        }

        // Non-bait targets use the locked pivot, matching the parent set in InitiateAttackOnBlock.
        if (!isTargetBlockSharkBait)
        {
            return stateMachineShark.lockedPivot.transform.InverseTransformPoint(targetPos);
        }
        return targetBlock.transform.InverseTransformPoint(targetPos);
    }

    /// <summary>
    /// Each frame it covers the fraction Time.deltaTime × MovementSpeed of the remaining gap, so
    /// the motion eases in; at speed 5 and 60 fps that is about 8% per frame, and Lerp clamps a
    /// factor above 1 to a snap.
    /// </summary>
    public void LerpTowardsTargetBitePoint(Transform p_transform ,Vector3 targetPoint,bool localPosition)
    {
        if (localPosition) {
            p_transform.localPosition = Vector3.Lerp(p_transform.localPosition, targetPoint, Time.deltaTime * stateMachineShark.movement.MovementSpeed);
        } else
        {
            p_transform.position = Vector3.Lerp(p_transform.position, targetPoint, Time.deltaTime * stateMachineShark.movement.MovementSpeed);

        }

    }

    public void DoBiteSoundAndParticles()
    {
        stateMachineShark.PlayParticleWaterSplash();

        stateMachineShark.newBiteSound.Play();

        // The idle sound is silenced while biting; ExitState starts it again.
        stateMachineShark.soundemitter_idle.Stop();
    }

    void OnDamageTaken(float damage) {
        // Damage counts only while this state is active, and ExitState resets the total. With a
        // threshold of 30, hits of 12, 12 and 10 send the shark away on the third hit.
        if (stateMachineShark.currentState == this)
        {
            currentDmgRecieved += damage;
            if (currentDmgRecieved >= dmgTreshhold)
            {
                stateMachineShark.ChangeState(stateMachineShark.GetDiveOrRetreatState(5f));
            }
        }
    }

    public override void UpdateState()
    {
        // Only the host runs the attack logic.
        if (!Raft_Network.IsHost) return;

        base.UpdateState();

        if (isBitingRaft) {
            CheckBlockDiveAwayFromBlock();
            if (currentTargetBlock != null)
            {
                LerpTowardsTargetBitePoint(stateMachineShark.transform, targetBitePoint ,true);

                // Holds the world point that LookAt aims at: the block centre, or the stored
                // vertex for triangular blocks.
                var dirToTarget = currentTargetBlock.transform.position;

                //If it is a triangular block, then we will be looking at the vertex inseted
                if (Block.IsBlockIndexFoundationTriangular(currentTargetBlock.buildableItem.UniqueIndex))
                {
                    //Take the vertex instead and its local position on the raft
                    dirToTarget = stateMachineShark.lockedPivot.transform.TransformPoint(biteVertexLocalPosition);
                }

                //Currently rotates the whole shark towards the block rather than just the head
                stateMachine.transform.LookAt(dirToTarget);
                // Keeping only the yaw stops LookAt from tilting the shark toward a target above
                // or below it.
                stateMachine.transform.eulerAngles = new Vector3(0, stateMachine.transform.eulerAngles.y, 0);

                // With attackRate at 0.4, a bite lands about every 0.4 seconds (about 24 frames at
                // 60 fps), and the reset to zero drops any overshoot.
                attackProgress += Time.deltaTime;
                if (attackProgress >= attackRate)
                {
                    AttackBlock(currentTargetBlock);
                    attackProgress = 0;
                }
                return;
            }
        }

        else
        {   
            // A player who can be seen and is in range, and who is a valid water target, takes
            // priority over the block unless the game mode marks sharks as tame.
            if (stateMachineShark.targetToAttack != null 
                && !GameModeValueManager.GetCurrentGameModeValue().sharkVariables.isTame 
                && Helper.HasClearVisionAndWithinRange(stateMachineShark.transform.position, stateMachineShark.targetToAttack.transform.position, stateMachineShark.obstructionMask, stateMachineShark.playerVisionRange) 
                && Helper.IsValidWaterTarget(stateMachineShark.targetToAttack))
            {
                stateMachineShark.ChangeState(stateMachineShark.wayPointChaseState);
                return;
            }
            if (currentTargetBlock == null)
            {
                currentTargetBlock = FindBlockToAttack();
            }
            // Without a usable block, the shark returns to circling at the surface, and the state
            // machine gets a 10 second search-block cooldown.
            if (currentTargetBlock == null || currentTargetBlock.Reinforced)
            {
                stateMachineShark.SetSearchBlockProgressCooldown(10f);
                stateMachineShark.ChangeState(stateMachineShark.circulationSurfaceState);
                return;
            }
            if (currentTargetBlock != null)
            {
                MoveTowardsTargetBlock(currentTargetBlock);

                // Measured in full 3D to the block centre; once inside biteBlockRange the shark
                // locks in, and later updates take the biting branch.
                if ((Vector3.Distance(stateMachineShark.transform.position, currentTargetBlock.transform.position) < biteBlockRange))
                {
                    //Lock in
                    InitiateAttackOnBlock(currentTargetBlock);
                }
            }
        }
    }


    public override void EnterState()
    {
        if (!Raft_Network.IsHost) return;

        base.EnterState();
        // Guards against the cached state machine reference not being set yet.
        if(stateMachineShark == null)
        {
            stateMachineShark = stateMachine as AI_StateMachine_Shark;
        }
        if(stateMachineShark.targetToAttack == null)
        {
            stateMachineShark.FindAndSetTargetToAttack();
        }
    }

    public override void ExitState()
    {
        // These effects are reset before the host check, so clients also stop the bite sound and
        // splash.
        stateMachineShark.newBiteSound.Stop();
        stateMachineShark.soundemitter_idle.Play();
        stateMachineShark.StopParticleWaterSplash();

        if (!Raft_Network.IsHost) return;

        base.ExitState();

        isBitingRaft = false;

        initialTargetBlockHealth = 0;

        foundBlockToAttack = false;
        currentTargetBlock = null;

        attackProgress = 0;

        //Reset the accumulated dmg
        currentDmgRecieved = 0;

        //Remove shark from being a child
        stateMachineShark.transform.SetParentSafe(null);

        stateMachineShark.animController.SetBool("BitingRaft", false);

        // Physics returns only after 1.5 seconds; DelayedKinematicRemoval first checks that the
        // shark and its rigidbody still exist.
        Invoke(nameof(DelayedKinematicRemoval), 1.5f);

    }

    public override void OnStateChange<T>(params T[] parameters)
    {
        base.OnStateChange(parameters);

        // The first parameter becomes the target (null if it is not a Block), and setting
        // foundBlockToAttack lets bites deal damage without a search.
        currentTargetBlock = parameters[0] as Block;
        foundBlockToAttack = true;
    }

    protected override Block FindBlockToAttack()
    {
        var result = base.FindBlockToAttack();
        if(result != null)
        {
            foundBlockToAttack = true;
        }
        return result;
    }

    /// <summary>
    /// Stricter than the base filter: it rejects reinforced blocks and accepts only three item
    /// indexes, and it is used when a new placement may replace the target.
    /// </summary>
    private bool IsBlockIndexViableForBiting(Block block)
    {
        if (block.Reinforced)
        {
            return false;
        }
        int uniqueIndex = block.buildableItem.UniqueIndex;

        if (uniqueIndex == 2 || uniqueIndex == 8 || uniqueIndex == 189)
        {
            return true;
        }
        return false;
    }

    private void OnBlockIsPlaced(Block block, Network_Player player, bool temp, int temp2)
    {
        // The target changes only while approaching, never once locked in, and only to a viable
        // block nearer than the current target.
        if(stateMachineShark.currentState == this && currentTargetBlock != null && !isBitingRaft)
        {
            if (IsBlockIndexViableForBiting(block))
            {
                if (Vector3.Distance(block.transform.position, stateMachineShark.transform.position) < Vector3.Distance(currentTargetBlock.transform.position, stateMachineShark.transform.position))
                {
                    //We found the new closest block otherwise
                    currentTargetBlock = block;
                }
            }
        }
    }

    private void MoveTowardsTargetBlock(Block p_block)
    {
        stateMachineShark.movement.GoldenRuleMovement(p_block.transform.position, stateMachineShark.rigid, stateMachine.movement.MovementSpeed);
    }

    private void DelayedKinematicRemoval()
    {
        if (stateMachineShark != null && stateMachineShark.rigid != null)
        {
            stateMachineShark.rigid.isKinematic = false;
        }
    }

    private void AttackBlock(Block p_targetBlock)
    {
        if (foundBlockToAttack) {
            DealDamageToBlock(p_targetBlock);

            // Wood particles are skipped for bait.
            if (!(p_targetBlock is SharkBait))
            {
                stateMachineShark.PlayParticleWood();
            }

            CheckBlockDiveAwayFromBlock();
        }
    }

    /// <summary>
    /// Hits for attackBlockDamage and dives if the block is reinforced or its health falls to the
    /// limit of initial health minus MaxHealth. For example, initial health 100 and MaxHealth 100
    /// give a limit of 0, so biting goes on until the block is destroyed.
    /// </summary>
    private void DealDamageToBlock(Block p_targetBlock)
    {
        p_targetBlock.Damage(attackBlockDamage);
        int healthLimit = initialTargetBlockHealth - p_targetBlock.MaxHealth;

        if (p_targetBlock.Reinforced)
        {
            stateMachineShark.ChangeState(stateMachineShark.diveState);
        }
        if (p_targetBlock.Health <= healthLimit)
        {
            stateMachineShark.ChangeState(stateMachineShark.diveState);
            if (p_targetBlock != null && p_targetBlock.Health > 0)
            {
                if (!isTargetBlockSharkBait)
                {
                    // Surviving non-bait blocks have their new health sent over the network; bait
                    // and destroyed blocks do not.
                    BlockCreator.UpdateHealthNetwork(p_targetBlock);
                }
            }
            return;
        }
        if (p_targetBlock != null && p_targetBlock.Health > 0)
        {
            if (!isTargetBlockSharkBait)
            {
                BlockCreator.UpdateHealthNetwork(p_targetBlock);
            }
        }
    }

    /// <summary>
    /// Uses the walkable blocks of the raft bounds when those are set, and otherwise falls back to
    /// every placed block.
    /// </summary>
    protected override List<Block> GetAttackableBlocks()
    {
        if(stateMachineShark == null || stateMachineShark.raftBounds == null)
        {
            return base.GetAttackableBlocks();
        }

        return stateMachineShark.raftBounds.walkableBlocks;
    }
}
