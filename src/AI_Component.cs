/*
 * Base behaviour for logic tied to one AI_State. It runs a per-frame hook only while that state is
 * active, and it gates state changes behind a cooldown. Subclasses override OnUpdateComponent,
 * OnEnterState and OnExitState, and they call SwitchState. SwitchState asks the state's machine to
 * change state and then stamps the time of the switch. A random offset can push that stamp
 * forward, so the next switch waits longer.
 */
using System;
using UnityEngine;

public class AI_Component : MonoBehaviour
{
    [Tooltip("Offsets the TimeStamp in Random-Range T seconds")] [SerializeField] float minimumSwitchStateCooldownOffsetT;
    [Tooltip("Offsets the TimeStamp in Random-Range T seconds")] [SerializeField] float maximumSwitchStateCooldownOffsetT;

    [SerializeField] float switchStateCooldown;

    public AI_State connectedState;

    protected float switchStateTimeStamp;

    public virtual bool CanSwitchState
    {
        get
        {
            // True once switchStateCooldown seconds have passed since the stamp. For example, with
            // a stamp of 10 and a cooldown of 2, switching is allowed from time 12 on. A stamp set
            // in the future delays this further.
            return (Time.time - switchStateTimeStamp >= switchStateCooldown);
        }
    }

    protected virtual void Awake()
    {
        // A state assigned in the inspector is kept, and only a missing one falls back to the
        // AI_State on this GameObject.
        if (connectedState == null)
        {
            connectedState = GetComponent<AI_State>();
        }
    }

    protected virtual void OnValidate()
    {
        // In the editor this always replaces connectedState with the AI_State on this GameObject.
        connectedState = GetComponent<AI_State>();
    }

    private void Update()
    {
        if (connectedState != null)
        {
            // Without a connected state, or while it is inactive, OnUpdateComponent never runs.
            if (connectedState.IsActive())
            {
                OnUpdateComponent();
            }
        }
    }

    protected virtual void OnUpdateComponent() { }

    public virtual void OnEnterState() { }
 
    public virtual void OnExitState() { }
 
    protected virtual bool SwitchState<T>(AI_State state, params T[] parameters)
    {
        if (CanSwitchState)
        {
            state.stateMachine.ChangeState<T>(state, parameters);
            // The stamp is taken after ChangeState, so the cooldown counts from the switch. The
            // return value tells callers whether a switch happened.
            switchStateTimeStamp = GetRandomCooldownTimeStamp();

            return true;
        }

        return false;
    }

    protected virtual bool SwitchState(AI_State state)
    {
        if (CanSwitchState)
        {
            state.stateMachine.ChangeState(state);
            switchStateTimeStamp = GetRandomCooldownTimeStamp();

            return true;
        }

        return false;
    }

    protected virtual float GetRandomCooldownTimeStamp()
    {
        // When both offsets are zero there is no random range, and the stamp is simply now.
        if (minimumSwitchStateCooldownOffsetT == maximumSwitchStateCooldownOffsetT && minimumSwitchStateCooldownOffsetT == 0f)
        {
            return Time.time;
        }

        // For example, offsets 1 and 3 at time 10 give a stamp between 11 and 13. With a cooldown
        // of 2, the next switch is then allowed between 13 and 15.
        return Time.time + UnityEngine.Random.Range(minimumSwitchStateCooldownOffsetT, maximumSwitchStateCooldownOffsetT);
    }

    public virtual void SetCooldownTimeStamp(float time)
    {
        // Subtracting the cooldown makes CanSwitchState turn true exactly time seconds from now.
        // For example, time 4, cooldown 2 and now 10 give a stamp of 12, and 12 + 2 = 14 = 10 + 4.
        switchStateTimeStamp = Time.time + time - switchStateCooldown;
    }
}
