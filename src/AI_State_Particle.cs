/*
 * Switches particle emission when the sibling AI_State is entered or exited. Awake finds the state
 * on this object and the machine among the parents, subscribes to both events, and disables
 * emission on every configured system. On a matching event, each setting of that event type sets
 * emission to its enable flag and plays or stops the system.
 */
using UnityEngine;

public class AI_State_Particle : MonoBehaviour
{
    public ParticleSettings[] particleSettings;
    private AI_StateMachine stateMachine;
    private AI_State state;

    private void Awake()
    {
        this.state = GetComponent<AI_State>();
        this.stateMachine = GetComponentInParent<AI_StateMachine>();

        // Without both components nothing is subscribed, and the systems stay in the disabled
        // state set below.
        if (this.state != null && this.stateMachine != null)
        {
            this.stateMachine.OnEnterState += this.OnEnterState;
            this.stateMachine.OnExitState += this.OnExitState;
        }

        if (particleSettings == null || particleSettings.Length == 0)
        {
            return;
        }

        foreach (ParticleSettings setting in particleSettings)
        {
            var emitter = setting.particleSystem.emission;
            emitter.enabled = false;
        }
    }

    private void OnEnterState(AI_State newState)
    {
        // The machine raises these events for all of its states, so only the one on this object is
        // handled.
        if (newState == state)
        {
            ApplyParticleSettings(AIStateEvent.EnterState);
        }
    }

    private void OnExitState(AI_State newState)
    {
        if (newState == state)
        {
            ApplyParticleSettings(AIStateEvent.ExitState);
        }
    }

    private void ApplyParticleSettings(AIStateEvent eventType)
    {
        if (particleSettings == null || particleSettings.Length == 0)
        {
            return;
        }

        foreach (var setting in particleSettings)
        {
            if (setting.eventType == eventType)
            {
                var emitter = setting.particleSystem.emission;
                emitter.enabled = setting.enable;

                switch (setting.particleType)
                {
                    // The enable flag also chooses between Play and Stop.
                    case ParticleType.OneShot:
                        if (setting.enable)
                        {
                            setting.particleSystem.Play();
                        }
                        else
                        {
                            setting.particleSystem.Stop();
                        }
                        break;
                }
            }
        }
    }

   [System.Serializable]
    public class ParticleSettings
    {
        public ParticleSystem particleSystem;
        public ParticleType particleType;
        public bool enable;
        /// <summary>
        /// Chooses whether this setting reacts to entering or to exiting the state.
        /// </summary>
        public AIStateEvent eventType;
    }

    public enum ParticleType
    {
        OneShot
    }
}
