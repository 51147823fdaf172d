/*
 * Host-side state that swims toward a SharkBait passed in through OnStateChange. Once within
 * biteRange it accumulates biteProgress, and when that reaches biteCooldown it calls the
 * overridable BiteBait hook.
 */
#nullable disable
using UnityEngine;

public class AI_State_BiteBait : AI_State
{
    [SerializeField] float biteRange = 3f;
    [SerializeField] float biteCooldown = 1f;
    SharkBait targetBait;

    [SerializeField] int biteDamage;
    [SerializeField] float biteProgress;

    public override void UpdateState()
    {
        if (!Raft_Network.IsHost) return;
        base.UpdateState();
        // targetBait must already be set by OnStateChange. Progress only grows while in range and
        // pauses, without resetting, when the shark drifts away.
        if (Vector3.Distance(stateMachine.transform.position, targetBait.transform.position) < biteRange)
        {
            //Bite the bait                  
            biteProgress += Time.deltaTime;
            if (biteProgress >= biteCooldown)
            {
                BiteBait(targetBait);
            }
        }
        else
        {
            MoveTowardsBait(targetBait);
        }
    }

    public override void OnStateChange<T>(params T[] parameters)
    {
        base.OnStateChange(parameters);
        // A parameter that is not a SharkBait becomes null here.
        targetBait = parameters[0] as SharkBait;
    }

  
    protected virtual void MoveTowardsBait(SharkBait targetBait)
    {             
        stateMachine.movement.GoldenRuleMovement(targetBait.transform.position, stateMachine.rigid, stateMachine.movement.MovementSpeed);
    }

    /// <summary>
    /// Empty by default; subclasses supply the actual bite.
    /// </summary>
    protected virtual void BiteBait(SharkBait targetBait)
    {      
    }

    void AttackBait(SharkBait p_targetBait)
    {
        p_targetBait.Damage(biteDamage);
        p_targetBait.isAttacked = true;
    }

    void InitiateAttack()
    {
        stateMachine.transform.SetParent(targetBait.transform);
    }

    void ReleaseBait(SharkBait p_targetBait)
    {
        p_targetBait.isAttacked = false;
    }

    public override RGD_AI_State SaveState()
    {
        return base.SaveState();
    }
}
