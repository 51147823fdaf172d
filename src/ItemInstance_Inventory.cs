/*
 * How an item shows and stacks in the inventory. DisplayName and Description are filled from the
 * localization term when the language changes (Settings.OnLocalize).
 */
using System;
using UnityEngine;

[Serializable]
public class ItemInstance_Inventory
{
	public Sprite Sprite;
	public string LocalizationTerm;
	public string DisplayName;
	public string Description;
	public bool Stackable = true;
	public int StackSize = 20;

	public ItemInstance_Inventory Clone()
	{
		return (ItemInstance_Inventory)MemberwiseClone();
	}
}
