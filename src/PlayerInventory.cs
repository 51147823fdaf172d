/*
 * Extends the base inventory with the player's hotbar, backpack and equipment slots.
 * InitializeSlots appends the hotbar's slots, moves equipment slots out of allSlots into
 * equipSlots and sorts the rest by slot type, and the code then treats indices 0 to hotslotCount
 * as the hotbar range. Each AddItem overload notes whether the selected hotbar slot was empty,
 * reselects it if the add filled it, shows a pickup notice and sends blueprints to research.
 * Moves, stacks and swaps that touch the selected hot slot also reselect it. Durability loss is
 * scaled by game-mode settings and can break the held or equipped item with a sound.
 */
using Steamworks;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class PlayerInventory : Inventory
{
    [Header("Equipment settings")]
    public List<Slot> backpackSlots = new List<Slot>();
    public List<Slot_Equip> equipSlots = new List<Slot_Equip>();

    [Header("Hotbar settings")]
    [HideInInspector]
    public Hotbar hotbar;
    [HideInInspector]
    public int hotslotCount;

    [Header("Item description")]
    public Text itemNameText;
    public Text itemDescriptionText;
    public Image itemImage;

    InventoryPickup inventoryPickup;
    Network_Player playerNetwork;
    /// <summary>
    /// Set only by SetBackpackActiveSlots; while false, MoveSlotToEmpty refuses any move into a
    /// backpack slot.
    /// </summary>
    bool backpackEquipped = false;

    // Unity methods
    protected override void Awake()
    {
        base.Awake();
        // Registers this instance as the shared PlayerInventory for ComponentManager lookups.
        ComponentManager<PlayerInventory>.Value = this;
        inventoryPickup = FindObjectOfType<InventoryPickup>();
        itemNameText.text = itemDescriptionText.text = string.Empty;
        itemImage.enabled = false;
    }
    protected override void Start()
    {
        base.Start();
        // HandleNewItemAdded fetches this again if it is still null, since items can be added
        // before Start has run.
        playerNetwork = ComponentManager<Network_Player>.Value;
    }

    // Public methods
    protected override void InitializeSlots()
    {
        hotbar = FindObjectOfType<Hotbar>();
        // The hotbar's child slots are appended to allSlots before the base initialization runs.
        allSlots.AddRange(hotbar.GetComponentsInChildren<Slot>());
        base.InitializeSlots();

        hotslotCount = 0;
        for (int i = 0; i < allSlots.Count; i++)
        {
            Slot s = allSlots[i];
            if (s.slotType == SlotType.Hotbar)
            {
                hotslotCount++;
            }

            if (s.slotType == SlotType.Backpack)
            {
                backpackSlots.Add(s);
            }

            // Equipment slots are taken out of allSlots; the i-- keeps the loop from skipping the
            // slot that shifts into the removed index. Example: removing index 5 moves slot 6 to
            // 5, and the decrement makes the next pass check 5 again.
            if (s.slotType == SlotType.Equipment)
            {
                equipSlots.Add(s as Slot_Equip);
                allSlots.RemoveAt(i);
                i--;
            }
        }

        // OrderBy is a stable sort on the enum value, so slots of one type keep their relative
        // order; the hotbar range 0..hotslotCount used by ShiftMoveItem depends on hotbar slots
        // sorting first.
        allSlots = allSlots.OrderBy(s => s.slotType).ToList();
        // Starts with every backpack slot hidden and backpackEquipped false.
        SetBackpackActiveSlots(0);
    }
    public void GiveStartingItems()
    {
        // The game-mode flag chooses either three starting tools or a single hook.
        if (GameModeValueManager.GetCurrentGameModeValue().playerSpecificVariables.giveStartingItems)
        {
            AddItem("Hammer", 1);
            AddItem("Axe", 1);
            AddItem("PaintBrush", 1);
        }
        else
        {
            AddItem("Hook_Plastic", 1);
        }

        // Add DEVELOPER items
        if (playerNetwork != null && playerNetwork.IsLocalPlayer && Cheat.IsUserDev(playerNetwork.steamID))
        {
            // Each of these goes into the first empty equip slot, or the regular inventory if none
            // is empty.
            AddItemAndEquip("DevHat");
            AddItemAndEquip("Backpack_Advanced");
            AddItemAndEquip("ZiplineTool_Electric");
        }
    }
    protected override void Update()
    {
        base.Update();

        if (hoverSlot != null && !hoverSlot.IsEmpty)
        {
            // Dropping item. But we don't want to drop backpacks
            if (hoverSlot.itemInstance.settings_equipment.EquipType != EquipSlotType.Backpack &&
                MyInput.GetButtonDown("Drop"))
            {
                DropItem(hoverSlot);
            }
        }
    }
    
    /// <summary>
    /// Adds the item to the first possible equip slot, priotizing the left-most slots first,
    /// </summary>
    public void AddItemAndEquip(string uniqueItemName)
    {
        // Unknown item names are ignored; if no equip slot is empty the item falls back to the
        // normal AddItem at the end.
        if (ItemManager.GetItemByName(uniqueItemName) == null) return;

        if (equipSlots == null) return;

        for (int i = 0; i < equipSlots.Count; i++)
        {
            Slot_Equip slot = equipSlots[i];
            if (slot != null && slot.IsEmpty)
            {
                AddItem(uniqueItemName, slot, 1);
                return;
            }
        }
        AddItem(uniqueItemName, 1);
    }
    public override int AddItem(string uniqueItemName, int amount = 1)
    {
        // An amount of zero returns before the notice and the blueprint check.
        if (amount == 0) return 0;


        Slot selected = GetSelectedHotbarSlot();
        // Emptiness is captured before the add so the check below only fires when this add filled
        // the selected slot.
        bool selectedWasEmpty = selected.IsEmpty;


        int x = base.AddItem(uniqueItemName, amount);


        // If we added an item to our empty selected slot, we have to make sure the VM is selected
        if (selectedWasEmpty && !selected.IsEmpty) hotbar.ReselectCurrentSlot();

        // The notice shows the requested amount, which is passed here regardless of what the base
        // call returned.
        inventoryPickup.ShowItem(uniqueItemName, amount);


        HandleNewItemAdded(uniqueItemName, amount);


        return x;
    }
    public override void AddItem(string uniqueItemName, Slot slot, int amount)
    {
        if (amount == 0) return;


        Slot selected = GetSelectedHotbarSlot();
        bool selectedWasEmpty = selected.IsEmpty;


        base.AddItem(uniqueItemName, slot, amount);


        // If we added an item to our empty selected slot, we have to make sure the VM is selected
        if (selectedWasEmpty && !selected.IsEmpty) hotbar.ReselectCurrentSlot();

        inventoryPickup.ShowItem(uniqueItemName, amount);


        HandleNewItemAdded(uniqueItemName, amount);
    }
    public override void AddItem(ItemInstance itemInstance, bool dropIfFull = true)
    {
        Slot selected = GetSelectedHotbarSlot();
        bool selectedWasEmpty = selected.IsEmpty;
        // The amount is read before the instance is handed to the base call, and that value is
        // used for the notice and the research check.
        int amount = itemInstance.Amount;


        base.AddItem(itemInstance, dropIfFull);


        // If we added an item to our empty selected slot, we have to make sure the VM is selected
        if (selectedWasEmpty && !selected.IsEmpty) hotbar.ReselectCurrentSlot();

        // The pickup notice appears only when dropIfFull is true.
        if (dropIfFull) inventoryPickup.ShowItem(itemInstance.UniqueName, amount);


        HandleNewItemAdded(itemInstance.UniqueName, amount);
    }
    public void HandleNewItemAdded(string uniqueItemName, int amountAdded)
    {
        if (playerNetwork == null) playerNetwork = ComponentManager<Network_Player>.Value;

        // If the item added was a blueprint, research it
        Item_Base item = ItemManager.GetItemByName(uniqueItemName);
        // For a blueprint the table can research, the host researches it locally and broadcasts
        // the message to the others; a client only sends the request to the host and does not
        // research locally.
        if (item != null && item.settings_recipe.IsBlueprint)
        {
            var table = ComponentManager<Inventory_ResearchTable>.Value;
            if (table != null && table.CanResearchBlueprint(item))
            {
                Message_ResearchTable_ResearchOrLearn message = new Message_ResearchTable_ResearchOrLearn(Messages.ResearchBlueprint, playerNetwork, playerNetwork.steamID, item.UniqueIndex);
                if (Raft_Network.IsHost)
                {
                    table.ResearchBlueprint(item);
                    table.network.RPC(message, Target.Other, EP2PSend.k_EP2PSendReliable, NetworkChannel.Channel_Game);
                }
                else
                {
                    table.network.SendP2P(table.network.HostID, message, EP2PSend.k_EP2PSendReliable, NetworkChannel.Channel_Game);
                }
            }
        }
    }
    public override void Clear()
    {
        base.Clear();
        // Equip slots were removed from allSlots, so they are reset here in addition to the base
        // clear.
        foreach (Slot_Equip s in equipSlots)
        {
            s.Reset();
        }
    }

    /// <summary>
    /// Remove a little from each stack in the inventory
    /// </summary>
    public void ClearInventoryLeaveSome()
    {
        List<Slot> slots = new List<Slot>();
        slots.AddRange(allSlots);
        // Equip slots are added back in so they also lose durability.
        slots.AddRange(equipSlots);
        if (slots != null && slots.Count > 0)
        {
            foreach (Slot s in slots)
            {
                if (s == null || s.IsEmpty) continue;

                // Keep a third of the stack
                ItemInstance instance = s.itemInstance;
                if (instance.baseItem.settings_Inventory.Stackable && s.slotType != SlotType.Equipment)
                {
                    // Keeps a third, rounded down. Example: 10 becomes 3; 2 becomes 0, so the slot
                    // is emptied. Equipment slots never take this branch and fall to the
                    // durability branch.
                    int newAmount = Mathf.FloorToInt(instance.Amount / 3f);
                    if (newAmount <= 0) s.Reset();
                    else s.SetItem(instance.baseItem, newAmount);
                }

                // Lose half of the tool's max durability
                else if (instance.BaseItemMaxUses > 1)
                {
                    // Removes half the item's max uses from its current uses. Example: max 100,
                    // uses 70 gives 70 - 50 = 20; uses 40 gives -10, so the slot is emptied. Items
                    // with one max use or fewer that are not trimmed as stacks are left as they
                    // are.
                    int jumpTo = Mathf.FloorToInt(instance.BaseItemMaxUses * .5f);
                    int newUses = instance.Uses - jumpTo;

                    if (newUses <= 0) s.Reset();
                    else s.SetUses(newUses);
                }
            }
        }
    }
    public override void ShiftMoveItem(Slot slot, PointerEventData eventData)
    {
        // Open left click in inventory, with no second inventory
        if (secondInventory == null && !slot.IsEmpty)
        {
            // Items outside the hotbar go to the hotbar, hotbar items go to the rest of the inventory
            Slot foundSlot;
            // Slots outside the hotbar search the hotbar range, and hotbar slots search everything
            // after it.
            if (!hotbar.ContainsSlot(slot))
                foundSlot = FindSuitableSlot(0, hotslotCount, slot.itemInstance.baseItem);
            else
                foundSlot = FindSuitableSlot(hotslotCount, allSlots.Count, slot.itemInstance.baseItem);

            // With no suitable slot, or a found slot that cannot take a stack of this item,
            // nothing moves.
            if (foundSlot == null) return;

            // Empty slot found, move slot to found slot
            if (foundSlot.IsEmpty)
            {
                MoveSlotToEmpty(slot, foundSlot, slot.itemInstance.Amount);
                return;
            }
            // Slot was not empty, see if we can stack them together
            else if (slot.itemInstance.settings_Inventory.Stackable && slot.itemInstance.UniqueIndex == foundSlot.itemInstance.UniqueIndex)
            {
                StackSlots(slot, foundSlot, slot.itemInstance.Amount);
                return;
            }
            return;
        }

        // If we have left click a non-empty hotbar or inventory with an open research table, put the item in the table
        else if (!slot.IsEmpty && secondInventory is Inventory_ResearchTable)
        {
            // With a research table open, the item goes into the active table slot, or swaps with
            // whatever is already there.
            Slot tableSlot = ((Inventory_ResearchTable)secondInventory).activeTable.Slot;
            if (tableSlot.IsEmpty)
            {
                MoveSlotToEmpty(slot, tableSlot, slot.itemInstance.Amount);
                return;
            }
            else
            {
                SwitchSlots(slot, tableSlot);
                return;
            }
        }

        // Every other case, including an empty clicked slot, is left to the base behaviour.
        base.ShiftMoveItem(slot, eventData);
    }
    protected override void MoveSlotToEmpty(Slot fromSlot, Slot toSlot, int amount)
    {
        // Don't move to backpack if not allowed
        if (toSlot.slotType == SlotType.Backpack && !backpackEquipped) return;

        base.MoveSlotToEmpty(fromSlot, toSlot, amount);

        // Reselecting when either side is the selected hot slot keeps the held item in step with
        // the slot's new contents.
        if (hotbar.IsSelectedHotSlot(fromSlot) || hotbar.IsSelectedHotSlot(toSlot)) hotbar.ReselectCurrentSlot();
    }
    protected override void StackSlots(Slot fromSlot, Slot toSlot, int dragAmount)
    {
        base.StackSlots(fromSlot, toSlot, dragAmount);

        if (hotbar.IsSelectedHotSlot(fromSlot) || hotbar.IsSelectedHotSlot(toSlot)) hotbar.ReselectCurrentSlot();
    }
    protected override void SwitchSlots(Slot fromSlot, Slot toSlot)
    {
        base.SwitchSlots(fromSlot, toSlot);

        if (hotbar.IsSelectedHotSlot(fromSlot) || hotbar.IsSelectedHotSlot(toSlot)) hotbar.ReselectCurrentSlot();
    }
    protected override bool ContainsSlot(Slot slot)
    {
        // Equip slots are checked here because they are no longer in allSlots, which the base
        // check would not see.
        for (int i = 0; i < equipSlots.Count; i++)
        {
            if (equipSlots[i] == slot) return true;
        }
        return base.ContainsSlot(slot);
    }
    public void SetBackpackActiveSlots(int numberOfSlotsToActivate)
    {
        // Any positive count counts as a backpack being equipped.
        backpackEquipped = numberOfSlotsToActivate > 0;

        int i = 0;
        foreach (Slot s in allSlots)
        {
            if (s.slotType == SlotType.Backpack)
            {
                // i counts backpack slots only, in allSlots order. Example: with 8 backpack slots
                // and 4 requested, the first four become active and the last four are hidden.
                bool activate = i < numberOfSlotsToActivate;
                s.gameObject.SetActiveSafe(activate);
                s.active = activate;

                i++;
            }
        }
    }
    public bool HasEquipmentOfTypeEquipped(EquipSlotType equipmentType)
    {
        return GetEquipmentSlotFromEquipmentType(equipmentType) != null;
    }
    public Slot_Equip GetEquipmentSlotFromEquipmentType(EquipSlotType equipmentType)
    {
        // Returns the first equip slot holding a valid item whose equip type matches, or null if
        // none does.
        if (equipSlots.ContainsItems<Slot_Equip>())
        {
            for (int i = 0; i < equipSlots.Count; i++)
            {
                Slot_Equip slot = equipSlots[i];
                if (slot == null) continue;
                if (slot.HasValidItemInstance() && slot.itemInstance.settings_equipment.EquipType == equipmentType)
                    return slot;
            }
        }
        return null;
    }
    public bool RemoveDurabillityFromHotSlot(int durabilityStacksToRemove = 1)
    {
        // Remove durability from the hotbar slot if tools are not indestructible
        if (!GameModeValueManager.GetCurrentGameModeValue().toolVariables.areToolsIndestructible)
        {
            // The cast truncates toward zero. Example: 1 stack times 1.5 gives 1, and 1 times 0.5
            // gives 0, so no durability is lost.
            int durabilityToRemove = (int)(durabilityStacksToRemove * GameModeValueManager.GetCurrentGameModeValue().toolVariables.toolDurabilityLossMultiplier);
            return RemoveStacksFromHotSlot(durabilityToRemove);
        }
        return false;
    }
    public bool RemoveDurabillityFromEquipment(EquipSlotType equipmentType, int durabilityStacksToRemove = 1)
    {
        // Remove durability from the equipment slot if tools are not indestructible
        if (!GameModeValueManager.GetCurrentGameModeValue().toolVariables.areToolsIndestructible)
        {
            int durabilityToRemove = (int)(durabilityStacksToRemove * GameModeValueManager.GetCurrentGameModeValue().toolVariables.toolDurabilityLossMultiplier);
            // A null slot from the lookup makes RemoveStacksFromSlot return false without changes.
            return RemoveStacksFromSlot(GetEquipmentSlotFromEquipmentType(equipmentType), durabilityToRemove);
        }
        return false;
    }
    bool RemoveStacksFromSlot(Slot slot, int stacksToRemove = 1)
    {
        bool broke = false;
        if (slot != null && !slot.IsEmpty)
        {
            // Set broke to true if we are going to break it
            if (slot.itemInstance.Uses - stacksToRemove <= 0 && slot.itemInstance.Amount <= 1)
            {
                broke = true;

                // Play break sound
                if (slot.itemInstance.baseItem.settings_usable.EventRef_Break.IsValid())
                {
                    SoundManager soundManager = ComponentManager<SoundManager>.Value;
                    Network_Player network = ComponentManager<Network_Player>.Value;
                    // The break sound plays at the local player's position, and only if both a
                    // SoundManager and a Network_Player are registered.
                    if (soundManager != null && network != null)
                    {
                        FMODUnity.RuntimeManager.PlayOneShot(slot.itemInstance.baseItem.settings_usable.EventRef_Break, network.transform.position);
                    }
                }
            }

            // Uses are reduced whether or not the item breaks.
            slot.IncrementUses(-stacksToRemove, true);
        }

        return broke;
    }
    /// <summary>
    /// Returns true if the stack was removed (aka the last of the stack was destroyed)
    /// </summary>
    bool RemoveStacksFromHotSlot(int stacksToRemove = 1)
    {
        Slot slot = GetSelectedHotbarSlot();
        return RemoveStacksFromSlot(slot, stacksToRemove);
    }
    public Slot GetSelectedHotbarSlot()
    {
        return GetSlot(hotbar.GetSelectedSlotIndex());
    }
    public ItemInstance GetSelectedHotbarItem()
    {
        return GetSlot(hotbar.GetSelectedSlotIndex()).itemInstance;
    }
    public RGD_Slot[] GetRGDSlotsEquip()
    {
        List<RGD_Slot> slots = new List<RGD_Slot>();

        // For each slot
        for (int i = 0; i < equipSlots.Count; i++)
        {
            Slot_Equip s = equipSlots[i];
            if (s == null || s.IsEmpty) continue;

            // The saved index is the position in equipSlots, with empty slots skipped but still
            // counted, so SetEquipSlotsFromRGD can restore each entry to the same slot.
            slots.Add(new RGD_Slot(s, i));
        }

        // Returns null instead of an empty array when nothing is equipped.
        if (slots.Count > 0) return slots.ToArray();
        else return null;
    }
    public void SetEquipSlotsFromRGD(RGD_Slot[] slots)
    {
        // A null array leaves all equip slots unchanged.
        if (slots == null) return;

        // Set all the slots to the loaded info
        for (int i = 0; i < equipSlots.Count; i++)
        {
            Slot s = equipSlots[i];
            if (s == null) continue;
            bool found = false;
            for (int j = 0; j < slots.Length; j++)
            {
                RGD_Slot slot = slots[j];

                if (slot != null && slot.slotIndex == i)
                {
                    found = true;
                    slot.RestoreSlot(s);
                    break;
                }
            }

            // Equip slots with no saved entry are emptied. Example: saved indices 0 and 2 with
            // three slots leave slot 1 empty.
            if (!found) s.SetItem(null);
        }
    }
    public void SetItemDescription(Item_Base item)
    {
        if (item != null)
        {
            // Fills the description panel from the item's inventory settings; a null item clears
            // the texts and hides the image.
            itemNameText.text = item.settings_Inventory.DisplayName;
            itemDescriptionText.text = item.settings_Inventory.Description;
            itemImage.enabled = true;
            itemImage.sprite = item.settings_Inventory.Sprite;
        }
        else
        {
            itemNameText.text = itemDescriptionText.text = string.Empty;
            itemImage.enabled = false;
        }
    }

    /// <summary>
    /// Removes the item held in the hands
    /// </summary>
    public void RemoveSelectedHotSlotItem(int amount)
    {
        Slot selected = GetSlot(hotbar.GetSelectedSlotIndex());

        if (selected == null || selected.IsEmpty) return;

        selected.RemoveItem(amount);

        // Reselect only when the removal emptied the slot, so the hands stop showing the item.
        if (selected.IsEmpty)
        {
            hotbar.ReselectCurrentSlot();
        }
    }
    public void DropItem(Slot slot)
    {
        if (slot == null || slot.IsEmpty) return;

        // The item is dropped from the player's position along the camera's forward direction,
        // with a flag for whether the player is parented to the raft.
        Helper.DropItem(slot.itemInstance, hotbar.playerNetwork.transform.position, hotbar.playerNetwork.CameraTransform.forward, hotbar.playerNetwork.PersonController.HasRaftAsParent);

        // The slot is cleared after its instance has been dropped.
        slot.SetItem(null, 0);



        if (hotbar.IsSelectedHotSlot(slot))
        {
            hotbar.ReselectCurrentSlot();
        }
    }
    public void DropItem(Item_Base item, int amount)
    {
        // A fresh instance at the item's full uses is built for the drop; no slot is changed.
        Helper.DropItem(new ItemInstance(item, amount, item.MaxUses, ""), hotbar.playerNetwork.transform.position, hotbar.playerNetwork.CameraTransform.forward, hotbar.playerNetwork.PersonController.HasRaftAsParent);
    }
    public void DropItem(ItemInstance instance)
    {
        Helper.DropItem(instance, hotbar.playerNetwork.transform.position, hotbar.playerNetwork.CameraTransform.forward, hotbar.playerNetwork.PersonController.HasRaftAsParent);
    }
    public void DropCurrentItem()
    {
        Slot selected = GetSelectedHotbarSlot();
        if (selected.IsEmpty) return;

        DropItem(selected);
    }

    // Other methods
    /// <summary>
    /// Loop though all slots in a given range of this inventory and try to find a slot that can stack the item, or else an empty slot.
    /// </summary>
    Slot FindSuitableSlot(int startSlotIndex, int endSlotIndex, Item_Base stackableItem = null)
    {
        // Returns the first active, non-full stack of the same item if one exists; otherwise the
        // first active empty slot; otherwise null. Out-of-range indices are skipped. Example: in
        // range 0..5 with slot 1 empty and slot 3 holding a partial stack of the same item, slot 3
        // is returned.
        bool findStackable = stackableItem != null && stackableItem.settings_Inventory.Stackable;

        Slot emptySlotFound = null;
        for (int i = startSlotIndex; i < endSlotIndex; i++)
        {
            if (i >= 0 && i < allSlots.Count)
            {
                Slot currentSlot = allSlots[i];

                // Try to find an empty slot
                if (currentSlot.IsEmpty)
                {
                    // If we don't already have a slot, use this
                    if (emptySlotFound == null && currentSlot.gameObject.activeSelf)
                    {
                        emptySlotFound = currentSlot;
                    }
                }

                // Only non-empty slots that are not full can be stacked onto
                if (!currentSlot.StackIsFull() && !currentSlot.IsEmpty)
                {
                    // See if this is the slot we want first
                    if (findStackable && currentSlot.itemInstance.UniqueIndex == stackableItem.UniqueIndex && currentSlot.gameObject.activeSelf)
                    {
                        return currentSlot;
                    }
                }
            }
        }

        return emptySlotFound;
    }
}
