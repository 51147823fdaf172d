/*
 * Armor item that adds its armor value to an ArmorHandler while worn. If it has durability, it
 * loses one slot use for each hit the local player takes from an enemy or a player.
 */
using UnityEngine;

public class Equipment_ArmorPiece : Equipment_Model
{
	[SerializeField]
	ArmorHandler armorHandler;

	[SerializeField]
	Network_Entity stats;

	public int armorValue;

	public bool hasDurability;


	public override void Equip(Slot_Equip equippedSlot)
	{
		base.Equip(equippedSlot);
		if(armorHandler != null)
		armorHandler.AddEquipmentPiece(armorValue);

		// Subscribing and unsubscribing use the same condition, so each handler added on Equip is
		// removed on UnEquip.
		if(hasDurability && playerNetwork.IsLocalPlayer)
		{
			stats.OnDamageTakenEvent += RemoveDurability;
		}
	}

	public override void UnEquip()
	{
		base.UnEquip();
		if(armorHandler != null)
		armorHandler.RemoveEquipmentPiece(armorValue);

		if (hasDurability && playerNetwork.IsLocalPlayer)
		{
			stats.OnDamageTakenEvent -= RemoveDurability;
		}
	}

	void RemoveDurability(float damage, Vector3 hitPoint, Vector3 hitNormal, EntityType damageInflictorEntityType)
	{
		if(damageInflictorEntityType == EntityType.Enemy || damageInflictorEntityType == EntityType.Player)
		   equippedSlot.IncrementUses(-1, true);
	}
}
