/*
 * The item in the player's hands. Each usable item has a hand model (a GameObject under the
 * player's hands holding the tool's scripts). Selecting an item deselects the old one
 * ("OnDeSelect" sent to its model, which is then hidden), shows the new model and sends it
 * "OnSelect". While an item is held, pressing its use button sends "OnUse" to the model, at most
 * once per the item's use cooldown. The tools define the OnSelect/OnDeSelect/OnUse they need.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class UseItemController
{
	public List<ItemModelConnection> handModels = new List<ItemModelConnection>();

	public event Action<Item_Base> OnSelectItem;
	public event Action<Item_Base> OnDeselectItem;

	private Item_Base currentItem;
	private GameObject currentModel;
	private float useCooldown;

	public Item_Base GetCurrentItemInHand()
	{
		return currentItem;
	}

	public void SelectItem(Item_Base item)
	{
		if (currentItem != null)
		{
			Item_Base previousItem = currentItem;
			GameObject previousModel = currentModel;
			currentItem = null;
			currentModel = null;
			if (previousModel != null)
			{
				previousModel.SendMessage("OnDeSelect", SendMessageOptions.DontRequireReceiver);
				previousModel.SetActive(false);
			}
			OnDeselectItem?.Invoke(previousItem);
		}
		if (item == null)
		{
			return;
		}
		currentItem = item;
		currentModel = GetModel(item);
		useCooldown = 0f;
		if (currentModel != null)
		{
			currentModel.SetActive(true);
			currentModel.SendMessage("OnSelect", SendMessageOptions.DontRequireReceiver);
		}
		OnSelectItem?.Invoke(item);
	}

	/// <summary>
	/// Run each frame for the local player; canUse is false while a menu is open or the player
	/// is busy.
	/// </summary>
	public void Update(bool canUse)
	{
		if (useCooldown > 0f)
		{
			useCooldown -= Time.deltaTime;
		}
		if (!canUse || currentItem == null || currentModel == null || useCooldown > 0f)
		{
			return;
		}
		ItemInstance_Usable usable = currentItem.settings_usable;
		if (usable.IsUsable() && MyInput.GetButtonDown(usable.GetUseButtonName()))
		{
			useCooldown = usable.UseButtonCooldown;
			currentModel.SendMessage("OnUse", SendMessageOptions.DontRequireReceiver);
		}
	}

	private GameObject GetModel(Item_Base item)
	{
		foreach (ItemModelConnection connection in handModels)
		{
			if (connection.item != null && connection.item.UniqueIndex == item.UniqueIndex)
			{
				return connection.model;
			}
		}
		return null;
	}
}
