/*
 * Eating is a timed wait. The host turns the AI toward the plant, and leaving the state harvests
 * the plant on every peer and adds hunger gain to the hunger timer.
 */
using Steamworks;
using UnityEngine;

public class AI_State_Domestic_Eat : AI_State_Wait
{
	public Item_Base itemToEat;

	public Plant plantToEat;

	private PlantManager plantManager;

	private AI_NetworkBehaviour_Domestic domesticBehaviour;

	protected override void Start()
	{
		base.Start();
		domesticBehaviour = GetComponentInParent<AI_NetworkBehaviour_Domestic>();
	}

	public override void UpdateState()
	{
		base.UpdateState();
		if (Raft_Network.IsHost && plantToEat != null)
		{
			// Flattening the target height to the AI's own height keeps the look direction
			// horizontal, so the AI turns without pitching.
			Vector3 vector = plantToEat.transform.position;
			vector.y = stateMachine.transform.position.y;
			Vector3 direction = vector - stateMachine.transform.position;
			stateMachine.movement.LookDirection(direction, stateMachine.movement.RotationSpeed, ignoreZRotation: false);
		}
	}

	/// <summary>
	/// Harvesting happens on any exit while a plant is set, whatever caused the exit. The plant
	/// manager is fetched from the local player the first time it is needed.
	/// </summary>
	public override void ExitState()
	{
		base.ExitState();
		if (!Raft_Network.IsHost)
		{
			return;
		}
		if (plantManager == null)
		{
			plantManager = ComponentManager<Network_Player>.Value.PlantManager;
		}
		if (plantToEat != null)
		{
			domesticBehaviour.HungerTimer += GameModeValueManager.GetCurrentGameModeValue().domesticVariables.hungerGain;
			// Other peers are told first over a reliable message, and then the host harvests its
			// own copy.
			domesticBehaviour.Network.RPC(new Message_HarvestPlant(Messages.PlantManager_HarvestPlant, plantManager, plantToEat, false), Target.Other, EP2PSend.k_EP2PSendReliable, NetworkChannel.Channel_Game);
			plantManager.Harvest(plantToEat, false);
		}
	}
}
