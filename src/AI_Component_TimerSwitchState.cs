/*
 * On the host, advances a TimerEventer while the connected state is active and switches to
 * nextState once the timer expires. Entering the state restarts the timer.
 */
using UnityEngine;

public class AI_Component_TimerSwitchState : AI_Component
{
    [SerializeField] TimerEventer timer;
    [SerializeField] AI_State nextState;

    public override void OnEnterState()
    {
        base.OnEnterState();

        timer.ResetTimer();
    }

    protected override void OnUpdateComponent()
    {
        base.OnUpdateComponent();

        if (Raft_Network.IsHost) 
        {
            if (timer.IsTimeBeyondCooldown())
            {
                if (SwitchState(nextState))
                {
                    // The timer resets only after a successful switch. During the switch cooldown
                    // it stays expired, and the switch is retried every frame.
                    timer.ResetTimer();
                }
            }
            else
            {
                timer.DoUpdate(Time.deltaTime);
            }

        }
    }
}
