/*
 * On entry, re-enables the carry collider when a carry script exists, shows an optional net model
 * and stops all movement; on exit, it hides the net model again. The domestic behaviour used here
 * is looked up once, in a parent, during Awake.
 */
using System.Runtime.CompilerServices;
using UnityEngine;

public class AI_State_Captured : AI_State
{
	[SerializeField]
	private GameObject capturedNetModel;

	private AI_NetworkBehaviour_Domestic domesticBehaviour;

	protected override void Awake()
	{
		base.Awake();
		domesticBehaviour = GetComponentInParent<AI_NetworkBehaviour_Domestic>();
	}

	public override void EnterState()
	{
		base.EnterState();
		if (domesticBehaviour.carryScript != null)
		{
			domesticBehaviour.carryScript.EnableCollider();
		}
		if (capturedNetModel != null)
		{
			capturedNetModel.SetActive(value: true);
		}
		stateMachine.movement.SetMovementType(MovementType.None);
	}

	public override void ExitState()
	{
		base.ExitState();
		if (capturedNetModel != null)
		{
			capturedNetModel.SetActive(value: false);
		}
	}
}
