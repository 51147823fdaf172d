/*
 * Plays or stops FMOD sounds when the sibling AI_State is entered or exited. Awake finds the state
 * and the machine, subscribes to both events and marks itself initialized, so OnDestroy removes
 * only what was added. On a matching event, each setting of that event acts by its SoundSetting:
 * Play fires the emitter or a one-shot of eventRef under a cooldown, Stop halts the emitter,
 * KeyInFadeIn restarts it, and KeyoffFadeOut triggers its cue.
 */
using UnityEngine;

[System.Serializable]
public class StateSoundPlaySetting
{
    public AIStateEvent stateEvent;
    public SoundSetting soundSetting;
    public FMODUnity.StudioEventEmitter eventEmitter;
    [FMODUnity.EventRef]
    [SerializeField] public string eventRef;

    /// <summary>
    /// A value of zero turns the cooldown off.
    /// </summary>
    public float soundCooldown;
    /// <summary>
    /// Time.time of this setting's last play. Both play paths share it, and it is kept on the
    /// setting instance itself.
    /// </summary>
    public float latestSoundPlayTimeStamp;
}

public class AI_State_SoundPlayer : MonoBehaviour
{
    [SerializeField] private StateSoundPlaySetting[] soundpropertySetting;
    private AI_StateMachine stateMachine;
    private AI_State state;
    /// <summary>
    /// True only when both events were subscribed; it guards the unsubscription in OnDestroy.
    /// </summary>
    private bool initialized;

    private void OnEnterState(AI_State newState)
    {
        // The events fire for every state of the machine, so only this object's state is handled.
        if (newState == this.state)
        {
            PlaySoundViaSetting(AIStateEvent.EnterState);
        }
    }

    private void OnExitState(AI_State newState)
    {
        if (newState == this.state)
        {
            PlaySoundViaSetting(AIStateEvent.ExitState);
        }
    }

    private void Awake()
    {
        this.state = GetComponent<AI_State>();
        this.stateMachine = GetComponentInParent<AI_StateMachine>();

        if (this.state != null && this.stateMachine != null)
        {
            this.stateMachine.OnEnterState += this.OnEnterState;
            this.stateMachine.OnExitState += this.OnExitState;
            this.initialized = true;
        }
    }

    private void OnDestroy()
    {
        if(this.initialized && this.stateMachine != null)
        {
            this.stateMachine.OnEnterState -= this.OnEnterState;
            this.stateMachine.OnExitState -= this.OnExitState;
        }
    }

    private void PlaySoundViaSetting(AIStateEvent stateEvent)
    {
        foreach (var setting in soundpropertySetting)
        {
            if (setting.stateEvent == stateEvent)
            {
                switch (setting.soundSetting)
                {
                    case SoundSetting.Play:
                        {
                            if (setting.eventEmitter != null)
                            {
                                // For example, with a cooldown of 2 and a last play at 10.0, a
                                // trigger at 11.5 is skipped and one at 12.0 plays and stores
                                // 12.0.
                                if (setting.soundCooldown == 0 || Time.time - setting.latestSoundPlayTimeStamp >= setting.soundCooldown)
                                {
                                    setting.latestSoundPlayTimeStamp = Time.time;
                                    setting.eventEmitter.Play();
                                }
                                else
                                {
                                    continue;
                                }
                            }
                            else if(setting.eventRef != string.Empty)
                            {
                                if (setting.soundCooldown == 0 || Time.time - setting.latestSoundPlayTimeStamp >= setting.soundCooldown)
                                {
                                    setting.latestSoundPlayTimeStamp = Time.time;
                                    // The one-shot is attached to this GameObject, so the sound
                                    // follows the AI.
                                    FMODUnity.RuntimeManager.PlayOneShotAttachedSafe(setting.eventRef, this.gameObject);
                                }
                            }
                            break;
                        }
                    case SoundSetting.Stop:
                        {
                            // Stop, KeyInFadeIn and KeyoffFadeOut act only through the emitter and
                            // ignore the cooldown.
                            if (setting.eventEmitter != null)
                            {
                                setting.eventEmitter.instance.stopReleaseClear(FMOD.Studio.STOP_MODE.IMMEDIATE);
                            }
               
                            break;
                        }
                    case SoundSetting.KeyInFadeIn:
                        {
                            if (setting.eventEmitter != null)
                            {
                                // Stopping before playing restarts the event from its beginning
                                // rather than leaving a running instance.
                                setting.eventEmitter.Stop();
                                setting.eventEmitter.Play();
                            }
                       
                            break;
                        }
                    case SoundSetting.KeyoffFadeOut:
                        {
                            if (setting.eventEmitter != null)
                            {
                                setting.eventEmitter.TriggerQue();
                            }
                         
                            break;
                        }
                }
            }
        }
    }


   
}
