/*
 * Backpack that opens extra inventory slots for the local player while equipped, and locks its own
 * equip slot whenever any backpack slot holds an item.
 */
using UnityEngine;

public class Equipment_Backpack : Equipment_Model
{
    public int extraBackpackSlots;

	public override void Initialize(Network_Player playerNetwork)
	{
		base.Initialize(playerNetwork);
	}

	public override void UpdateEquipment()
	{
		base.UpdateEquipment();
		if (playerNetwork.IsLocalPlayer == false)
			return;

		if (Equipped == true && equippedSlot != null)
		{
            // The lock is worked out again on every update: it is cleared, then set again if any
            // backpack slot isn't empty.
            equippedSlot.locked = false;
			foreach (Slot temp in playerNetwork.Inventory.backpackSlots)
			{
				if (temp.IsEmpty == false)
				{
					equippedSlot.locked = true;
					break;
				}
			}
		}
	}

	public override void Equip(Slot_Equip equippedSlot)
	{
		base.Equip(equippedSlot);
		if(playerNetwork.IsLocalPlayer)
		   playerNetwork.Inventory.SetBackpackActiveSlots(extraBackpackSlots);
	}

	public override void UnEquip()
	{
		// Unlocks before base.UnEquip clears equippedSlot, because after that the slot can no
		// longer be reached.
		if(equippedSlot != null && equippedSlot.locked == true)
		{
			equippedSlot.locked = false;
		}

		base.UnEquip();

		if (playerNetwork.IsLocalPlayer)
			playerNetwork.Inventory.SetBackpackActiveSlots(0);
	}
}
