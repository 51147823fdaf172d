/*
 * Flippers that multiply swim speed and raise the animated model slightly while equipped, spending
 * one slot use for each second of moving in water.
 */
using UnityEngine;

public class Equipment_Flipper : Equipment_Model
{
	[SerializeField]
	float swimSpeedMultiplier = 1.4f;

    [SerializeField]
	float characterOffset = 0.01f;

	float timer = 0;

	public override void UpdateEquipment()
	{
		base.UpdateEquipment();

		if (playerNetwork != null && playerNetwork.PersonController != null && playerNetwork.PersonController.controllerType == ControllerType.Water && playerNetwork.PersonController.moving)
		{
			timer += Time.deltaTime;
			if (timer >= 1f)
			{
				timer = 0;

				if (equippedSlot != null)
				{
					equippedSlot.IncrementUses(-1, true);
				}
			}
		}
	}

	public override void Equip(Slot_Equip equippedSlot)
	{
		base.Equip(equippedSlot);

		// Equip and UnEquip must be paired: a swim speed of 2 becomes 2.8 and then returns to 2,
		// and the 0.01 upward offset is undone by the same amount.
		playerNetwork.PersonController.swimSpeed *= swimSpeedMultiplier;
		playerNetwork.Animator.transform.localPosition += Vector3.up * characterOffset;
	}

	public override void UnEquip()
	{
		base.UnEquip();

		playerNetwork.PersonController.swimSpeed /= swimSpeedMultiplier;
		playerNetwork.Animator.transform.localPosition -= Vector3.up * characterOffset;
	}
}
