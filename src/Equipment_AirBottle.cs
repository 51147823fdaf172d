/*
 * Air bottle that scales the wearer's oxygen loss while equipped and spends one use of its slot
 * for each second of full submersion.
 */
using UnityEngine;

public class Equipment_AirBottle : Equipment_Model
{
	float timer = 0;

    [SerializeField]
	float oxygenLostMultiplier = 0.6f;

	public override void UpdateEquipment()
	{
		base.UpdateEquipment();

		if(playerNetwork != null && playerNetwork.PersonController != null && playerNetwork.PersonController.SubmersionState == UltimateWater.SubmersionState.Full)
		{
			// Time accumulates only while fully submerged. At 60 fps, 60 frames reach one second,
			// one use is spent and the timer restarts from 0, dropping any leftover fraction.
			timer += Time.deltaTime;
			if (timer >= 1f)
			{
				timer = 0;

				if(equippedSlot != null)
				{
					equippedSlot.IncrementUses(-1, true);
				}
			}
		}
	}

	public override void Equip(Slot_Equip equippedSlot)
	{
		base.Equip(equippedSlot);

		{
			// Equip multiplies the current loss rate by the multiplier and UnEquip divides it
			// back, so 1.0 becomes 0.6 and then 1.0 again.
			float oxygenLost = playerNetwork.Stats.stat_oxygen.GetOxygenLostPerSecond();
			playerNetwork.Stats.stat_oxygen.SetOxygenLostPerSecond(oxygenLost * oxygenLostMultiplier);
		}
	}

	public override void UnEquip()
	{
		base.UnEquip();

		{
			float oxygenLost = playerNetwork.Stats.stat_oxygen.GetOxygenLostPerSecond();
			playerNetwork.Stats.stat_oxygen.SetOxygenLostPerSecond(oxygenLost / oxygenLostMultiplier);
		}
	}
}
