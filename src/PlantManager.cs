/*
 * Coordinates farming for one player object. It finds a fully grown plant under the cursor, plants
 * seeds, waters crop plots and applies the matching network messages on each peer. The host makes
 * the deciding choices, such as new object indices and rain watering, broadcasts them and applies
 * them locally; a client sends its request to the host instead. Crop plots live in a static list
 * that every instance shares, which is cleared on scene cleanup and searched by object index when
 * a message arrives. Changes to a plot are announced through OnCropplotModified.
 */
using Steamworks;
using System.Collections.Generic;
using FMODUnity;
using UnityEngine;

public class PlantManager : MonoBehaviour_Network, SceneEventInterface
{
	/// <summary>
	/// Kinds of change passed to OnCropplotModified; Harvest raises PLANTREMOVED.
	/// </summary>
	public enum ObjectModification
	{
		REMOVED,
		PLACED,
		WATERED,
		PLANTED,
		PLANTREMOVED
	}

	/// <summary>
	/// Raised by SendOnCropplotModified with the affected plot and the kind of change.
	/// </summary>
	public System.Action<Cropplot, ObjectModification> OnCropplotModified;

	/// <summary>
	/// Plant prefabs that GetPlantByIndex searches by item unique index to turn a seed message back
	/// into a prefab.
	/// </summary>
	[SerializeField]
	private List<Plant> allPlants = new List<Plant>();
	/// <summary>
	/// Static, so one list serves every PlantManager; incoming messages find their plot here by
	/// ObjectIndex.
	/// </summary>
	public static List<Cropplot> allCropplots = new List<Cropplot>();
	[SerializeField] [EventRef]
	private string FMOD_Event_Plant;
	[SerializeField] [EventRef]
	private string FMOD_Event_Harvest;
	[SerializeField] [EventRef]
	private string FMOD_Event_WaterCropplot;

	private Network_Player playerNetwork;
	private PlayerInventory playerInventory;
	private PlayerAnimator playerAnimator;

	// Modules
	private CanvasHelper canvas;
	private WeatherManager weatherManager;

	/// <summary>
	/// Caches the owning player's parts. Only the host subscribes to weather changes, so rain
	/// watering is decided once and reaches other peers as water messages.
	/// </summary>
	private void Start()
	{
		playerNetwork = GetComponentInParent<Network_Player>();
		playerAnimator = playerNetwork.Animator;
		playerInventory = playerNetwork.Inventory;

		// Modules
		canvas = ComponentManager<CanvasHelper>.Value;
		weatherManager = ComponentManager<WeatherManager>.Value;

		if (Raft_Network.IsHost)
			WeatherManager.OnWeatherChanged += OnWeatherChange;
	}

	private void OnDestroy()
	{
		// Removing a handler that was never added, as on a client, leaves the event unchanged, so
		// this can run unconditionally.
		WeatherManager.OnWeatherChanged -= OnWeatherChange;
	}

	void SceneEventInterface.OnSceneEvent(SceneEvent sceneEvent)
	{
		// Drops every registered plot on scene cleanup so plots from the old scene are not
		// searched or watered.
		if(sceneEvent == SceneEvent.Cleanup)
			allCropplots.Clear();
	}

	private void Update()
	{
		HarvestPlants();

		// Cheat shortcut: with cheats enabled, Ctrl+G waters every slot that holds a plant and
		// sets its grow timer to float.MaxValue.
		if(Cheat.UseCheats && Input.GetKeyDown(KeyCode.G) && Input.GetKey(KeyCode.LeftControl))
			foreach (Cropplot cropplot in PlantManager.allCropplots)
				foreach(PlantationSlot plantationSlot in cropplot.plantationSlots) 
					if (plantationSlot != null && plantationSlot.plant != null)
					{
						plantationSlot.AddWater(true);
						plantationSlot.plant.SetGrowTimer(float.MaxValue);
					}
	}

