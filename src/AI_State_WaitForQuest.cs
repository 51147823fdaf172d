/*
 * Polls every checkInterval whether the configured quest type is finished. On the first finish it
 * stops polling and, after waitBeforeSwapTime, changes to questDoneState. The timer is created in
 * Start, so UpdateState depends on Start having run first.
 */
using UnityEngine;

public class AI_State_WaitForQuest : AI_State
{
    public float waitBeforeSwapTime = 3;
    public float checkInterval = 1;
    public AI_State questDoneState;
    public QuestType questType;

    private TimerEventer timerEventer;

    private bool stateFired;

    protected override void Start()
    {
        base.Start();
        this.timerEventer = new TimerEventer(this.checkInterval, 0);
        this.timerEventer.OnTimerReached += CheckIfQuestDone;
    }

    public override void EnterState()
    {
        base.EnterState();
        ResetState();
    }

    public override void UpdateState()
    {
        base.UpdateState();

        if (stateFired)
        {
            return;
        }

        // Skipped once fired, so the quest check and OnFireState cannot run twice before the
        // delayed swap.
        this.timerEventer.DoUpdate(Time.deltaTime, true);
    }

    private void ResetState()
    {
        stateFired = false;
    }
    
    private void CheckIfQuestDone()
    {
        if (QuestProgressTracker.HasFinishedQuest(questType))
        {
           OnFireState();
        }
    }

    protected virtual void OnFireState()
    {
        stateFired = true;
        // Invoke finds SwapState by its name string, so renaming the method silently breaks the
        // delayed change.
        Invoke("SwapState", waitBeforeSwapTime);
    }

    protected virtual void SwapState()
    {
        stateMachine.ChangeState(questDoneState);
    }
}
