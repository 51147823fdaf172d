/*
 * Moves an NPC through a visit to an interest point: it walks to the point's entry transform,
 * turns to face the interact transform's forward, plays the interaction for a configured time,
 * then walks back to where it entered this state and switches to the exit state. UpdateState
 * advances the private InteractState phase once per frame. OnStateChange supplies the target and
 * marks it occupied, and ExitState releases it. Movement, timers and occupancy run only on the
 * host, while every peer toggles head IK snap rotation on enter and exit.
 */
using UnityEngine;

public class AI_State_InteractWithInterest : AI_State
{
    /// <summary>
    /// State to switch to when no interest is set, or when the walk back to the entry position
    /// ends.
    /// </summary>
    [SerializeField] private AI_State exitState;
    [SerializeField] private float movementSpeed = 5f;
    [SerializeField] private float rotationSpeed = 6f;
    /// <summary>
    /// Angle in degrees between the model's forward and the interact point's forward below which
    /// turning counts as finished.
    /// </summary>
    [SerializeField] private float minValidRotationAngle = 5f;
    [SerializeField] private float animationLerpSpeed = 3f;
    [SerializeField] private AnimatorController animatorController;
    [SerializeField] private AI_Dialogue dialogue;

    private AI_Statemachine_NPC statemachineNPC;
    private InterestPoint aiInterest;

    enum InteractState
    {
        MoveToInteractPoint,
        RotTo,
        Interacting,
        MoveToExitPoint,
    }

    private InteractState interactState;
    private float interactTimer;
    /// <summary>
    /// Makes the exit animation and the hand-item hide run once, because the Interacting phase
    /// keeps running through endAnimationDelay.
    /// </summary>
    private bool exitAnimationApplied;
    /// <summary>
    /// Host position when the state was entered, used as the walk-back target in MoveToExitPoint.
    /// </summary>
    private Vector3 stateMachineEntryPosition;
    private Transform handItem;

    /// <summary>
    /// Editor validation hook that fills the animator from a parent when it is unset.
    /// </summary>
    public void OnValidate()
    {
        if (animatorController == null)
        {
            animatorController = GetComponentInParent<AnimatorController>();
        }
    }

    public override void EnterState()
    {
        base.EnterState();
        statemachineNPC = stateMachine as AI_Statemachine_NPC;
        interactState = InteractState.MoveToInteractPoint;

        // Snap rotation is turned off for this state on every peer, and ExitState turns it back
        // on.
        if (statemachineNPC.dhIK != null && statemachineNPC.dhIK.headIK != null)
        {
            statemachineNPC.dhIK.headIK.allowSnapRotation = false;
        }

        if (!Raft_Network.IsHost)
        {
            return;
        }
        // These are reset on each entry, so a reused state instance starts a fresh interaction.
        stateMachineEntryPosition = stateMachine.transform.position;
        interactTimer = 0f;
        exitAnimationApplied = false;

        stateMachine.movement.SetMovementType(MovementType.Translate);
        stateMachine.movement.SetMovementSpeed(movementSpeed, true);
        stateMachine.movement.SetRotationSpeed(rotationSpeed, true);
    }

    public override void ExitState()
    {
        base.ExitState();

        if (statemachineNPC.dhIK != null && statemachineNPC.dhIK.headIK != null)
        {
            statemachineNPC.dhIK.headIK.allowSnapRotation = true;
        }

        if (!Raft_Network.IsHost)
        {
            return;
        }

        if (aiInterest != null)
        {
            aiInterest.Occupy(false);
            if (dialogue != null)
            {
                dialogue.allowTalkingAnimator = true;
            }
        }
    }

    public override void OnStateChange<T>(params T[] parameters)
    {
        base.OnStateChange(parameters);
        if (!Raft_Network.IsHost)
        {
            return;
        }

        // The cast through object lets a generic T be cast, and a first parameter of any other
        // type throws InvalidCastException.
        aiInterest = (InterestPoint)(object)parameters[0];
        if (aiInterest != null)
        {
            aiInterest.Occupy(true);
            if (dialogue != null)
            {
                dialogue.allowTalkingAnimator = aiInterest.interestPointData.allowTalkingAnimator;
            }
            // Looks up a child of the model's hand parent by name; if no child matches, Find
            // yields null and no item is ever shown.
            if (aiInterest.interestPointData.handItemName != string.Empty)
            {
                handItem = statemachineNPC.npcModel.handParent.Find(aiInterest.interestPointData.handItemName);
            }
            else
            {
                handItem = null;
            }
        }
    }

