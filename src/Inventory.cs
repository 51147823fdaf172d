/*
 * A grid of item slots (the player's inventory, a storage, the research table, the trash can).
 * Awake collects the slots below it and hands each one this inventory for its pointer events.
 * Items are added onto stacks of the same item first, then into empty slots, never beyond an
 * item's stack size. With the mouse a stack is picked up on press and put down on release over
 * the hovered slot, which may belong to the open second inventory; shift-click sends it there
 * at once. Slots are saved and restored by index (RGD_Slot).
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class Inventory : MonoBehaviour
{
	/// <summary>
	/// The canvas transform that inventories made at runtime (storages) are placed under.
	/// </summary>
	public static Transform Parent;

	public GameObject slotPrefab;
	public GridLayoutGroup gridLayoutGroup;

	[HideInInspector]
	public List<Slot> allSlots = new List<Slot>();
	[HideInInspector]
	public Slot hoverSlot;
	/// <summary>
	/// The other inventory open at the same time (player and storage or research table), or null.
	/// </summary>
	[HideInInspector]
	public Inventory secondInventory;

	private Slot moveFromSlot;
	private int moveAmount;

	protected virtual void Awake()
	{
		InitializeSlots();
	}

	protected virtual void Start()
	{
	}

	protected virtual void Update()
	{
	}

	protected virtual void InitializeSlots()
	{
		foreach (Slot slot in GetComponentsInChildren<Slot>(true))
		{
			if (!allSlots.Contains(slot))
			{
				allSlots.Add(slot);
			}
		}
		foreach (Slot slot in allSlots)
		{
			slot.InitializeEventListeners(this);
		}
	}

	public void Show()
	{
		gameObject.SetActive(true);
	}

	public void Hide()
	{
		ResetMoveSlots();
		hoverSlot = null;
		gameObject.SetActive(false);
	}

	public Slot GetSlot(int index)
	{
		if (index < 0 || index >= allSlots.Count)
		{
			return null;
		}
		return allSlots[index];
	}

	public int GetSlotCount()
	{
		return allSlots.Count;
	}

	// Adding items

	public virtual int AddItem(string uniqueItemName, int amount = 1)
	{
		Item_Base item = ItemManager.GetItemByName(uniqueItemName);
		if (item == null || amount <= 0)
		{
			return amount;
		}
		ItemInstance instance = new ItemInstance(item, amount, item.MaxUses, "");
		int left = AddToSlots(instance.Clone());
		DropLeftover(instance, left);
		return left;
	}

	public virtual void AddItem(string uniqueItemName, Slot slot, int amount)
	{
		Item_Base item = ItemManager.GetItemByName(uniqueItemName);
		if (item == null || slot == null || amount <= 0)
		{
			return;
		}
		if (slot.IsEmpty)
		{
			slot.SetItem(item, amount);
		}
		else
		{
			slot.AddItem(item, amount);
		}
	}

	public virtual void AddItem(ItemInstance itemInstance, bool dropIfFull = true)
	{
		if (itemInstance == null || !itemInstance.Valid)
		{
			return;
		}
		int left = AddToSlots(itemInstance.Clone());
		if (dropIfFull)
		{
			DropLeftover(itemInstance, left);
		}
	}

	/// <summary>
	/// What does not fit is dropped in front of the local player.
	/// </summary>
	private void DropLeftover(ItemInstance itemInstance, int left)
	{
		Network_Player player = ComponentManager<Network_Player>.Value;
		if (left <= 0 || player == null)
		{
			return;
		}
		ItemInstance rest = itemInstance.Clone();
		rest.Amount = left;
		if (left < itemInstance.Amount)
		{
			// The used first item went into a slot; the rest are whole.
			rest.SetUsesToMax();
		}
		Helper.DropItem(rest, player.transform.position, player.CameraTransform.forward, player.PersonController.HasRaftAsParent);
	}

	/// <summary>
	/// Puts the stack into this inventory: onto unfilled stacks of the same item first, then into
	/// empty slots. Returns how many did not fit. Changes the instance's uses.
	/// </summary>
	private int AddToSlots(ItemInstance instance)
	{
		int left = instance.Amount;
		int stackSize = StackSizeOf(instance.baseItem);
		if (instance.settings_Inventory.Stackable)
		{
			foreach (Slot slot in allSlots)
			{
				if (left <= 0)
				{
					break;
				}
				if (slot == null || !slot.active || slot.IsEmpty || slot.itemInstance.UniqueIndex != instance.UniqueIndex)
				{
					continue;
				}
				int add = Mathf.Min(left, stackSize - slot.itemInstance.Amount);
				if (add > 0)
				{
					slot.AddItem(instance.baseItem, add);
					left -= add;
				}
			}
		}
		foreach (Slot slot in allSlots)
		{
			if (left <= 0)
			{
				break;
			}
			if (slot == null || !slot.active || !slot.IsEmpty || !CanPlaceInSlot(instance, slot))
			{
				continue;
			}
			ItemInstance part = instance.Clone();
			part.Amount = Mathf.Min(left, stackSize);
			slot.SetItem(part);
			left -= part.Amount;
			// Only the first item placed keeps the uses it came with.
			instance.SetUsesToMax();
		}
		return left;
	}

	private static int StackSizeOf(Item_Base item)
	{
		if (!item.settings_Inventory.Stackable)
		{
			return 1;
		}
		return Mathf.Max(1, item.settings_Inventory.StackSize);
	}

	/// <summary>
	/// Equipment slots take only equipment, and only one piece of each kind.
	/// </summary>
	private static bool CanPlaceInSlot(ItemInstance instance, Slot slot, Slot fromSlot = null)
	{
		if (slot.slotType != SlotType.Equipment)
		{
			return true;
		}
		EquipSlotType type = instance.settings_equipment.EquipType;
		if (type == EquipSlotType.None)
		{
			return false;
		}
		Slot_Equip equipped = Slot_Equip.GetEquipSlotWithTag(type);
		return equipped == null || equipped == slot || equipped == fromSlot;
	}

	// Removing and counting items

	public int GetItemCount(Item_Base item)
	{
		if (item == null)
		{
			return 0;
		}
		return GetItemCount(item.UniqueName);
	}

	public int GetItemCount(string uniqueItemName)
	{
		int count = 0;
		foreach (Slot slot in allSlots)
		{
			if (slot != null && !slot.IsEmpty && slot.itemInstance.UniqueName == uniqueItemName)
			{
				count += slot.itemInstance.Amount;
			}
		}
		return count;
	}

	public void RemoveItem(string uniqueItemName, int amount)
	{
		int left = amount;
		foreach (Slot slot in allSlots)
		{
			if (left <= 0)
			{
				break;
			}
			if (slot == null || slot.IsEmpty || slot.itemInstance.UniqueName != uniqueItemName)
			{
				continue;
			}
			int remove = Mathf.Min(left, slot.itemInstance.Amount);
			slot.RemoveItem(remove);
			left -= remove;
			if (slot.IsEmpty)
			{
				OnSlotEmptied(slot);
			}
		}
	}

	/// <summary>
	/// Spends a number of uses of an item, across its stacks, as using it would.
	/// </summary>
	public void RemoveItemUses(string uniqueItemName, int usesToRemove, bool addItemAfterUseToInventory = true)
	{
		int left = usesToRemove;
		foreach (Slot slot in allSlots)
		{
			while (left > 0 && slot != null && !slot.IsEmpty && slot.itemInstance.UniqueName == uniqueItemName)
			{
				int remove = Mathf.Min(left, slot.itemInstance.Uses);
				if (remove <= 0)
				{
					break;
				}
				slot.IncrementUses(-remove, addItemAfterUseToInventory);
				left -= remove;
			}
			if (left <= 0)
			{
				break;
			}
		}
	}

	/// <summary>
	/// Pays a recipe cost: for each ingredient its amount, from the main item first and then from
	/// the alternatives.
	/// </summary>
	public void RemoveCostMultiple(CostMultiple[] costMultiple, bool addItemAfterUseToInventory = true)
	{
		if (costMultiple == null)
		{
			return;
		}
		foreach (CostMultiple cost in costMultiple)
		{
			int left = cost.amount;
			foreach (Item_Base item in cost.items)
			{
				if (left <= 0)
				{
					break;
				}
				if (item == null)
				{
					continue;
				}
				int remove = Mathf.Min(left, GetItemCount(item));
				if (remove <= 0)
				{
					continue;
				}
				if (addItemAfterUseToInventory && item.settings_consumeable.ItemAfterUse.item != null)
				{
					RemoveItem(item.UniqueName, remove);
					AddItem(item.settings_consumeable.ItemAfterUse.item.UniqueName, item.settings_consumeable.ItemAfterUse.amount * remove);
				}
				else
				{
					RemoveItem(item.UniqueName, remove);
				}
				left -= remove;
			}
		}
	}

	public virtual void Clear()
	{
		foreach (Slot slot in allSlots)
		{
			if (slot != null)
			{
				slot.Reset();
			}
		}
	}

	/// <summary>
	/// How full the inventory is, from 0 (no slot used) to 1 (every slot used).
	/// </summary>
	public float GetNormalizedFullAmount()
	{
		if (allSlots.Count == 0)
		{
			return 0f;
		}
		int used = 0;
		foreach (Slot slot in allSlots)
		{
			if (slot != null && !slot.IsEmpty)
			{
				used++;
			}
		}
		return (float)used / allSlots.Count;
	}

	/// <summary>
	/// Moves every item of the open player inventory (outside its hotbar) that this storage
	/// already holds into this storage, as far as it fits.
	/// </summary>
	public void SortPlayerInventoryIntoStorage()
	{
		PlayerInventory playerInventory = secondInventory as PlayerInventory;
		if (playerInventory == null)
		{
			return;
		}
		foreach (Slot slot in playerInventory.allSlots)
		{
			if (slot == null || slot.IsEmpty || slot.slotType == SlotType.Hotbar || GetItemCount(slot.itemInstance.UniqueName) <= 0)
			{
				continue;
			}
			int left = AddToSlots(slot.itemInstance.Clone());
			if (left <= 0)
			{
				slot.SetItem(null);
			}
			else
			{
				slot.RemoveItem(slot.itemInstance.Amount - left);
			}
		}
	}

	// Saving

	public RGD_Slot[] GetRGDSlots()
	{
		List<RGD_Slot> slots = new List<RGD_Slot>();
		for (int i = 0; i < allSlots.Count; i++)
		{
			Slot slot = allSlots[i];
			if (slot == null || slot.IsEmpty)
			{
				continue;
			}
			slots.Add(new RGD_Slot(slot, i));
		}
		return slots.ToArray();
	}

	public void SetSlotsFromRGD(RGD_Slot[] slots)
	{
		if (slots == null)
		{
			return;
		}
		for (int i = 0; i < allSlots.Count; i++)
		{
			Slot slot = allSlots[i];
			if (slot == null)
			{
				continue;
			}
			RGD_Slot saved = null;
			foreach (RGD_Slot rgdSlot in slots)
			{
				if (rgdSlot != null && rgdSlot.slotIndex == i)
				{
					saved = rgdSlot;
					break;
				}
			}
			if (saved != null)
			{
				saved.RestoreSlot(slot);
			}
			else
			{
				slot.SetItem(null);
			}
		}
	}

	// Moving items with the mouse

	public void HoverEnter(Slot slot, PointerEventData eventData)
	{
		hoverSlot = slot;
		PlayerInventory playerInventory = ComponentManager<PlayerInventory>.Value;
		if (playerInventory != null)
		{
			playerInventory.SetItemDescription(slot.GetItemBase());
		}
	}

	public void HoverExit(Slot slot, PointerEventData eventData)
	{
		if (hoverSlot == slot)
		{
			hoverSlot = null;
		}
		PlayerInventory playerInventory = ComponentManager<PlayerInventory>.Value;
		if (playerInventory != null)
		{
			playerInventory.SetItemDescription(null);
		}
	}

	/// <summary>
	/// Called on press and on release. The press picks up the slot's stack (left button: all of
	/// it, right button: half); the release puts it on the hovered slot of this or the second
	/// inventory.
	/// </summary>
	public void MoveItem(Slot slot, PointerEventData eventData)
	{
		if (moveFromSlot == null)
		{
			if (slot.IsEmpty)
			{
				return;
			}
			moveFromSlot = slot;
			moveAmount = slot.itemInstance.Amount;
			if (eventData != null && eventData.button == PointerEventData.InputButton.Right)
			{
				moveAmount = Mathf.CeilToInt(moveAmount * 0.5f);
			}
			return;
		}

		Slot toSlot = hoverSlot;
		if (toSlot == null && secondInventory != null)
		{
			toSlot = secondInventory.hoverSlot;
		}
		Slot fromSlot = moveFromSlot;
		moveFromSlot = null;
		if (toSlot == null || toSlot == fromSlot || fromSlot.IsEmpty || toSlot.locked || !toSlot.active)
		{
			return;
		}
		int amount = Mathf.Min(moveAmount, fromSlot.itemInstance.Amount);

		if (toSlot.IsEmpty)
		{
			if (CanPlaceInSlot(fromSlot.itemInstance, toSlot, fromSlot))
			{
				MoveSlotToEmpty(fromSlot, toSlot, amount);
			}
		}
		else if (toSlot.itemInstance.UniqueIndex == fromSlot.itemInstance.UniqueIndex && fromSlot.itemInstance.settings_Inventory.Stackable)
		{
			StackSlots(fromSlot, toSlot, amount);
		}
		else if (amount == fromSlot.itemInstance.Amount && CanPlaceInSlot(fromSlot.itemInstance, toSlot, fromSlot) && CanPlaceInSlot(toSlot.itemInstance, fromSlot, toSlot))
		{
			SwitchSlots(fromSlot, toSlot);
		}
	}

	/// <summary>
	/// Shift-click: sends the whole stack to the second inventory, stacking first.
	/// </summary>
	public virtual void ShiftMoveItem(Slot slot, PointerEventData eventData)
	{
		if (secondInventory == null || slot.IsEmpty)
		{
			return;
		}
		int left = secondInventory.AddToSlots(slot.itemInstance.Clone());
		if (left <= 0)
		{
			slot.SetItem(null);
			OnSlotEmptied(slot);
		}
		else if (left < slot.itemInstance.Amount)
		{
			slot.RemoveItem(slot.itemInstance.Amount - left);
		}
	}

	public void ResetMoveSlots()
	{
		moveFromSlot = null;
		moveAmount = 0;
	}

	protected virtual void MoveSlotToEmpty(Slot fromSlot, Slot toSlot, int amount)
	{
		if (amount >= fromSlot.itemInstance.Amount)
		{
			toSlot.SetItem(fromSlot.itemInstance);
			fromSlot.SetItem(null);
			return;
		}
		ItemInstance part = fromSlot.itemInstance.Clone();
		part.Amount = amount;
		toSlot.SetItem(part);
		fromSlot.RemoveItem(amount);
	}

	protected virtual void StackSlots(Slot fromSlot, Slot toSlot, int dragAmount)
	{
		int space = StackSizeOf(toSlot.itemInstance.baseItem) - toSlot.itemInstance.Amount;
		int amount = Mathf.Min(dragAmount, space);
		if (amount <= 0)
		{
			return;
		}
		toSlot.AddItem(fromSlot.itemInstance.baseItem, amount);
		fromSlot.RemoveItem(amount);
	}

	protected virtual void SwitchSlots(Slot fromSlot, Slot toSlot)
	{
		ItemInstance fromInstance = fromSlot.itemInstance;
		ItemInstance toInstance = toSlot.itemInstance;
		fromSlot.SetItem(toInstance);
		toSlot.SetItem(fromInstance);
	}

	protected virtual bool ContainsSlot(Slot slot)
	{
		return allSlots.Contains(slot);
	}

	/// <summary>
	/// When the player's selected hotbar slot runs out, the item in hand must follow.
	/// </summary>
	private void OnSlotEmptied(Slot slot)
	{
		PlayerInventory playerInventory = this as PlayerInventory;
		if (playerInventory != null && playerInventory.hotbar != null && playerInventory.hotbar.IsSelectedHotSlot(slot))
		{
			playerInventory.hotbar.ReselectCurrentSlot();
		}
	}
}