	private void HarvestPlants()
	{
		// Only the local player with no menu open looks for a plant to harvest; remote copies of
		// this component skip it.
		if (CanvasHelper.ActiveMenu != MenuType.None || !playerNetwork.IsLocalPlayer) 
			return;

		if (Helper.HitAtCursor(out RaycastHit _hit, Player.UseDistance, LayerMasks.MASK_Item) && _hit.transform.tag == "Plant")
		{
			Plant plant = _hit.transform.GetComponent<Plant>();

			// The prompt appears only for a plant that is fully grown and has both harvest flags
			// set.
			if (plant.FullyGrown() && plant.harvestable && plant.playerCanHarvest)
			{
				canvas.displayTextManager.ShowText(Helper.GetTerm("Game/Harvest", false), MyInput.Keybinds["Interact"].MainKey, 0);

				if (MyInput.GetButtonDown("Interact"))
				{
					canvas.displayTextManager.HideDisplayTexts();

					Message_HarvestPlant harvestPlantMessage = new Message_HarvestPlant(global::Messages.PlantManager_HarvestPlant, this, plant, true);

					// The host broadcasts the harvest and applies it at once. A client only asks
					// the host, and the harvest comes back through Deserialize.
					if (Raft_Network.IsHost)
					{
						playerNetwork.Network.RPC(harvestPlantMessage, Target.Other, EP2PSend.k_EP2PSendReliable, NetworkChannel.Channel_Game);

						Harvest(plant, true);
					}
					else
					{
						playerNetwork.SendP2P(harvestPlantMessage, EP2PSend.k_EP2PSendReliable, NetworkChannel.Channel_Game);
					}
				}
			}
		}
	}

	public void OnWeatherChange(Weather weather)
	{
		if (weather == null)
			return;

		// Only rain waters crops; other weather is ignored.
		if (weather.so_weather.uniqueWeatherType == UniqueWeatherType.Rain)
			WaterAllPlantsWithRain();
    }

    public void WaterAllPlantsWithRain()
    {
	    if(this == null)
		    return;
	    
	    if (allCropplots == null && allCropplots.Count <= 0)
		    return;
	    
	    if(playerNetwork == null)
		    playerNetwork = GetComponentInParent<Network_Player>();

	    // Each plot that exists, needs water and has no roof found above it along its up axis is
	    // watered here and announced to the other peers.
	    for (int i = 0; i < allCropplots.Count; i++)
	    {
		    Cropplot cropplot = allCropplots[i];
		    if (cropplot == null)
			    continue;

		    if (!cropplot.SlotsNeedWater())
			    continue;
		    
		    if (Helper.CheckForRoofAbovePoint(cropplot.transform.position, cropplot.transform.up, 5))
			    continue;
		    
		    cropplot.AddWater(false);

		    // playSound is false, so peers receiving this water the plot without the watering
		    // sound.
		    Message_WaterCrop waterCropMessage = new Message_WaterCrop(global::Messages.PlantManager_WaterPlant, this, cropplot,false);

		    playerNetwork.Network.RPC(waterCropMessage, Target.Other, EP2PSend.k_EP2PSendReliable, NetworkChannel.Channel_Game);
	    }
    }

	/// <summary>
	/// Adds secondsToForward to the grow timer of every slot whose CanGrow is true, so skipped time
	/// counts toward ripening; for example, 600 adds ten minutes to each growing plant.
	/// </summary>
	public void ForwardTime(float secondsToForward)
	{
		foreach (Cropplot cropplot in allCropplots)
		{
			foreach (var plantationSlot in cropplot.plantationSlots)
			{
				if (plantationSlot.CanGrow)
					plantationSlot.plant.IncrementGrowTimer(secondsToForward);
			}
		}
	}

	/// <summary>
	/// Linear search that returns the first prefab whose item unique index matches, or null.
	/// </summary>
	public Plant GetPlantByIndex(int uniqueItemIndex)
	{
		foreach (Plant plant in allPlants)
			if (plant.item.UniqueIndex == uniqueItemIndex)
				return plant;
		
		return null;
    }

    /// <summary>
    /// Returns true only when the plot actually produced a plant; a null plot or prefab returns
    /// false before anything happens.
    /// </summary>
    public bool PlantSeed(Cropplot cropplot, Plant plantPrefab, uint plantObjectIndex, bool waterCropAswell, bool treatAsPlayerPlanted = true)
    {
        if (cropplot == null || plantPrefab == null)
            return false;

        Plant plantedPlant = cropplot.PlantSeed(plantPrefab, plantObjectIndex, waterCropAswell);

        if (plantedPlant != null)
        {
	        RuntimeManager.PlayOneShot(FMOD_Event_Plant, plantedPlant.transform.position);

	        // Only the local player who planted loses one seed and plays the planting animation.
	        // Other peers only spawn the plant and play the sound, so the seed is not deducted
	        // twice.
	        if (treatAsPlayerPlanted)
	        {
		        if(playerNetwork == null) playerNetwork = GetComponentInParent<Network_Player>();
		        
		        if (playerNetwork.IsLocalPlayer)
		        {
			        playerNetwork.Inventory.RemoveItem(plantPrefab.item.UniqueName, 1);

			        playerNetwork.Animator.SetAnimation(PlayerAnimation.Trigger_Plant);
		        }
	        }
        }

        return plantedPlant != null;
    }

