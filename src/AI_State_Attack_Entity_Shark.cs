/*
 * Runs a shark's attack on a player in the water, and only on the host. Each frame the shark swims
 * at its target. Once the estimated time to reach the player drops to
 * startBiteAnimationTimeToDistance and the player is in clear view, the "Attack" animation is
 * triggered. Damage is dealt later, when the animation raises its "AttackPlayer" event. After a
 * bite the shark swims past along forward plus down for a random time, then heads back to where
 * the bite happened before handing over to circulationState. Damage taken during the attack adds
 * up, and at dmgTreshhold it forces that drive-by early and cancels the bite.
 */
#nullable disable
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Analytics;

public class AI_State_Attack_Entity_Shark : AI_State
{
    /// <summary>
    /// Base bite damage. AttackPlayerDamage scales it by the game mode's shark damage multiplier
    /// and truncates to int, so 30 with a multiplier of 1.5 gives 45, and with 0.33 gives 9.
    /// </summary>
    [SerializeField] int _attackPlayerDamage = 30;
    /// <summary>
    /// Compared with reachPointEstimater.TimeBetweenObjects: the bite animation starts once the
    /// shark is estimated to be at most this many seconds from the player.
    /// </summary>
    [SerializeField] float startBiteAnimationTimeToDistance = 0.8f;
    [SerializeField] float returnToAttackPointSpeedMultiplier = 1.5f;
    [SerializeField] float attackSwimSpeedMultiplier = 2f;
    [SerializeField] float attackRotationalMultiplier = 3;
    /// <summary>
    /// Caps currentBiteProgress and divides the distance to the player, so the approach speed is
    /// tied to the length of the bite animation.
    /// </summary>
    [SerializeField] float totallBiteAnimationDuration = 0.8f;
    float returnToLatestAttackPositionMaxDuration = 5f;
    /// <summary>
    /// A missed bite drives by for 1 to 2.5 seconds. A hit, or reaching the damage threshold,
    /// drives by for 4 to 6 seconds. ForceDriveBy picks the value.
    /// </summary>
    [SerializeField] float driveByMissMinimumDuration = 1f;
    [SerializeField] float driveByMissMaximumDuration = 2.5f;
    [SerializeField] float driveByHitMinimumDuration = 4f;
    [SerializeField] float driveByHitMaximumDuration = 6f;
    /// <summary>
    /// Sum of damage taken after the attack has started. Reaching it forces a long drive-by and
    /// blocks the bite.
    /// </summary>
    [SerializeField] float dmgTreshhold = 10f;
    /// <summary>
    /// Overwritten by every ForceDriveBy call, so the initial 4 only matters if DrivingBy were
    /// entered some other way.
    /// </summary>
    float currentDriveByDuration = 4f;
    [SerializeField] float findTargetCooldown = 1f;

    /// <summary>
    /// The shark aims 0.75 units above the player's transform rather than at its origin.
    /// </summary>
    Vector3 playerCameraOffset = new Vector3(0f, 0.75f, 0f);

    public AI_StateMachine_Shark stateMachineShark;
    public AI_State circulationState;
    SharkAttackState sharkAttackState;

    [SerializeField] GizmoBox biteBox;
    bool hasStartedAttackAnimation;

    public EstimatedTimeToReachPoint reachPointEstimater;

    /// <summary>
    /// True as soon as the substate leaves AggroToBitePlayer, which happens only through
    /// ForceDriveBy. AttemptAttack therefore deals damage at most once per approach.
    /// </summary>
    public bool HasBitten => sharkAttackState != SharkAttackState.AggroToBitePlayer;
    public int AttackPlayerDamage { get { return (int)(_attackPlayerDamage * GameModeValueManager.GetCurrentGameModeValue().sharkVariables.damageMultiplier); } }

    float currentDmgRecieved = 0f;

    [SerializeField] public AI_State dmgTreshholdState;

    private Vector3 latestBitePosition;
    private Vector3 drivebyDirection;
    private float driveByTimer;
    private float findTargetProgress;
    private float currentBiteProgress;

    private Raft_Network network;
    private bool damageTreshHoldReached;

    private bool hasStartedAttack;

    /// <summary>
    /// Called from EnterState. latestBitePosition starts at the shark's own position so
    /// ReturningToAttackLocation always has a point, and the damage counter restarts for each
    /// attack.
    /// </summary>
    void ResetState()
    {
        sharkAttackState = SharkAttackState.AggroToBitePlayer;
        driveByTimer = 0f;
        latestBitePosition = transform.position;
        hasStartedAttack = false;
        damageTreshHoldReached = false;
        currentDmgRecieved = 0f;
    }

