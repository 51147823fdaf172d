/*
 * Death state for domestic AIs. It turns off capture, carrying and the carry collider, and it
 * applies ragdoll force only while the body is not parented.
 */
using UnityEngine;

public class AI_State_Dead_Domestic : AI_State_Dead_Ragdoll
{
	private AI_StateMachine_Domestic stateMachineDomestic;

	protected override void Start()
	{
		base.Start();
		stateMachineDomestic = stateMachine as AI_StateMachine_Domestic;
	}

	public override void EnterState()
	{
		base.EnterState();
		// The cast in Start yields null for non-domestic state machines; in that case only the
		// base death runs.
		if (stateMachineDomestic != null)
		{
			stateMachineDomestic.networkBehaviourDomestic.captureScript.IsCapturable = false;
			stateMachineDomestic.networkBehaviourDomestic.carryScript.AllowCarry = false;
			stateMachineDomestic.networkBehaviourDomestic.carryScript.DisableCollider();
		}
	}

	/// <summary>
	/// With a parent transform, the ragdoll is switched on without applying the force at all.
	/// </summary>
	protected override void OnApplyRagdollForce(Vector3 force)
	{
		if (stateMachine.transform.parent == null)
		{
			base.OnApplyRagdollForce(force);
		}
		else
		{
			ragdollManager.SetRagdollState(state: true);
		}
	}
}
