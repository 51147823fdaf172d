using System.Collections.Generic;
using Steamworks;
using UnityEngine;

/// <summary>
/// A plant growing in a cropplot slot. It grows while its slot is watered, its model scaling up
/// over growTime; the host then completes it for everyone (PlantManager_PlantComplete). A
/// complete plant is harvested through PlantManager, which pulls its roots and picks it up.
/// </summary>
public class Plant : MonoBehaviour
{
	public Item_Base item;
	[SerializeField]
	private float growTime = 600f;
	[SerializeField]
	private Transform growModel;
	public bool harvestable = true;
	public bool playerCanHarvest = true;
	public PickupItem pickupComponent;

	[HideInInspector]
	public Cropplot cropplot;
	[HideInInspector]
	public int plantationSlotIndex = -1;

	private float growTimer;
	private bool complete;
	private bool completeSent;
	private Vector3 fullScale = Vector3.one;

	private void Awake()
	{
		if (pickupComponent == null)
		{
			pickupComponent = GetComponent<PickupItem>();
		}
		if (growModel == null)
		{
			growModel = transform;
		}
		fullScale = growModel.localScale;
	}

	public virtual void Start()
	{
		// Picking a plant goes through PlantManager's harvest, never the plain pickup.
		pickupComponent.canBePickedUp = false;
		UpdateGrowVisual();
	}

	private void Update()
	{
		if (cropplot == null || complete || plantationSlotIndex < 0 || plantationSlotIndex >= cropplot.plantationSlots.Count)
		{
			return;
		}
		if (cropplot.plantationSlots[plantationSlotIndex].CanGrow)
		{
			IncrementGrowTimer(Time.deltaTime);
		}
		if (Raft_Network.IsHost && !completeSent && ShouldBeFullyGrown())
		{
			completeSent = true;
			Network_Player localPlayer = ComponentManager<Network_Player>.Value;
			if (localPlayer != null)
			{
				localPlayer.Network.RPC(new Message_Plant_Complete(Messages.PlantManager_PlantComplete, localPlayer.PlantManager, cropplot, this), Target.Other, EP2PSend.k_EP2PSendReliable, NetworkChannel.Channel_Game);
			}
			cropplot.SetPlantComplete(plantationSlotIndex);
		}
	}

	public bool FullyGrown()
	{
		return complete;
	}

	public bool ShouldBeFullyGrown()
	{
		return growTimer >= growTime;
	}

	public float GetGrowTimer()
	{
		return growTimer;
	}

	public void SetGrowTimer(float seconds)
	{
		growTimer = seconds;
		UpdateGrowVisual();
	}

	public void IncrementGrowTimer(float seconds)
	{
		SetGrowTimer(growTimer + seconds);
	}

	public virtual void Complete()
	{
		complete = true;
		growTimer = Mathf.Max(growTimer, growTime);
		UpdateGrowVisual();
	}

	public void SetYield(List<Cost> yield)
	{
		if (pickupComponent.yieldHandler != null)
		{
			pickupComponent.yieldHandler.Yield.Clear();
			pickupComponent.yieldHandler.Yield.AddRange(yield);
		}
	}

	/// <summary> Frees the plant's slot (and dries it) so a new seed can go in. </summary>
	public void PullRoots()
	{
		if (cropplot == null || plantationSlotIndex < 0 || plantationSlotIndex >= cropplot.plantationSlots.Count)
		{
			return;
		}
		PlantationSlot slot = cropplot.plantationSlots[plantationSlotIndex];
		if (slot.plant == this)
		{
			slot.plant = null;
			slot.busy = false;
			slot.RemoveWater();
		}
	}

	private void UpdateGrowVisual()
	{
		if (growModel != null)
		{
			float grown = growTime > 0f ? Mathf.Clamp01(growTimer / growTime) : 1f;
			growModel.localScale = Vector3.Lerp(fullScale * 0.1f, fullScale, complete ? 1f : grown);
		}
	}
}
