/*
 * The box showing the chosen item: its picture, name and description (skins chosen in the skin
 * list are shown here).
 */
using UnityEngine;
using UnityEngine.UI;

public class SelectedRecipeBox : MonoBehaviour
{
	public Image itemImage;
	public Text itemNameText;
	public Text itemDescriptionText;

	public Item_Base DisplayedItem { get; private set; }

	public void DisplaySkin(Item_Base skinItem)
	{
		DisplayedItem = skinItem;
		bool hasItem = skinItem != null;
		if (itemImage != null)
		{
			itemImage.sprite = hasItem ? skinItem.settings_Inventory.Sprite : null;
			itemImage.enabled = hasItem;
		}
		if (itemNameText != null)
		{
			itemNameText.text = hasItem ? skinItem.settings_Inventory.DisplayName : string.Empty;
		}
		if (itemDescriptionText != null)
		{
			itemDescriptionText.text = hasItem ? skinItem.settings_Inventory.Description : string.Empty;
		}
	}
}
