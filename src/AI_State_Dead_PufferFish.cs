/*
 * Puffer fish death: on entry it plays the death sound at the fish's position, sets the animator's
 * Dead flag, disables the lean movement and stops the bubble particles.
 */
using FMODUnity;
using UnityEngine;

public class AI_State_Dead_PufferFish : AI_State_Dead
{
	[SerializeField]
	private ParticleSystem bubbleParticles;

	[FMODUnity.EventRef]
	[SerializeField]
	private string eventref_die;
	private AI_StateMachine_PufferFish stateMachinePufferFish;

	protected override void Awake()
	{
		base.Awake();
		stateMachinePufferFish = stateMachine as AI_StateMachine_PufferFish;
	}

	public override void EnterState()
	{
		base.EnterState();
		RuntimeManager.PlayOneShot(eventref_die, stateMachinePufferFish.transform.position);
		stateMachinePufferFish.animController.SetBool("Dead", true);
		stateMachinePufferFish.GetComponent<AI_Movement_Lean>().enabled = false;
		// Unparented so the stopping particles stay where they are on their own, and destroyed
		// after 5 seconds.
		bubbleParticles.transform.SetParent(null);
		bubbleParticles.Stop();
		UnityEngine.Object.Destroy(bubbleParticles.gameObject, 5f);
	}
}
