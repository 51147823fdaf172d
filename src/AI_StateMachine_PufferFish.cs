/*
 * Adds a randomly timed bubble effect to the animal state machine. Start sets the swim-speed
 * animator parameter to zero, disables AI_Movement_Lean on non-host peers, and draws the first
 * delay from particleEmitInterval. Each update outside the dead and decay states advances a timer.
 * When the timer passes the delay, it emits one bubble particle, plays the bubble sound and draws
 * a new delay.
 */
using UnityEngine;
using Sirenix.OdinInspector;
using FMODUnity;

public class AI_StateMachine_PufferFish : AI_StateMachine_Animal
{
    #region Public Serialized Attributes
    public AI_State_PufferFish_Explode state_explode;
	#endregion

	#region Private Serialized Attributes
	[SerializeField]
    [EventRef]
    private string eventref_takeDamage;
    [SerializeField]
    private ParticleSystem bubbleParticle;
    [SerializeField]
    private Interval_Float particleEmitInterval;

    [SerializeField]
    [EventRef]
    private string eventref_bubble;
	#endregion

	#region Private Variables
	private float particleEmitDelay;
    private float particleEmitTimer;
    #endregion

    #region Built-in Methods
    public override void Start()
    {
        base.Start();
        if (!Raft_Network.IsHost)
        {
            GetComponent<AI_Movement_Lean>().enabled = false;            
        }

        animController.SetFloat("SwimSpeed", 0);
        particleEmitTimer = 0f;
        particleEmitDelay = particleEmitInterval.GetRandomValue();
    }

    protected override void UpdateStateMachine()
    {
        base.UpdateStateMachine();

        if(currentState == decayState || currentState == deadState)
        {
            return;
        }

        particleEmitTimer += Time.deltaTime;
        if(particleEmitTimer >= particleEmitDelay)
        {
            // Resetting to zero rather than subtracting the delay drops any time that overshot it.
            particleEmitTimer = 0;
            particleEmitDelay= particleEmitInterval.GetRandomValue();
            if(bubbleParticle != null)
            {
                bubbleParticle.Emit(1);
            }
            FMODUnity.RuntimeManager.PlayOneShot(eventref_bubble, transform.position);
        }
    }
	#endregion
}
