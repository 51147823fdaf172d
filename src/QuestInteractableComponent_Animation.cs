/*
 * Drives an Animator from quest state. Each matching entry sets one animator parameter. When
 * alwaysSendObjectStateIndexToAnimator is on, each allowed report whose success flag fits
 * alwaysSendObjectStateTriggeredAt also writes the state index to the "StateIndex" integer.
 * Enabling the component replays the current state as an at-start success, and at-start runs jump
 * the animation to its end shortly afterwards.
 */
using UnityEngine;

public class QuestInteractableComponent_Animation : QuestInteractableComponentBase<QuestInteractable_ComponentData_Animation>
{
    [SerializeField]
    public Animator animatorController;
    /// <summary>
    /// at what trigger time the object state index gets send to the animator.
    /// even if the component data aren't in that time span
    /// </summary>
    public QuestInteractable_TriggeredAt alwaysSendObjectStateTriggeredAt;
    public bool alwaysSendObjectStateIndexToAnimator = true;

    protected override void Awake()
    {
        base.Awake();

        if (this.animatorController == null)
        {
            // With no animator assigned, the first Animator on this object or a parent is used.
            this.animatorController = GetComponentInParent<Animator>();
        }
    }

    private void OnEnable()
    {
        // Runs after Awake and on every later enable, setting the animator from the event's
        // current state with no player.
        OnInteract(interactable.CurrentObjectStateIndex, true, null, true);
    }

    protected override bool OnInteract(int objectStateIndex, bool atStart, Network_Player player, bool successfull)
    {
        // The index is sent only when the base at-start gate passed.
        if (base.OnInteract(objectStateIndex, atStart, player, successfull))
        {
            if (this.alwaysSendObjectStateIndexToAnimator)
            {
                if (alwaysSendObjectStateTriggeredAt == QuestInteractable_TriggeredAt.TRIGGER_BOTH
                    || (alwaysSendObjectStateTriggeredAt == QuestInteractable_TriggeredAt.TRIGGER_SUCCESS && successfull)
                    || (alwaysSendObjectStateTriggeredAt == QuestInteractable_TriggeredAt.TRIGGER_FAIL && !successfull))
                {
                    ApplyInteractIndexToAnimator(objectStateIndex);

                    if (atStart)
                    {
                        SetAnimationToEnd();
                    }
                }
            }
        }

        // Always true; the base handler discards the return value.
        return true;
    }

    protected override void FinishInteractionWithData(QuestInteractable_ComponentData_Animation data, Network_Player player, bool atStart, bool successfull)
    {
        base.FinishInteractionWithData(data, player, atStart, successfull);

        AnimatorPropertySetting_Legit setting = data.animationSettings;
        switch (setting.propertyType)
        {
            case AnimatorPropertyType.Float:
                {
                    if (setting.lerp)
                    {
                        // Each entry keeps its own lerp handle, so a new lerp replaces a running
                        // one instead of both writing the same parameter.
                        if (data.lerpFloatRoutine != null)
                        {
                            GameManager.Singleton.StopCoroutine(data.lerpFloatRoutine);
                            data.lerpFloatRoutine = null;
                        }

                        data.lerpFloatRoutine = GameManager.Singleton.StartCoroutine(setting.LerpFloat(this.animatorController, setting.parameterName, setting.floatValue, setting.lerpSpeed));
                    }
                    else
                    {
                        // Floats without lerp, bools, ints and triggers are applied at once; other
                        // property types do nothing.
                        this.animatorController.SetFloat(setting.parameterName, setting.floatValue);
                    }
                    break;
                }
            case AnimatorPropertyType.Bool:
                {
                    this.animatorController.SetBool(setting.parameterName, setting.boolValue);
                    break;
                }
            case AnimatorPropertyType.Trigger:
                {
                    this.animatorController.SetTrigger(setting.parameterName);
                    break;
                }
            case AnimatorPropertyType.Int:
                {
                    this.animatorController.SetInteger(setting.parameterName, setting.intValue);
                    break;
                }
        }

        // Entries run at start also land on the end of the animation instead of playing it.
        if (atStart)
        {
            SetAnimationToEnd();
        }
    }

    protected override void ListenToEventsWithTriggerSettings()
    {
        // base.Awake calls this override, so the subscriptions the always-send setting needs are
        // added even when no entry needs that event kind. The flags prevent a second subscription.
        base.ListenToEventsWithTriggerSettings();

        if (alwaysSendObjectStateIndexToAnimator)
        {
            if (alwaysSendObjectStateTriggeredAt == QuestInteractable_TriggeredAt.TRIGGER_SUCCESS
                || alwaysSendObjectStateTriggeredAt == QuestInteractable_TriggeredAt.TRIGGER_BOTH)
            {
                if (!hasSubscribedToSucess)
                {
                    SubscribeToSuccess();
                }
            }

            if (alwaysSendObjectStateTriggeredAt == QuestInteractable_TriggeredAt.TRIGGER_FAIL
                || alwaysSendObjectStateTriggeredAt == QuestInteractable_TriggeredAt.TRIGGER_BOTH)
            {
                if (!hasSubscribedToFail)
                {
                    SubscribeToFail();
                }
            }
        }
    }

    private void ApplyInteractIndexToAnimator(int objectStateIndex)
    {
        if (this.animatorController != null)
        {
            this.animatorController.SetInteger("StateIndex", objectStateIndex);
        }
    }

    private void SetAnimationToEnd()
    {
        // Cancelling a pending jump means repeated calls within 0.1 s schedule only one.
        CancelInvoke("SetAnimationToEndDelayed");
        //small delay for the animation to play nicely same frame/while the animator is active 
        Invoke("SetAnimationToEndDelayed", 0.1f);
    }

    private void SetAnimationToEndDelayed()
    {
        // Jumps layer 0 to normalized time 1.0, the end of the state.
        this.animatorController.Play(0, 0, 1.0f);
    }
}
