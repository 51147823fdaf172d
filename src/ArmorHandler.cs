/*
 * Keeps a running armor total that equipment pieces add to and subtract from, and derives a damage
 * reduction by passing the 0–100 armor range and a 0–1 target range to MapValue.
 */
using UnityEngine;
using static Helper;

public class ArmorHandler : MonoBehaviour
{
	int totallArmorValue = 0;

	int maximumArmor = 100;
	int minimumArmor = 0;

	public float DamageReduction
	{
		get
		{
			return MapValue(minimumArmor, maximumArmor, ArmorValue, 0, 1);
		}
	}

	public int ArmorValue { get => totallArmorValue; }

	public void AddEquipmentPiece(int armorValue)
	{
		totallArmorValue += armorValue;
	}

	public void RemoveEquipmentPiece(int armorValue)
	{
	    totallArmorValue -= armorValue;
	}
}
