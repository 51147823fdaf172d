/*
 * Runs an NPC that walks a waypoint circulation, sometimes walks off to points of interest and
 * stops to wait during dialogue. Start wires the child model, animator, dialogue and head-tracking
 * IK together. Interest handling and state switching run only on the host. While circulating, the
 * host advances an interest timer; when it fires, a free interest point is claimed and passed to
 * the move-to-interest state, and active dialogue voice switches to the wait state.
 */
using UnityEngine;

public class AI_Statemachine_NPC : AI_StateMachine_Animal
{
    [SerializeField]
    private AI_State_Waypoint_Circulation state_circulation;

    [SerializeField]
    private AI_State_MoveToInterest state_moveToInterest;

    [SerializeField]
    private AI_State_Wait_Dialogue state_waitDialogue;

    [SerializeField]
    private AI_Dialogue aiDialogue;

    [SerializeField]
    private AI_Interest aiInterest;

    [SerializeField]
    private TimerEventer interestTimer;

    [SerializeField]
    private Transform modelParent; 

    [HideInInspector]
    public NPC_Model npcModel;

    [HideInInspector]
    public DialogueHeadtrackingIKConnection dhIK; 

    public override void Start()
    {
        base.Start();

        SetupNPC();

        if (Raft_Network.IsHost)
        {
            // Only the host subscribes, which matches the unsubscribe in OnDestroy.
            interestTimer.OnTimerReached += OnHandleInterest;
        }
    }

    public override void OnDestroy()
    {
        base.OnDestroy();
        if (Raft_Network.IsHost)
        {
            interestTimer.OnTimerReached -= OnHandleInterest;
        }
    }

    private void OnAnimatorMessage(string message)
    {
        if (message == "Footstep")
        {
            // Footstep messages come from the AnimatorMessageForwarder hooked up in SetupNPC.
            Animation_Footstep();
        }
    }

    private void OnHandleInterest()
    {
        //Interest point will be handled on the host
        if (aiInterest.HasInterest && currentState == state_circulation)
        {
            var interest = aiInterest.GetValidInterest();
            if (interest != null)
            {
                // The interest is marked occupied before it is handed to the move state as that
                // state's argument.
                interest.Occupy(true);
                ChangeState(state_moveToInterest, interest);
            }
        }
    }

    protected override void UpdateStateMachine()
    {
        base.UpdateStateMachine();


        if (Raft_Network.IsHost)
        {
            if (currentState == state_circulation)
            {
                // The timer only advances during circulation, so interest checks pause while the
                // NPC is busy elsewhere.
                interestTimer.DoUpdate(Time.deltaTime);

                // Voice activity only interrupts circulation, not other states.
                if (aiDialogue.IsVoiceActive)
                {
                    ChangeState(state_waitDialogue);
                }
            }
        }
    }

    private void SetupNPC()
    {
        // The NPC model is expected to be the first child of modelParent.
        Transform model = modelParent.GetChild(0);

        if (model == null)
        {
            Debug.Log("Can't find model for " + transform.name, gameObject);
        }

        movement.model = model;
        npcModel = model.GetComponentInChildren<NPC_Model>();
        // The animator is searched for across this whole hierarchy, not only under the model. It
        // has to be assigned before the dialogue takes the controller and before the forwarder
        // lookup on the next lines.
        animController.animator = GetComponentInChildren<Animator>();
        aiDialogue.animatorController = animController;
        AnimatorMessageForwarder messageForwarder = animController.animator.GetComponent<AnimatorMessageForwarder>();

        if (messageForwarder != null)
        {
            messageForwarder.OnAnimatorMessage += OnAnimatorMessage;
        }

        dhIK = model.GetComponentInChildren<DialogueHeadtrackingIKConnection>();
        if (dhIK != null)
        {
            dhIK.headIK = model.GetComponentInChildren<HeadTrackingIK>();
            // Head tracking only starts when a dialogue component is present to drive it.
            if (aiDialogue != null)
            {
                dhIK.ManuallStart(aiDialogue);
            }
        }
    }
}
