/*
 * Adds up damage received while its connected state is active. On the host, once the total reaches
 * damageThreshold, it switches to playerNearbyState if a player is within nearbyRadius of the
 * state machine, and otherwise to damageTakenState. The total resets each time the connected state
 * is exited.
 */
using UnityEngine;

public class AI_Component_DamageTakenSwitchState : AI_Component, INTERFACE_AI_Component_DamageTakenEvent
{
    [SerializeField] float damageThreshold = 1f;
    [SerializeField] float nearbyRadius = 5f;
    [SerializeField] AI_State damageTakenState;
    [SerializeField] float damageTaken = 0f;
    [SerializeField] AI_State playerNearbyState;

    public override void OnExitState()
    {
        base.OnExitState();

        // Resetting on exit makes damage count from the start of each visit to the state.
        damageTaken = 0f;
    }

    void INTERFACE_AI_Component_DamageTakenEvent.OnDamageTakenEvent(float damage, Vector3 hitPoint, Vector3 hitNormal, EntityType damageInflictorEntityType)
    {
        if (!Raft_Network.IsHost)
            return;

        if (!connectedState.IsActive())
            return;

        // For example, with a threshold of 1 and two hits of 0.6, the first hit gives 0.6 and does
        // nothing, while the second gives 1.2 and triggers a switch.
        damageTaken += damage;

        if (Raft_Network.IsHost && damageTaken >= damageThreshold)
        {
            // preference playerNearbyState if defined
            if(playerNearbyState != null)
            {
                if(Helper.ClosestPlayerToPoint(connectedState.stateMachine.transform.position, nearbyRadius, false, false) != null)
                {
                    // SwitchState can refuse during its cooldown. The total is kept in that case,
                    // so the next hit retries.
                    SwitchState(playerNearbyState);
                    return;
                }
                // else switch to the state following the damage taken event (if defined)
                else
                {
                    if (damageTakenState != null)
                    {
                        SwitchState(damageTakenState);
                        return;
                    }
                }
            }
            // if no preference state is set, switch to the damage taken state (if defined)
            else
            {
                if (damageTakenState != null)
                {
                    SwitchState(damageTakenState);
                }
            }
        }
    }
}