	/// <summary>
	/// Order: sound, roots pulled, yield handled, then plot listeners told.
	/// </summary>
	public void Harvest(Plant plant, bool giveYield)
	{
		if (playerNetwork == null)
			playerNetwork = GetComponentInParent<Network_Player>();
		
		if (plant == null)
			return;
		
		RuntimeManager.PlayOneShot(FMOD_Event_Harvest, plant.transform.position);

		plant.PullRoots();

		// The local harvesting player picks the plant's pickup into the inventory. On every other
		// peer, or for a harvest without yield, the pickup item is removed by its network ID.
		if ((playerNetwork.IsLocalPlayer) && (giveYield)) {
			playerNetwork.PickupScript.PickupItem(plant.pickupComponent, true);
		}else{
			PickupObjectManager.RemovePickupItem(plant.pickupComponent.networkID);
		}

		if (plant.cropplot != null)
			SendOnCropplotModified(plant.cropplot,ObjectModification.PLANTREMOVED);
	}

	public void WaterCropplot(Cropplot cropplot, bool playSound)
	{
		if (cropplot == null)
			return;
		
		// Acts only while some slot needs water, so a repeated water message neither waters again
		// nor replays the sound.
		if (cropplot.SlotsNeedWater())
		{
			cropplot.AddWater(true);

			if(playSound)
				RuntimeManager.PlayOneShot(FMOD_Event_WaterCropplot, cropplot.transform.position);
		}
	}

	public void SendOnCropplotModified(Cropplot cropplot, ObjectModification modification)
	{
		OnCropplotModified?.Invoke(cropplot, modification);
	}

	/// <summary>
	/// Linear search of the shared plot list by ObjectIndex; returns null when no plot matches.
	/// </summary>
	private static Cropplot GetCropplotByIndex(uint objectIndex)
	{
		foreach (Cropplot cropplot in allCropplots)
			if (cropplot.ObjectIndex == objectIndex)
				return cropplot;

		return null;
    }

	/// <summary>
	/// Queues a snapshot of every registered plot as the create message for this component.
	/// </summary>
	public override void Serialize_Create()
	{
		AddMessage(new Message_PlantManagerCreate(Messages.PlantManagerCreate,this));
    }
    public override bool Deserialize(Message_NetworkBehaviour msg, CSteamID remoteID)
	{
		switch(msg.Type)
		{
			// Restores each saved plot onto the local plot with the same object index. Null
			// entries and entries with no local match are skipped.
			case Messages.PlantManagerCreate:
				Message_PlantManagerCreate message_PlantManagerCreate = msg as Message_PlantManagerCreate;

				if (message_PlantManagerCreate.rgdCropplots != null)
				{
					for (int i = 0; i < message_PlantManagerCreate.rgdCropplots.Count; i++)
					{
						RGD_Cropplot cropplot_Data = message_PlantManagerCreate.rgdCropplots[i];

						if (cropplot_Data != null)
						{
							Cropplot cropplot = GetCropplotByIndex(cropplot_Data.cropplotObjectIndex);

							if (cropplot != null)
								cropplot_Data.RestoreCropplot(cropplot, this);
						}
					}
				}
				return false;

			case Messages.PlantManager_PlantSeed:
				Message_PlantSeed message_PlantSeed = msg as Message_PlantSeed;

				Plant plantPrefab = GetPlantByIndex(message_PlantSeed.plantUniqueIndex);

				if (plantPrefab != null)
				{
					Cropplot cropplot = GetCropplotByIndex(message_PlantSeed.cropplotObjectIndex);

					if (cropplot != null)
					{
						// The host fills in the new plant's object index and decides whether to
						// water the seed, which happens only while it rains and the plot still
						// needs water. The message object is changed in place, and the seed is
						// then planted with these values.
						if(Raft_Network.IsHost)
						{
							message_PlantSeed.plantObjectIndex = SaveAndLoad.GetUniqueObjectIndex();

							WeatherManager wm = ComponentManager<WeatherManager>.Value;
							Weather currentweather = (wm == null ? null : wm.GetCurrentWeather());
							
							message_PlantSeed.waterPlantedSeed = currentweather != null && currentweather.so_weather.uniqueWeatherType == UniqueWeatherType.Rain && cropplot.SlotsNeedWater();
						}
						return PlantSeed(cropplot, plantPrefab, message_PlantSeed.plantObjectIndex, message_PlantSeed.waterPlantedSeed);
					}
				}
				break;

			case Messages.PlantManager_HarvestPlant:
				Message_HarvestPlant harvestPlantMessage = msg as Message_HarvestPlant;

				// Message_HarvestPlant carries the object index of the plant's pickup network ID,
				// so the plant is found through its PickupItem_Networked.
				PickupItem_Networked itemNetworked = NetworkIDManager.GetNetworkIDFromObjectIndex<PickupItem_Networked>(harvestPlantMessage.plantObjectIndex);

				if (itemNetworked != null)
				{
					Plant plant = itemNetworked.GetComponent<Plant>();

					if (plant != null)
					{
						Harvest(plant, harvestPlantMessage.giveYield);
						return true;
					}
				}
				break;

			case Messages.PlantManager_WaterPlant:
				Message_WaterCrop waterPlantMessage = msg as Message_WaterCrop;

				Cropplot cropplotToWater = GetCropplotByIndex(waterPlantMessage.cropplotObjectIndex);

				if (cropplotToWater != null)
				{
					WaterCropplot(cropplotToWater,waterPlantMessage.playSound);
					return true;
				}
				else
				{
					return false;
				}

            case Messages.PlantManager_PlantComplete:
	            Message_Plant_Complete plantMessageComplete = msg as Message_Plant_Complete;

	            Cropplot cropplot_ = GetCropplotByIndex(plantMessageComplete.cropplotObjectIndex);

	            // True only when the plot exists and SetPlantComplete succeeds for the given slot
	            // index.
	            return cropplot_ != null && cropplot_.SetPlantComplete(plantMessageComplete.plantationSlotIndex);
            
            default: return false;
		}

		return false;
	}
}