    public override void UpdateState()
    {
        base.UpdateState();

        if (!Raft_Network.IsHost)
        {
            return;
        }

        // If OnStateChange gave no interest, the state leaves on its first host update.
        if (aiInterest == null)
        {
            stateMachine.ChangeState(exitState);
            return;
        }

        switch (interactState)
        {
            case InteractState.MoveToInteractPoint:
                Vector3 interactPointPosition = aiInterest.entryPoint.position;
                stateMachine.movement.Move_Translate(stateMachine.transform, interactPointPosition, stateMachine.movement.MovementSpeed);
                stateMachine.movement.Look(stateMachine.movement.model, interactPointPosition, stateMachine.movement.RotationSpeed, true);
                // Within 0.1 units the NPC snaps onto the entry point, so the next phase starts
                // exactly there.
                if (Vector3.Distance(stateMachine.transform.position, interactPointPosition) < 0.1f)
                {
                    stateMachine.transform.position = interactPointPosition;
                    interactState = InteractState.RotTo;
                }
                break;

            case InteractState.RotTo:
                // Eases the animator's Speed toward 0 while turning; at 60 fps with a lerp speed
                // of 3, each frame closes 5% of the remaining gap.
                animatorController.SetFloat("Speed", Mathf.Lerp(animatorController.GetFloat("Speed"), 0f, Time.deltaTime * animationLerpSpeed));
                Vector3 interactPointDirection = aiInterest.interactPoint.forward;
                stateMachine.movement.model.rotation = Quaternion.Lerp(stateMachine.movement.model.rotation, Quaternion.LookRotation(interactPointDirection, Vector3.up), Time.deltaTime * stateMachine.movement.RotationSpeed);

                // The rotation lerp only approaches the target, so this threshold is what ends the
                // phase and starts the interaction.
                if (Mathf.Abs(Vector3.Angle(stateMachine.movement.model.forward, interactPointDirection)) < minValidRotationAngle)
                {
                    ApplyAnimationProperties(aiInterest, AIStateEvent.EnterState);
                    FMODUnity.RuntimeManager.PlayOneShotSafe(aiInterest.interestPointData.eventRef_startInteract, stateMachine.movement.model.position);
                    interactState = InteractState.Interacting;
                }
                break;

            case InteractState.Interacting:
                interactTimer += Time.deltaTime;
                // Keeps translating toward the interact point while the timer runs, carrying the
                // NPC from the entry point onto the interact point.
                stateMachine.movement.Move_Translate(stateMachine.transform, aiInterest.interactPoint.position, stateMachine.movement.MovementSpeed);
                // Shows the hand item once handItemStartDelay has passed, but never after the exit
                // animation has been applied.
                if (handItem != null && !exitAnimationApplied && !handItem.gameObject.activeSelf && interactTimer >= aiInterest.interestPointData.handItemStartDelay)
                {
                    handItem.gameObject.SetActiveSafe(true);
                }

                // Example: with interactDuration 4 and endAnimationDelay 1, the exit animation and
                // item hide happen at 4 s and the walk back starts at 5 s.
                if (interactTimer >= aiInterest.interestPointData.interactDuration)
                {
                    if (!exitAnimationApplied)
                    {
                        exitAnimationApplied = true;
                        ApplyAnimationProperties(aiInterest, AIStateEvent.ExitState);
                        if (handItem != null)
                        {
                            handItem.gameObject.SetActiveSafe(false);
                        }
                    }

                    if (interactTimer >= aiInterest.interestPointData.interactDuration + aiInterest.interestPointData.endAnimationDelay)
                    {
                        interactState = InteractState.MoveToExitPoint;
                    }
                }
                break;

            case InteractState.MoveToExitPoint:
                // Eases Speed back toward 1 so the walk animation returns for the trip back.
                animatorController.SetFloat("Speed", Mathf.Lerp(animatorController.GetFloat("Speed"), 1f, Time.deltaTime * animationLerpSpeed));
                stateMachine.movement.Move_Translate(stateMachine.transform, stateMachineEntryPosition, stateMachine.movement.MovementSpeed);
                stateMachine.movement.Look(stateMachine.movement.model, stateMachineEntryPosition, stateMachine.movement.RotationSpeed, true);
                if (Vector3.Distance(stateMachine.transform.position, stateMachineEntryPosition) < 0.1f)
                {
                    // Snaps onto the entry position, then leaves; the state change releases the
                    // interest.
                    stateMachine.transform.position = stateMachineEntryPosition;
                    stateMachine.ChangeState(exitState);
                }
                break;
        }
    }

    /// <summary>
    /// Applies the interest data's animation settings for the given event, and does nothing if the
    /// animator or the interest is unset.
    /// </summary>
    private void ApplyAnimationProperties(InterestPoint interest, AIStateEvent eventType)
    {
        if (animatorController != null && aiInterest != null)
        {
            aiInterest.interestPointData.ApplyAnimationSettings(animatorController, eventType);
        }
    }
}
