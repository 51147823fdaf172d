/*
 * Host-only chase for the boar. With no target it picks the closest player. Within range and clear
 * sight it switches to the charge channel if the navmesh path is valid, and otherwise runs away.
 * Out of range it chases a reachable target and runs away from an unreachable one.
 */
using UnityEngine;

public class AI_State_Boar_Chase : AI_State_Chase
{
	[SerializeField] private AI_State chargeChannelState;
	[SerializeField] private AI_State runAwayState;

	private AI_StateMachine_Boar boarSM;

	protected override void Awake()
	{
		base.Awake();
	}

	protected override void Start()
	{
		// The cast is done in Start, which does not call base.Start.
		this.boarSM = this.stateMachine as AI_StateMachine_Boar;
	}

	public override void UpdateState()
	{
		if (!Raft_Network.IsHost)
		{
			return;
		}

		if (this.boarSM.enemyTarget == null)
		{
			// Acquires a target and returns, so chasing starts on the next update.
			this.boarSM.enemyTarget = Helper.ClosestPlayerToPoint(this.boarSM.transform.position, false);
			return;
		}

		if (IsInRangeOfPoint(this.boarSM.enemyTarget.transform.position))
		{
			// In range with the agent disabled, no transition happens and no chase is issued this
			// frame.
			if (this.stateMachine.movement.agent.enabled)
			{
				if (this.stateMachine.movement.IsValidNavmeshPath(Helper.GetClosestPointOnNavMesh(this.boarSM.enemyTarget.transform.position, 4)))
				{
					this.boarSM.ChangeState(this.chargeChannelState);
					return;
				}
				else
				{
					this.boarSM.ChangeState(this.runAwayState);
					return;
				}
			}
		}
		else
		{
			if (this.stateMachine.movement.IsValidNavmeshPath(Helper.GetClosestPointOnNavMesh(this.boarSM.enemyTarget.transform.position, 4)))
			{
				this.Chase(this.boarSM.enemyTarget, this.boarSM.enemyTarget.transform.position);
				return;
			}
			else
			{
				this.boarSM.ChangeState(this.runAwayState);
				return;
			}
		}

	}

	protected override bool IsInRangeOfPoint(Vector3 point)
	{
		// Being in range also needs an unobstructed line on the obstruction layer; trigger
		// colliders are ignored.
		if (base.IsInRangeOfPoint(point) && Helper.HasClearVision(this.boarSM.transform.position, point, this.stateMachine.movement.obstructionLayer, QueryTriggerInteraction.Ignore))
		{
			return true;
		}

		return false;
	}
}
