/*
 * A beehive block fills with honey according to how many watered flowers grow in cropplots near
 * it. On placement it registers its network ID, gathers cropplots within FlowerFindDistance,
 * subscribes to cropplot changes and to its harvest button, and starts timers. Every client runs
 * the particle timer, which sets bee emission and ambience from the flower count. Only the host
 * runs the production timer, which raises currentHoneyLevelIndex and broadcasts BeeHiveFillYield,
 * and clients apply that index in Deserialize. On harvest the host harvests directly, while
 * clients ask the host; harvesting resets the level to -1.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using FMODUnity;
using Steamworks;

/// <summary>
/// One honey tier, reached when the flower count is at least minFlowerCount. It supplies the items
/// given on harvest and the bee particle rate shown while the count qualifies.
/// </summary>
[Serializable]
public class Beehive_HoneyLevel
{
	public SO_ItemYield yield = null;
	public int minFlowerCount = 0;
	public float beeParticleEmissionRate = 1.0f;
}

public class BeeHive : MonoBehaviour_ID_Network
{
	public ObjectEnabler honeyModelAlternator = null;
	public ParticleSystem beeParticleSystem = null;
	public LayerMask cropplotLayer;

	[SerializeField] private BlockButton_PickupItemText harvestBlockButton = null;
	[SerializeField] private Beehive_HoneyLevel[] honeyLevels = null;
	[SerializeField] private StudioEventEmitter beeAmbienceEmitter = null;

	/// <summary>
	/// FlowerFindDistance scales this by 1.5, so the default of 4 gives a search radius of 6.
	/// </summary>
	[SerializeField] private float _blockAmountMaxDistanceToFlowerCropplots = 4.0f;
	[SerializeField] private float productionCooldown = 5.0f;
	[SerializeField] private float checkParticleCooldown = 5.0f;

	private Raft_Network network = null;
	private Network_Player localPlayer = null;

	[HideInInspector] public TimerEventer productionTimer = null;
	private TimerEventer checkParticleTimer = null;
	/// <summary>
	/// Index into honeyLevels, where -1 means empty. CurrentHoneyLevel returns null for -1 or any
	/// out-of-range value.
	/// </summary>
	[HideInInspector] public int currentHoneyLevelIndex = -1;

	/// <summary>
	/// Filled on placement and then kept up to date by HandleCropplotModified; entries may become
	/// null once destroyed.
	/// </summary>
	private List<Cropplot> plantationCropplots = new List<Cropplot>();
	private bool isPlaced = false;
	/// <summary>
	/// Cached count of watered flowers. The host refreshes it on cropplot events, while clients
	/// also recount it in RecheckBeeParticles.
	/// </summary>
	private int flowersInPlantationSlots = 0;

	// --------------------------------- Getter & Setter --------------------------------- //

	public float FlowerFindDistance { get { return 1.5f * _blockAmountMaxDistanceToFlowerCropplots; } }
	public Beehive_HoneyLevel CurrentHoneyLevel { get { return (currentHoneyLevelIndex >= 0 && currentHoneyLevelIndex < honeyLevels.Length) ? honeyLevels[currentHoneyLevelIndex] : null; } }

	public void CheckFlowerCount()
	{
		Debug.Log(GetWateredFlowerPlantationSlotCount() + " flowers in my slots");
	}

	protected override void OnDestroy()
	{
		// A hive that was never placed never subscribed or registered, so there is nothing to
		// undo.
		if (!isPlaced)
			return;

		NetworkIDManager.RemoveNetworkID(this);

		if (checkParticleTimer != null)
			checkParticleTimer.OnTimerReached -= RecheckBeeParticles;

		if (productionTimer != null)
			productionTimer.OnTimerReached -= AttemptProduction;

		if (harvestBlockButton != null)
			harvestBlockButton.OnButtonPressed -= ButtonHarvestYield;

		if (localPlayer != null)
			localPlayer.PlantManager.OnCropplotModified -= HandleCropplotModified;

		this.productionTimer = null;
		this.checkParticleTimer = null;
	}

	protected void Update()
	{
		// The timers exist only after OnBlockPlaced, and productionTimer is created only on the
		// host, which matches the host check below.
		if (!isPlaced)
			return;

		checkParticleTimer.DoUpdate(Time.deltaTime);

		if (Raft_Network.IsHost)
			productionTimer.DoUpdate(Time.deltaTime);
	}

	// --------------------------------- Overrides --------------------------------- //

	public void OnBlockPlaced()
	{
		NetworkIDManager.AddNetworkID(this);
		this.isPlaced = true;

		network = ComponentManager<Raft_Network>.Value;
		localPlayer = ComponentManager<Network_Player>.Value;

		if (localPlayer != null)
			localPlayer.PlantManager.OnCropplotModified += HandleCropplotModified;
		else
			Debug.LogWarning("Plant manager null on beehive placed, something wrong", this.gameObject);

		if (harvestBlockButton != null)
			harvestBlockButton.OnButtonPressed += ButtonHarvestYield;
		else
			Debug.LogWarning("harvest block button null  on beehive placed, something wrong", this.gameObject);

		// Find nearby cropplots, add to cropplot list
		plantationCropplots.AddRange(
			Helper.FindNearbyCropplots(transform.position, FlowerFindDistance, cropplotLayer)
		);

		// The count is taken before the first RecheckBeeParticles so that the host's initial
		// emission reflects the flowers already present.
		flowersInPlantationSlots = GetWateredFlowerPlantationSlotCount();
		RecheckBeeParticles();

		// Setting up timers 
		this.checkParticleTimer = new TimerEventer(checkParticleCooldown + UnityEngine.Random.Range(0.0f, 1.0f));
		this.checkParticleTimer.OnTimerReached += RecheckBeeParticles;

		if (Raft_Network.IsHost)
		{
			this.productionTimer = new TimerEventer(productionCooldown + UnityEngine.Random.Range(0.0f, 0.3f));
			this.productionTimer.OnTimerReached += AttemptProduction;
		}
	}

	/// <summary>
	/// The level only ever rises here. With minimums of 0, 3 and 6 and four flowers, the index is
	/// 1; if the hive already sits at 1 or 2, nothing changes. It drops only through harvest. The
	/// timer restarts whether or not the level rose.
	/// </summary>
	protected void AttemptProduction()
	{
		int levelIndex = CalculateHoneyLevelIndex(flowersInPlantationSlots);

		// If the honey level has increased, we now want to fill the yield
		if (levelIndex > currentHoneyLevelIndex)
		{
			UpdateHoneyLevel(levelIndex);

			if (CurrentHoneyLevel != null)
			{
				Message_FillYield msg = new Message_FillYield(Messages.BeeHiveFillYield, network.NetworkIDManager, currentHoneyLevelIndex, ObjectIndex);

				// Send message only if this is the server
				if (Raft_Network.IsHost)
					network.RPC(msg, Target.Other, EP2PSend.k_EP2PSendReliable, NetworkChannel.Channel_Game);
			}
		}

		productionTimer.ResetTimer();
	}

	/// <summary>
	/// Checks how many flowers there are around, and enables particle systems to reflect this.
	/// Called after some cooldown.
	/// </summary>
	protected void RecheckBeeParticles()
	{
		// The host relies on the count kept by HandleCropplotModified, while clients recount on
		// every recheck.
		if(!Raft_Network.IsHost)
			flowersInPlantationSlots = GetWateredFlowerPlantationSlotCount();

		int levelIndex = CalculateHoneyLevelIndex(flowersInPlantationSlots);

		// Any qualifying tier sets its emission rate and plays the ambience, and no tier silences
		// both.
		if (levelIndex >= 0 && levelIndex < honeyLevels.Length)
		{
			ParticleSystem.EmissionModule emissionModule = beeParticleSystem.emission;
			emissionModule.rateOverTime = honeyLevels[levelIndex].beeParticleEmissionRate;
			SetBeeAmbienceSoundActive(true);
		}
		else
		{
			ParticleSystem.EmissionModule emissionModule = beeParticleSystem.emission;
			emissionModule.rateOverTime = 0.0f;
			SetBeeAmbienceSoundActive(false);
		}
	}

	/// <summary>
	/// Clients change no state here but wait for the host to validate the harvest and reply.
	/// </summary>
	protected void ButtonHarvestYield()
	{
		if (!CanHarvest())
			return;

		// Create a harvest message and send it over the network
		Message_NetworkBehaviour_ID_SteamID msg = new Message_NetworkBehaviour_ID_SteamID(Messages.BeeHiveHarvestOutput, network.NetworkIDManager, ObjectIndex, network.LocalSteamID);

		// If the host, we simulate the harvesting and send it to other clients
		if (Raft_Network.IsHost)
		{
			// The host harvests for itself first, then broadcasts the message, which carries its
			// SteamID.
			HarvestYield(network.GetLocalPlayer());

			network.RPC(msg, Target.Other, EP2PSend.k_EP2PSendReliable, NetworkChannel.Channel_Game);
		}
		else
		{
			network.SendP2P(network.HostID, msg, EP2PSend.k_EP2PSendReliable, NetworkChannel.Channel_Game);
		}
	}

	// --------------------------------- Helper & Harvest --------------------------------- //

	public void UpdateHoneyLevel(int honeyLevelIndex)
	{
		currentHoneyLevelIndex = honeyLevelIndex;

		if (currentHoneyLevelIndex == -1)
		{
			honeyModelAlternator.DeactivateAllObject();
			return;
		}

		honeyModelAlternator.ActivateIndex(currentHoneyLevelIndex, true);
	}

	/// <summary>
	/// Items go only to a local player, so each client grants rewards to its own player, while
	/// every client resets the level and the particles. The yield is read before
	/// UpdateHoneyLevel(-1) clears it. Resetting the timer makes the next fill wait a full
	/// cooldown.
	/// </summary>
	private void HarvestYield(Network_Player player)
	{
		if (productionTimer != null)
			productionTimer.ResetTimer();

		if (player != null && player.IsLocalPlayer)
		{
			player.Animator.SetAnimation(PlayerAnimation.Trigger_GrabItem, false);

			Beehive_HoneyLevel level = CurrentHoneyLevel;
			if (level != null)
			{
				for (int i = 0; i < level.yield.yieldAssets.Count; i++)
				{
					Cost cost = level.yield.yieldAssets[i];

					if (cost != null)
					{
						player.Inventory.AddItem(cost.item.UniqueName, cost.amount);
					}
				}
			}
		}

		UpdateHoneyLevel(-1);
		RecheckBeeParticles();
	}

	/// <summary>
	/// Returns the qualifying tier with the highest minFlowerCount, where a tie keeps the earlier
	/// index. With minimums of 0, 3 and 6 and a count of 4, index 0 qualifies, then index 1
	/// replaces it, index 2 fails, and the result is 1. It returns -1 when no tier qualifies, and
	/// null entries are skipped.
	/// </summary>
	private int CalculateHoneyLevelIndex(int currentFlowerCount)
	{
		int selectedIndex = -1;

		for (int i = 0; i < honeyLevels.Length; i++)
		{
			Beehive_HoneyLevel level = honeyLevels[i];
			if (level != null && currentFlowerCount >= level.minFlowerCount)
			{
				if (selectedIndex == -1)
					selectedIndex = i;
				else
				{
					// If a level is selected, but has less of a requirement than a higher level, override it with the new level
					if (honeyLevels[selectedIndex].minFlowerCount < level.minFlowerCount)
						selectedIndex = i;
				}
			}
		}

		return selectedIndex;
	}

	/// <summary>
	/// Returns if the bee hive has a level that can be harvested.
	/// </summary>
	/// <returns></returns>
	private bool CanHarvest()
	{
		return CurrentHoneyLevel != null;
	}

	private void SetBeeAmbienceSoundActive(bool value)
    {
		if (value)
			beeAmbienceEmitter.PlaySafe();
		else
			beeAmbienceEmitter.StopSafe();
    }

	/// <summary>
	/// Counts slots that hold a flower and have water, skipping destroyed plots and null slots.
	/// </summary>
	private int GetWateredFlowerPlantationSlotCount()
	{
		int numPlants = 0;

		foreach (Cropplot plot in plantationCropplots)
		{
			if (plot == null)
				continue;

			foreach (PlantationSlot slot in plot.plantationSlots)
			{
				if (slot == null)
					continue;

				if (IsPlantationSlotFlower(slot) && slot.hasWater)
				{
					numPlants++;
				}
			}
		}
		return numPlants;
	}

	private bool IsPlantationSlotFlower(PlantationSlot slot)
	{
		if (slot != null && slot.plant != null)
		{
			Item_Base itemInstance = slot.plant.item;
			if (itemInstance != null && IsItemBaseFlower(itemInstance))
			{
				return true;
			}
		}

		return false;
	}

	/// <summary>
	/// An item counts as a flower only if its UniqueIndex is one of the five fixed values below.
	/// </summary>
	public bool IsItemBaseFlower(Item_Base itemInstance)
	{
		int uniqueId = itemInstance.UniqueIndex;

		// ID numbers are hard coded. 
		if (uniqueId == 119 ||
			uniqueId == 120 ||
			uniqueId == 121 ||
			uniqueId == 122 ||
			uniqueId == 123)
		{
			return true;
		}

		return false;
	}

	private void HandleCropplotModified(Cropplot plot, PlantManager.ObjectModification modification)
	{
		if (plot == null)
			return;

		// cropplot inside radius
		if (Vector3.Distance(plot.transform.position, transform.position) < FlowerFindDistance)
		{
			bool shouldUpdateCropplotCondition = false;

			switch (modification)
			{
				case PlantManager.ObjectModification.REMOVED:
					shouldUpdateCropplotCondition = true;
					if (plantationCropplots.Contains(plot))
						plantationCropplots.Remove(plot);
					break;
				case PlantManager.ObjectModification.PLACED:
					if (!plantationCropplots.Contains(plot))
						plantationCropplots.Add(plot);
					break;
				case PlantManager.ObjectModification.WATERED:
				case PlantManager.ObjectModification.PLANTREMOVED:
					shouldUpdateCropplotCondition = true;
					break;
				default:
					break;
			}

			if(shouldUpdateCropplotCondition)
            {
				flowersInPlantationSlots = GetWateredFlowerPlantationSlotCount();

				if(modification != PlantManager.ObjectModification.PLACED)
					RecheckBeeParticles();
			}
		}
	}

	public override RGD Serialize_Save()
	{
		return new RGD_Block_BeeHive(RGDType.Block_BeeHive, GetComponent<Block>(), this);
	}

	/// <summary>
	/// For a harvest request, the host checks CanHarvest and uses the sender as the harvester,
	/// while clients use the SteamID inside the message. A host ignores FillYield; clients apply
	/// the index and fall through to base.Deserialize.
	/// </summary>
	public override bool Deserialize(Message_NetworkBehaviour msg, CSteamID remoteID)
	{
		switch (msg.Type)
		{
			case Messages.BeeHiveHarvestOutput:
				Message_NetworkBehaviour_ID_SteamID harvestMsg = msg as Message_NetworkBehaviour_ID_SteamID;
				
				// If host, do checks if we can actually harvest
				if(Raft_Network.IsHost)
				{
					if (CanHarvest())
					{
						HarvestYield(network.GetPlayerFromID(remoteID));
						return true;
					}
					else
						return false;
				}
				else
				{
					HarvestYield(network.GetPlayerFromID(harvestMsg.SteamID));
					return false;
				}

			case Messages.BeeHiveFillYield:
				Message_FillYield fillMsg = msg as Message_FillYield;

				// Let the host decide for the harvest
				if (Raft_Network.IsHost)
				{
					Debug.Log("Host should not recieve this message");
					return false;
				}

				UpdateHoneyLevel(fillMsg.currentHoneyLevelIndex);
				break;
		}

		return base.Deserialize(msg, remoteID);
	}
}