    protected override void Start()
    {
        base.Start();
        stateMachineShark = (AI_StateMachine_Shark)stateMachine;
        stateMachineShark.animController.OnAnimationEvent += AnimationString;
        // Damage is only tracked on the host. Destroy checks the same flag before unsubscribing,
        // so the add and remove stay paired.
        if (Raft_Network.IsHost)
        {
            stateMachineShark.OnDamageTakenAction  += OnDamageTaken;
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

    public override void UpdateState()
    {
        // Clients return before base.UpdateState. All steering, targeting and substate changes
        // happen on the host.
        if (!Raft_Network.IsHost) return;
        base.UpdateState();

        //find player
        findTargetProgress += Time.deltaTime;

        // currentBiteProgress counts up only while the bite animation is running and is held at 0
        // otherwise. The speed formula below uses it to switch modes.
        if (hasStartedAttackAnimation)
        {
            //setup bite progress so the shark swims with speed based on the bite animation
            currentBiteProgress += Time.deltaTime;
            //Cap it so it doesnt move too fast
            if (currentBiteProgress > totallBiteAnimationDuration) currentBiteProgress = totallBiteAnimationDuration;
        }
        else
        {
            currentBiteProgress = 0;
        }

        // The target is re-chosen every findTargetCooldown seconds, so targetToAttack can change
        // mid-approach.
        if (findTargetProgress > findTargetCooldown)
        {
            stateMachineShark.FindAndSetTargetToAttack();
            findTargetProgress = 0;
        }

        Network_Player playerToAttack = stateMachineShark.targetToAttack;
        switch (sharkAttackState)
        {
            case SharkAttackState.AggroToBitePlayer:
                //if the player is not on a raft and is in the water too
                if (Helper.IsValidWaterTarget(playerToAttack))
                {
                    // Outside the bite animation the shark uses its normal movement and rotation
                    // speeds. The computed attack speed applies only once hasStartedAttack is set.
                    float currentSpeed = stateMachineShark.movement.MovementSpeed;
                    float currentRotation = stateMachineShark.movement.RotationSpeed;


                    //Calculat the speed the shark player needs to use to drive the animation of the bit
                    float newAttackSwimSpeed = 0;
                    // Before the animation starts, speed is distance divided by animation length:
                    // 8 m / 0.8 s = 10. During the animation it targets the player's position
                    // predicted with 1.5 and divides by duration/progress: at 0.4 s in, 8 m / (0.8
                    // / 0.4) = 4. Either result is capped at 15.
                    if(currentBiteProgress == 0)
                    {
                        newAttackSwimSpeed = Vector3.Distance(transform.position, playerToAttack.transform.position) / totallBiteAnimationDuration;
                    }
                    else
                    {
                        newAttackSwimSpeed = Vector3.Distance(transform.position, playerToAttack.MovementDeltaTracker.GetApproximateTrackedTransformPositionWithDeltaMovement(1.5f)) / (totallBiteAnimationDuration / currentBiteProgress);
                    }

                    //Cap it so it is not too fast
                    const float topSpeed = 15;
                    if (newAttackSwimSpeed > topSpeed) newAttackSwimSpeed = topSpeed;

                    //when attack has started, use the new multipliers
                    if (hasStartedAttack)
                    {
                        currentSpeed = newAttackSwimSpeed;
                        currentRotation *= attackRotationalMultiplier;
                    }

                    //Swim towards the player
                    if (stateMachine.movement.MovementType == MovementType.Rigidbody_LookObstruction)
                    {                      
                        stateMachine.movement.MoveLookObstruction_RigidBodyMove(stateMachine.transform, playerToAttack.transform.position + playerCameraOffset, currentSpeed, currentRotation, stateMachineShark.rigid);
                    }
                    else if (stateMachine.movement.MovementType == MovementType.GoldenRule)
                    {                        
                        stateMachine.movement.GoldenRuleMovement(playerToAttack.transform.position + playerCameraOffset, stateMachine.rigid, currentSpeed);
                    }
                    //Recalcule the estimated time it should have 2 reach the target so the attack animation can be played
                    reachPointEstimater.RecalculateEstimatedTime(playerToAttack.MovementDeltaTracker.GetApproximateTrackedTransformPositionWithDeltaMovement(1.5f), stateMachineShark.movement.MovementSpeed);

                    //When the shark has approached to a certain distance and the player is in clear view, start the attack animation
                    if (reachPointEstimater.TimeBetweenObjects <= startBiteAnimationTimeToDistance && Helper.HasClearVisionAndWithinRange(transform.position, playerToAttack.transform.position, stateMachineShark.obstructionMask, stateMachineShark.playerVisionRange) && !hasStartedAttack)
                    {
                        hasStartedAttack = true;                       
                        TriggerAttackAnimation();
                    }
                }
                else//back to idle
                {
                    // The target is null or no longer a valid water target, so the attack is
                    // abandoned.
                    stateMachine.ChangeState(circulationState);
                }
                break;

            case SharkAttackState.DrivingBy:
                //driving by for a certain length
                if (stateMachine.movement.MovementType == MovementType.Rigidbody_LookObstruction)
                {
                    // The steering point is always one drivebyDirection step ahead of the shark's
                    // current position, so the shark keeps travelling the same way for the whole
                    // drive-by.
                    stateMachine.movement.MoveLookObstruction_RigidBodyMove(stateMachine.transform, stateMachineShark.transform.position + drivebyDirection, stateMachineShark.movement.MovementSpeed, stateMachineShark.movement.RotationSpeed, stateMachineShark.rigid);
                }
                else if (stateMachine.movement.MovementType == MovementType.GoldenRule)
                {
                    stateMachine.movement.GoldenRuleMovement(stateMachineShark.transform.position + drivebyDirection, stateMachine.rigid, stateMachine.movement.MovementSpeed);
                }

                driveByTimer += Time.deltaTime;
                // When the timer ends the shark heads back to latestBitePosition. driveByTimer is
                // only reset in ResetState.
                if (driveByTimer >= currentDriveByDuration)
                {
                    sharkAttackState = SharkAttackState.ReturningToAttackLocation;
                }
                break;

            case SharkAttackState.ReturningToAttackLocation:
                // Within 3 units of the bite position, the return counts as finished.
                if (Vector3.Distance(stateMachineShark.transform.position, latestBitePosition) <= 3f)
                {
                    stateMachine.ChangeState(circulationState);
                }
                else
                {
                    if (stateMachine.movement.MovementType == MovementType.Rigidbody_LookObstruction)
                    {
                        stateMachine.movement.MoveLookObstruction_RigidBodyMove(stateMachine.transform, latestBitePosition, stateMachineShark.movement.MovementSpeed, stateMachineShark.movement.RotationSpeed, stateMachineShark.rigid);
                    }
                    else if (stateMachine.movement.MovementType == MovementType.GoldenRule)
                    {
                        stateMachine.movement.GoldenRuleMovement(latestBitePosition, stateMachine.rigid, stateMachine.movement.MovementSpeed);
                    }

                    //make shark stop early when the player exits the water (islands)
                    if(!Helper.IsValidWaterTarget(playerToAttack))
                    {
                        // The player has left the water, so the shark goes to the deep circulation
                        // state instead of continuing back.
                        stateMachineShark.ChangeState(stateMachineShark.circulationDeepState);
                        break;
                    }

                    //stop returning to attack location so that
                    if (Helper.HasClearVisionAndWithinRange(stateMachineShark.transform.position, playerToAttack.transform.position, stateMachineShark.obstructionMask, stateMachineShark.playerVisionRange))
                    {
                        // Seeing the player again requests this same attack state from the state
                        // machine, cutting the return short.
                        stateMachineShark.ChangeState(this);
                    }
                }
                break;

            default:
                break;
        }
    }

    float LerpMovementSpeedByDistance(float distance, float timeRemaining )
    {
        return 0f;
    }

    /// <summary>
    /// Damage only counts while this state is active and after the bite has been triggered. Once
    /// the sum reaches the threshold, every further hit calls ForceDriveBy again, which picks a new
    /// duration and bite position.
    /// </summary>
    void OnDamageTaken(float damage)
    {
        if (stateMachineShark.currentState == this && hasStartedAttack)
        {
            currentDmgRecieved += damage;

            if(currentDmgRecieved >= dmgTreshhold)
            {
                damageTreshHoldReached = true;
                ForceDriveBy();
            }
        }
    }

    public override void EnterState()
    {
        base.EnterState();
        ResetState();

        // The network component and the cast are fetched lazily here, because EnterState can run
        // before Start has set stateMachineShark.
        if (network == null)
        {
            network = ComponentManager<Raft_Network>.Value;
        }
        if (stateMachineShark == null) stateMachineShark = (AI_StateMachine_Shark)stateMachine;
        // Clients stop after the reset. Only the host picks a target.
        if (!Raft_Network.IsHost) return;
        stateMachineShark.FindAndSetTargetToAttack();
    }

    public override void OnWorldShift(Vector3 shift)
    {
        base.OnWorldShift(shift);
        // Stored world positions must move with the world shift, or the return trip would aim at a
        // stale spot.
        latestBitePosition -= shift;
    }
    /// <summary>
    /// Handler for animation events, subscribed in Start. The bite lands when the clip raises
    /// "AttackPlayer", not when the trigger is set.
    /// </summary>
    public void AnimationString(string animationName)
    {
        if (animationName == "AttackPlayer")
        {
            AttemptAttack();
        }
    }

    public void TriggerAttackAnimation()
    {
        hasStartedAttackAnimation = true;
        stateMachineShark.animController.SetTrigger("Attack");
    }

    public void ForceDriveBy(bool longDuration = true)
    {
        // true is used after a hit or the damage threshold, false after a miss. The current
        // position becomes the point to return to. forward (0,0,1) plus down gives (0,-1,1), a 45°
        // dive.
        if(longDuration)
        {
            currentDriveByDuration = Random.Range(driveByHitMinimumDuration, driveByHitMaximumDuration);
        }
        else
        {
            currentDriveByDuration = Random.Range(driveByMissMinimumDuration, driveByMissMaximumDuration);
        }
        
        latestBitePosition = stateMachineShark.transform.position;
        sharkAttackState = SharkAttackState.DrivingBy;
        drivebyDirection = stateMachineShark.transform.forward + Vector3.down;
    }


    /// <summary>
    /// Runs on every peer so the bite sound plays everywhere, but only the host deals damage. The
    /// victim is re-chosen as the closest water player within vision range, which may differ from
    /// targetToAttack.
    /// </summary>
    public void AttemptAttack()
    {
        hasStartedAttackAnimation = false;

        //Play Attack Sound
        Network_Player playerToAttack = Helper.ClosestPlayerInWaterToPoint(stateMachine.transform.position, stateMachineShark.playerVisionRange);
        if (stateMachineShark.soundemitter_bitePlayer != null)
        {
            stateMachineShark.soundemitter_bitePlayer.Play();
        }
        //Early out if there is no player to attack
        if(playerToAttack == null)
        {
            return;
        }

        if (!Raft_Network.IsHost)
        {
            return;
        }

        // Past the damage threshold the drive-by is already under way, so the bite is dropped.
        if (damageTreshHoldReached)
        {
            return;
        }

        // Cleared before the bite check. If the bite is skipped because the player stands on the
        // raft, the substate stays AggroToBitePlayer and the animation can trigger again.
        hasStartedAttack = false;

        if (!HasBitten && !playerToAttack.PersonController.HasRaftAsParent)
        {
            //Damage opject in the way still for testing
            IEnumerable<Collider> overlaps = biteBox.GetOverlaps(true, LayerMasks.MASK_Players, 1f);
            bool hitSucesfull = false;
            // Every overlapping collider on the player layer that has a Network_Entity in its
            // children is damaged, so one bite can hit several players. Any single hit makes the
            // drive-by long.
            foreach (Collider collider in overlaps)
            {
                Network_Entity networkEntity = collider.GetComponentInChildren<Network_Entity>();
                if (networkEntity != null)
                {
                    hitSucesfull = true;
                    network.hostNetwork.DamageEntity(networkEntity, null, AttackPlayerDamage, Vector3.zero, Vector3.zero, EntityType.Enemy);
                    if (networkEntity.IsDead)
                    {                        
                        AnalyticsHelper.CustomEventString(AnalyticsEvent.ANIMAL_KILLPLAYER, new Dictionary<string, object>() { { "AnimalType", AI_NetworkBehaviourType.Shark } });
                    }                
                }
            }

            if (hitSucesfull)
            {
                ForceDriveBy();
            }
            else
            {
                ForceDriveBy(false);
            }
        }

    }

    public override void OnStateChange<T>(params T[] parameters)
    {
        base.OnStateChange(parameters);
        // The first parameter becomes the target. A non-player value yields null through as, and
        // the next UpdateState then falls back to circulationState.
        stateMachineShark.targetToAttack = parameters[0] as Network_Player;
    }

    /// <summary>
    /// Substates inside the attack, in order: approach and bite, swim past, return.
    /// </summary>
    enum SharkAttackState
    {
        AggroToBitePlayer,
        DrivingBy,
        ReturningToAttackLocation,
    }

}
