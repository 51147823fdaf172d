using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A placed plot with plantation slots. Seeds of the accepted plant types are planted into free
/// slots, slots are watered, and the plot tells the local player's PlantManager (and through it
/// bee hives and others) when it is placed, removed, planted or watered.
/// </summary>
public class Cropplot : Block
{
	public List<PlantationSlot> plantationSlots = new List<PlantationSlot>();
	[SerializeField]
	private List<Item_Base> acceptedPlantTypes = new List<Item_Base>();
	public BoxCollider mainCollider;
	public bool peckable = true;

	public bool IsFull
	{
		get
		{
			foreach (PlantationSlot slot in plantationSlots)
			{
				if (!slot.busy)
				{
					return false;
				}
			}
			return true;
		}
	}

	public bool ContainsCrops
	{
		get
		{
			foreach (PlantationSlot slot in plantationSlots)
			{
				if (slot.busy && slot.plant != null)
				{
					return true;
				}
			}
			return false;
		}
	}

	public List<PlantationSlot> GetSlots()
	{
		return plantationSlots;
	}

	public bool AcceptsPlantType(Item_Base plantItem)
	{
		return plantItem != null && acceptedPlantTypes.Contains(plantItem);
	}

	public override void OnFinishedPlacement()
	{
		base.OnFinishedPlacement();
		Invoke("OnFinishPlacementLate", 0.1f);
	}

	public virtual void OnFinishPlacementLate()
	{
		if (!PlantManager.allCropplots.Contains(this))
		{
			PlantManager.allCropplots.Add(this);
		}
		SendModified(PlantManager.ObjectModification.PLACED);
	}

	protected override void OnDestroy()
	{
		base.OnDestroy();
		PlantManager.allCropplots.Remove(this);
		foreach (PlantationSlot slot in plantationSlots)
		{
			if (slot.plant != null && slot.plant.pickupComponent != null && slot.plant.pickupComponent.networkID != null)
			{
				NetworkIDManager.RemoveNetworkID(slot.plant.pickupComponent.networkID, typeof(PickupItem_Networked));
			}
		}
		if (hasBeenPlaced && !GameManager.IsLeavingGame)
		{
			SendModified(PlantManager.ObjectModification.REMOVED);
		}
	}

	/// <summary>
	/// Grows a copy of the plant in the given slot, or the first free one when slotIndex is -1.
	/// Returns null when that slot is taken or there is none free.
	/// </summary>
	public virtual Plant PlantSeed(Plant plantPrefab, uint plantObjectIndex, bool waterCropAswell, int slotIndex = -1)
	{
		if (slotIndex < 0)
		{
			slotIndex = plantationSlots.FindIndex(s => !s.busy);
		}
		if (plantPrefab == null || slotIndex < 0 || slotIndex >= plantationSlots.Count || plantationSlots[slotIndex].busy)
		{
			return null;
		}
		PlantationSlot slot = plantationSlots[slotIndex];
		Plant plant = Object.Instantiate(plantPrefab, slot.transform.position, slot.transform.rotation, slot.transform);
		plant.cropplot = this;
		plant.plantationSlotIndex = slotIndex;
		plant.pickupComponent.networkID.ObjectIndex = plantObjectIndex;
		NetworkIDManager.AddNetworkID(plant.pickupComponent.networkID, typeof(PickupItem_Networked));
		slot.plant = plant;
		slot.busy = true;
		if (waterCropAswell)
		{
			slot.AddWater();
		}
		SendModified(PlantManager.ObjectModification.PLANTED);
		return plant;
	}

	public bool SlotsNeedWater()
	{
		foreach (PlantationSlot slot in plantationSlots)
		{
			if (slot.busy && slot.plant != null && !slot.hasWater)
			{
				return true;
			}
		}
		return false;
	}

	/// <summary> Waters every planted slot that is dry. </summary>
	public void AddWater(bool playEffects)
	{
		foreach (PlantationSlot slot in plantationSlots)
		{
			if (slot.busy && slot.plant != null && !slot.hasWater)
			{
				slot.AddWater(playEffects);
			}
		}
		SendModified(PlantManager.ObjectModification.WATERED);
	}

	/// <summary> Finishes the growth of the plant in the slot; false when there is nothing to finish. </summary>
	public bool SetPlantComplete(int plantationSlotIndex)
	{
		if (plantationSlotIndex < 0 || plantationSlotIndex >= plantationSlots.Count)
		{
			return false;
		}
		Plant plant = plantationSlots[plantationSlotIndex].plant;
		if (plant == null || plant.FullyGrown())
		{
			return false;
		}
		plant.Complete();
		return true;
	}

	private void SendModified(PlantManager.ObjectModification modification)
	{
		Network_Player localPlayer = ComponentManager<Network_Player>.Value;
		if (localPlayer != null && localPlayer.PlantManager != null)
		{
			localPlayer.PlantManager.SendOnCropplotModified(this, modification);
		}
	}
}
