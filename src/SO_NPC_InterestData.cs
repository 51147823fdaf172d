/*
 * An asset that sets up an NPC interest point: timings, a hand item, a start sound and animator
 * parameter settings. ApplyAnimationSettings applies every setting whose event type matches the
 * given event, so one asset can hold different parameter changes for different AI state events.
 */
using UnityEngine;
using FMODUnity;

[CreateAssetMenu(fileName = "NPC_InterestData", menuName = "Raft/NPC/NPC_InterestData")]
public class SO_NPC_InterestData : ScriptableObject
{
    [SerializeField]
    public bool allowTalkingAnimator = true; 

    [SerializeField]
    public float interactDuration = 5;

    [SerializeField]
    public float endAnimationDelay; 

    [SerializeField]
    public string handItemName = string.Empty; 

    [SerializeField]
    public float handItemStartDelay; 

    [SerializeField]
    public AnimatorPropertySetting[] onReachAnimatorPropertySettings;

    [SerializeField]
    [EventRef]
    public string eventRef_startInteract;

    public void ApplyAnimationSettings(AnimatorController animatorController, AIStateEvent eventType)
    {
        // A null controller or an empty or null settings array means nothing to apply.
        if (animatorController == null || onReachAnimatorPropertySettings == null || onReachAnimatorPropertySettings.Length == 0)
        {
            return;
        }

        for (int i = 0; i < onReachAnimatorPropertySettings.Length; i++)
        {
            AnimatorPropertySetting setting = onReachAnimatorPropertySettings[i];
            // Every entry is checked, so several parameters can change for one event. For example,
            // two entries for the same event set both of their parameters, in array order.
            if (setting.eventType == eventType)
            {
                switch (setting.propertyType)
                {
                    case AnimatorPropertyType.Int:
                        animatorController.SetInt(setting.parameterName, setting.intValue);
                        break;
                    case AnimatorPropertyType.Float:
                        animatorController.SetFloat(setting.parameterName, setting.floatValue);
                        break;
                    case AnimatorPropertyType.Bool:
                        animatorController.SetBool(setting.parameterName, setting.boolValue);
                        break;
                    case AnimatorPropertyType.Trigger:
                        // A trigger only uses the parameter name; the value fields are ignored.
                        animatorController.SetTrigger(setting.parameterName);
                        break;
                    default:
                        break;
                }
            }
        }
    }
}
