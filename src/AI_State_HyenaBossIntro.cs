/*
 * Plays the boss's opening leap, driven by the host. Entering the state places the boss at the
 * leash point of the Boss_OlofPart2 object of interest. The voice line handler only fires the jump
 * animation trigger; the leap itself starts in QuickFix. QuickFix runs once the intro quest is at
 * its last state and either the first voice line's full length has passed or, after 3 seconds, no
 * voice is playing. The leap follows a Bezier arc from the leash point to the boss land point over
 * jumpDuration seconds, then moves to nextState.
 */
using FMODUnity;
using UnityEngine;

public class AI_State_HyenaBossIntro : AI_State
{
    [SerializeField] private float startJumpDelay = 0.2f;
    [SerializeField] private float jumpHeight = 4;
    [SerializeField] private float jumpDuration = 1f;
    [SerializeField] private SO_VoiceLine lastIntroVoiceLine = null;
    [SerializeField] private AI_State nextState = null;

    private Boss_OlofPart2 olof = null;
    private AnimatorController animatorController = null;
    private bool hasJumped = false;
    private float jumpTime;
    private float fixTimer = 0f;
    private bool fixApplied = false;

    private bool shouldHaveJumpedFromLoad = false;

    protected override void Start()
    {
        base.Start();

        if (Raft_Network.IsHost)
        {
            Transform part2Transform = ObjectManager.GetObjectOfInterest(ObjectOfInterestType.Utopia_BossOlofPart2);
            if (part2Transform != null)
            {
                olof = part2Transform.GetComponent<Boss_OlofPart2>();
                if (olof != null)
                {
                    // This subscription is removed in Destroy.
                    olof.dialogue.OnVoiceLinePlayed += OnVoiceLinePlayed;
                }
            }

            AI_StateMachine_Animal animalSM = this.stateMachine as AI_StateMachine_Animal;
            // The animator comes from the animal state machine and is needed to fire the jump
            // trigger when the last intro line plays.
            animatorController = animalSM.animController;
        }
    }
    public override void EnterState()
    {
        base.EnterState();

        if (Raft_Network.IsHost)
        {
            // The lookup is retried here in case the object was not found at Start.
            if (olof == null)
            {
                Transform part2Transform = ObjectManager.GetObjectOfInterest(ObjectOfInterestType.Utopia_BossOlofPart2);
                if (part2Transform != null)
                {
                    olof = part2Transform.GetComponent<Boss_OlofPart2>();
                    if (olof != null)
                    {
                        olof.dialogue.OnVoiceLinePlayed += OnVoiceLinePlayed;
                    }
                }
            }

            if (olof != null)
            {
                stateMachine.transform.position = olof.leashPoint.position;
                stateMachine.transform.forward = olof.leashPoint.forward;
            }
        }

        
    }

    public override void UpdateState()
    {
        base.UpdateState();

        if (Raft_Network.IsHost)
        {

            if (hasJumped)
            {
                // For example, with jumpDuration 1, half a second after the leap starts the boss
                // is halfway along the arc.
                float normalizedTime = Mathf.Clamp01((Time.time - this.jumpTime) / this.jumpDuration);
                stateMachine.transform.position = Helper.GetBezierCurveValue(olof.leashPoint.position, olof.bossLandPoint.position, this.jumpHeight, normalizedTime);
                // The state changes only after the frame that places the boss exactly on the land
                // point.
                if (normalizedTime >= 1f)
                {
                    stateMachine.ChangeState(this.nextState);
                }
            }
            else
            {
                if (shouldHaveJumpedFromLoad && !fixApplied)
                {
                    QuickFix();
                    return;
                }
                if (!fixApplied)
                {
                    if (olof.questEvent_LarsIntro.IsAtMaxStateIndex)
                    {
                        this.fixTimer += Time.deltaTime;
                        // fixTimer grows only while the quest is at its last state, so the
                        // 3-second and voice-length checks both count from that moment.
                        if (this.fixTimer >= olof.dialogue.voiceDatas[0].totalVoiceLineDuration || (this.fixTimer > 3 && !olof.dialogue.IsVoiceActive))
                        {
                            QuickFix();
                        }
                    }
                }
            }
        }
    }

    #region EventHandlers
    protected override void Destroy()
    {
        base.Destroy();
        if (olof != null)
        {
            olof.dialogue.OnVoiceLinePlayed -= OnVoiceLinePlayed;
        }
        // Cancels any pending Invoke calls on this component.
        base.CancelInvoke();
    }

    private void OnVoiceLinePlayed(SO_VoiceLine voiceLine)
    {
        if (voiceLine == lastIntroVoiceLine)
        {
            animatorController.SetTrigger("Attack_BossJump");
        }
    }
    #endregion

    private void Jump()
    {
        // The Utopia boss-started quest is finished through an RPC at the moment the leap begins.
        QuestProgressTracker.FinishQuestRPC(QuestType.Utopia_Boss_Started);
        this.hasJumped = true;
        this.jumpTime = Time.time;
    }

    private void QuickFix()
    {
        // fixApplied keeps UpdateState from starting the leap a second time.
        this.fixApplied = true;
        Jump();
    }
}
