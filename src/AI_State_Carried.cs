/*
 * Entering this state marks the parent domestic behaviour as tamed and, if it is still linked to a
 * spawner, detaches it from that spawner. Awake must have found that parent behaviour first.
 */
using System.Runtime.CompilerServices;
using UnityEngine;

public class AI_State_Carried : AI_State
{
	private AI_NetworkBehaviour_Domestic domesticBehaviour;

	protected override void Awake()
	{
		base.Awake();
		domesticBehaviour = GetComponentInParent<AI_NetworkBehaviour_Domestic>();
	}

	public override void EnterState()
	{
		base.EnterState();
		domesticBehaviour.IsTamed = true;
		if (domesticBehaviour.connectedSpawner != null)
		{
			domesticBehaviour.connectedSpawner.DisconnectCurrentEntityFromSpawner();
		}
	}
}