[System.Serializable]
public class Message_PlantManagerCreate : Message_NetworkBehaviour
{
	/// <summary>
	/// One saved entry per plot in PlantManager.allCropplots when the message is built.
	/// </summary>
	public List<RGD_Cropplot> rgdCropplots = new List<RGD_Cropplot>();

	public Message_PlantManagerCreate(Messages type, PlantManager plantManager) : base(type, plantManager)
	{
		for(int i = 0; i < PlantManager.allCropplots.Count; i++)
		{
			Cropplot cropplot = PlantManager.allCropplots[i];

			RGD_Cropplot rgdCropplot = new RGD_Cropplot(RGDType.Block_Cropplot, cropplot);

			rgdCropplots.Add(rgdCropplot);
		}
	}
}

[System.Serializable]
public class Message_Plant_Complete : Message_NetworkBehaviour
{
	public uint cropplotObjectIndex;
	public int plantationSlotIndex;

	public Message_Plant_Complete(Messages type, MonoBehaviour_Network behaviour, Cropplot cropplot, Plant plant) : base(type, behaviour)
	{
		cropplotObjectIndex = cropplot.ObjectIndex;
		plantationSlotIndex = plant.plantationSlotIndex;
    }
}

[System.Serializable]
public class Message_PlantSeed : Message_NetworkBehaviour
{
	public uint cropplotObjectIndex;
	public int plantUniqueIndex;
	/// <summary>
	/// Not set by the constructor; it keeps its default until the host assigns a unique index in
	/// PlantManager.Deserialize.
	/// </summary>
	public uint plantObjectIndex;
	public bool waterPlantedSeed;

	public Message_PlantSeed(Messages type, MonoBehaviour_Network behaviour, Cropplot cropplot, Plant plant, bool waterPlantedSeed) : base(type, behaviour)
	{
		this.plantUniqueIndex = plant.item.UniqueIndex;
		this.cropplotObjectIndex = cropplot.ObjectIndex;
		this.waterPlantedSeed = waterPlantedSeed;
	}
}

[System.Serializable]
public class Message_WaterCrop : Message_NetworkBehaviour
{
	public uint cropplotObjectIndex;
	public bool playSound;

	public Message_WaterCrop(Messages type, MonoBehaviour_Network behaviour, Cropplot cropplot, bool playSound) : base(type, behaviour)
	{
		cropplotObjectIndex = cropplot.ObjectIndex;
		this.playSound = playSound;
	}
}

[System.Serializable]
public class Message_HarvestPlant : Message_NetworkBehaviour
{
	public uint plantObjectIndex;
	public bool giveYield;

	public Message_HarvestPlant(Messages type, MonoBehaviour_Network behaviour, Plant plant, bool giveYield) : base(type, behaviour)
	{
		// The plant is identified by its pickup component's network object index, which the
		// receiver resolves back to a PickupItem_Networked.
		plantObjectIndex = plant.pickupComponent.networkID.ObjectIndex;
		this.giveYield = giveYield;
	}
}
