/*
 * Host-side circling state for the shark. Each frame it circulates and, unless the game mode makes
 * sharks tame, rescans for the closest player in the water every checkForPlayersOriginCooldown
 * seconds. When the attack cooldown has run out, the target is valid and nextState is set, it
 * switches to nextState and passes the target along. Target points are picked around the raft,
 * widened by its bounds, at the local water height.
 */
#nullable disable
using UnityEngine;

public class AI_State_Circulate_Shark : AI_State_CirculateSpawn_Water
{
    public AI_State donePatrollingState;
    public float checkForPlayersOriginCooldown = 0.1f;
    float currentCirculationProgress;
    public float circulationDuration = 3f;
    public float checkForPlayersCurrentProgress;
    public float originAttackCooldown = 5f;
    public float currentAttackCooldown;
    public bool circulatesRaft = true;
    public WaterHeightState currentWaterHeightState = WaterHeightState.WaterHeight_NoTarget;

    AI_StateMachine_Shark stateMachineShark;

    protected override void Start()
    {
        base.Start();
        stateMachineShark = (AI_StateMachine_Shark)stateMachine;
    }

    public override void OnWorldShift(Vector3 shift)
    {
        base.OnWorldShift(shift);
    }

    public override void EnterState()
    {
        base.EnterState();
        // Zeroing the cooldown lets an attack start on the first frame a valid target is found
        // after entering.
        currentAttackCooldown = 0;
        if (stateMachineShark == null) stateMachineShark = (AI_StateMachine_Shark)stateMachine;
        targetPoint = GetValidTargetPoint();
        
    }

    public override void UpdateState()
    {
        if (!Raft_Network.IsHost) return;
        Circulate();

        //if the game is playing tame shark do not attack players
        if(GameModeValueManager.GetCurrentGameModeValue().sharkVariables.isTame)
        {
            return;
        }

        //search nearby players every x time
        checkForPlayersCurrentProgress += Time.deltaTime;
        // With 0.1 the closest-player lookup runs about ten times a second rather than every
        // frame.
        if (checkForPlayersCurrentProgress > checkForPlayersOriginCooldown)
        {
            checkForPlayersCurrentProgress = 0;
            //Set attack target
            stateMachineShark.targetToAttack = Helper.ClosestPlayerInWaterToPoint(stateMachine.transform.position, playerDistance);
        }

        //When setup go to next state
        currentAttackCooldown -= Time.deltaTime;

        //Attack
        if (currentAttackCooldown <= 0 && stateMachineShark.targetToAttack != null && nextState != null)
        {
            // A stricter test than non-null: the target must still be a valid water target.
            if (Helper.IsValidWaterTarget(stateMachineShark.targetToAttack))
            {
                stateMachine.ChangeState(nextState, stateMachineShark.targetToAttack);
            }
        
        }
    }

    public override void OnStateChange<T>(params T[] parameters)
    {
        base.OnStateChange(parameters);
    }

    protected override bool PlayerIsWithinRange()
    {
        //Do not bait or go close to players while the shark is tame
        if (GameModeValueManager.GetCurrentGameModeValue().sharkVariables.isTame)
        {
            return false;
        }

        return base.PlayerIsWithinRange();
    }

    protected override Vector3 GetValidTargetPoint()
    {
        if (circulatesRaft)
        {
            //Get Valid Point behind the bounds of the raft
            float getswidth = stateMachineShark.raftBounds == null ? 0 : stateMachineShark.raftBounds.HalfWidth;
            float getslenght = stateMachineShark.raftBounds == null ? 0 : stateMachineShark.raftBounds.HalfLength;
            Vector3 vector3 = stateMachineShark.GetRandomWaterPointInVision(20 + getswidth, 40 + getslenght, stateMachineShark.lockedPivot);
            
            float convertetdWaterHeight = stateMachineShark.waterPoint.GetWaterPoint(stateMachineShark.transform.position);
            // The enum's integer value is added as a vertical offset to the water height sampled
            // at the shark's current position, not at the chosen point.
            convertetdWaterHeight += (int)currentWaterHeightState;
            vector3.y = convertetdWaterHeight;

            return vector3;
        }
        else
        {
            return base.GetValidTargetPoint();
        }
    }
}
