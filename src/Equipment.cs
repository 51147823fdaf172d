/*
 * Base for wearable items that tracks whether the item is equipped and which equip slot holds it,
 * with virtual hooks for setup, per-update work, equip and unequip that subclasses extend.
 */
using UnityEngine;

public class Equipment : MonoBehaviour
{
	public bool Equipped { get => equipped;}

	public Item_Base equipableItem;
	[HideInInspector]
	public bool isInitialized = false;

	[Tooltip("Send equip/unequip messages")]
	public bool sendNetworkInfo = false;

	protected Slot_Equip equippedSlot;
	bool equipped = false;
	protected virtual void Awake()
	{

	}

	protected virtual void Start()
	{
	
	}

	public virtual void Initialize(Network_Player playerNetwork)
	{
		isInitialized = true;
	}

	public virtual void UpdateEquipment()
	{ }

	/// <summary>
	/// Subclasses spend durability through equippedSlot, and UnEquip clears it, which is why they
	/// null-check it first.
	/// </summary>
	public virtual void Equip(Slot_Equip equippedSlot)
	{
		this.equippedSlot = equippedSlot;
		equipped = true;
	}

	public virtual void UnEquip()
	{
		equippedSlot = null;
		equipped = false;
	}
}
