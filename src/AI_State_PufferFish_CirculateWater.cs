/*
 * Puffer fish circulation in water that turns off aggression when the game mode marks puffer fish
 * as tame. In that case the range check reports false, and UpdateState keeps circulating without
 * looking for players. Otherwise the fish switches to nextState when a valid player in water is
 * within playerDistance.
 */
using UnityEngine;

public class AI_State_PufferFish_CirculateWater : AI_State_CirculateSpawn_Water
{
	protected override void Awake()
	{
		base.Awake();
	}

	protected override void Start()
	{
		base.Start();
	}

	protected override bool PlayerIsWithinRange()
	{
		if (GameModeValueManager.GetCurrentGameModeValue().pufferfishVariables.isTame)
		{
			return false;
		}
		return base.PlayerIsWithinRange();
	}

	public override void UpdateState()
	{
		Circulate();
		if (GameModeValueManager.GetCurrentGameModeValue().pufferfishVariables.isTame)
		{
			return;
		}
		Network_Player closestPlayerInWaterToPoint = Helper.ClosestPlayerInWaterToPoint(stateMachine.transform.position, playerDistance);
		if (closestPlayerInWaterToPoint != null && nextState != null && Helper.IsValidWaterTarget(closestPlayerInWaterToPoint))
		{
			stateMachine.ChangeState(nextState);
		}
	}
}
