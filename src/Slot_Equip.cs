/*
 * Equipment slot that keeps the player's equipment in step with its contents. Both SetItem
 * overloads clone the previous item, let the base store the new one, then call UnEquip for the old
 * and Equip for the new depending on which of the two exist. Each instance adds itself to a static
 * list in Awake, which is cleared on the scene Start event and searched by GetEquipSlotWithTag.
 */
using System.Collections.Generic;
using UnityEngine;

public class Slot_Equip : Slot, SceneEventInterface
{
    /// <summary>
    /// Shared by all instances; entries are only removed when the Start scene event clears the
    /// whole list.
    /// </summary>
    static List<Slot_Equip> allEquipSlots = new List<Slot_Equip>();

    PlayerEquipment playerEquipment;

    // Unity methods
    protected override void Awake()
    {
        base.Awake();

        allEquipSlots.Add(this);
    }
    protected override void Start()
    {
        base.Start();

        if (playerEquipment == null)
        {
            playerEquipment = ComponentManager<PlayerEquipment>.Value;
        }
    }
    void SceneEventInterface.OnSceneEvent(SceneEvent sceneEvent)
    {
        if (sceneEvent == SceneEvent.Start)
        {
            allEquipSlots.Clear();
        }
    }

    // Public methods
    public override void SetItem(ItemInstance newInstance)
    {
        // Set player equipment
        if (playerEquipment == null)
        {
            playerEquipment = ComponentManager<PlayerEquipment>.Value;
        }

        // The old item is captured before the base call replaces itemInstance; it is null when the
        // current instance is not valid.
        ItemInstance prevItemInstance = ValidInstance(itemInstance) ? itemInstance.Clone() : null;
        base.SetItem(newInstance);

        // Without a PlayerEquipment the new item stays stored in the slot but nothing is equipped
        // or unequipped.
        if (playerEquipment == null)
        {
            Debug.LogError("Can't equip item because playerEquipment script could not be found");
            return;
        }

        if (itemInstance == null && prevItemInstance != null)
        {
            playerEquipment.UnEquip(prevItemInstance);
        }
        else if (itemInstance != null && prevItemInstance == null)
        {
            playerEquipment.Equip(itemInstance, this);
        }
        else if (prevItemInstance != null && itemInstance != null)
        {
            // A replacement unequips the old item before equipping the new one; when both are null
            // nothing is called.
            playerEquipment.UnEquip(prevItemInstance);
            playerEquipment.Equip(itemInstance, this);
        }
    }
    public override void SetItem(Item_Base newItem, int amount)
    {
        // Set player equipment
        if (playerEquipment == null)
        {
            playerEquipment = ComponentManager<PlayerEquipment>.Value;
        }

        // Same snapshot and equip sequence as the other overload, for items given by base item and
        // amount.
        ItemInstance prevItemInstance = ValidInstance(itemInstance) ? itemInstance.Clone() : null;
        base.SetItem(newItem, amount);

        if (playerEquipment == null)
        {
            Debug.LogError("Can't equip item because playerEquipment script could not be found");
            return;
        }

        if (itemInstance == null && prevItemInstance != null)
        {
            playerEquipment.UnEquip(prevItemInstance);
        }
        else if (itemInstance != null && prevItemInstance == null)
        {
            playerEquipment.Equip(itemInstance, this);
        }
        else if (prevItemInstance != null && itemInstance != null)
        {
            playerEquipment.UnEquip(prevItemInstance);
            playerEquipment.Equip(itemInstance, this);
        }
    }
    /// <summary>
    /// Gets the equip slot that has an item with this equip slot tag in its settings_equipment EquipType
    /// </summary>
    public static Slot_Equip GetEquipSlotWithTag(EquipSlotType tag)
    {
        // None never matches. Slots that are null, empty or hold a None-type item are skipped, and
        // the first match in registration order is returned.
        if (tag == EquipSlotType.None) return null;

        for (int i = 0; i < allEquipSlots.Count; i++)
        {
            Slot_Equip slot = allEquipSlots[i];
            if (slot == null || slot.IsEmpty || slot.itemInstance.settings_equipment.EquipType == EquipSlotType.None) continue;

            if (slot.itemInstance.settings_equipment.EquipType == tag)
                return slot;
        }

        return null;
    }
}
