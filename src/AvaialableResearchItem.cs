/*
 * Shows one research item as an icon in a UI list, dims it once it is marked researched, and on
 * hover passes the item to the player inventory's description display. SetItem must run before the
 * pointer handlers, because it is what fetches the inventory reference and sets the sprite.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using Sirenix.OdinInspector;

public class AvaialableResearchItem : MonoBehaviour
{
    public bool Researched => researched;

    [SerializeField] private Image image;
    [SerializeField] private CanvasGroup canvasGroup;

    private Item_Base item;
    private bool researched;
    private PlayerInventory playerInventory;

	public Item_Base Item => item;

	public void SetItem(Item_Base item)
	{
        this.item = item;
        playerInventory = ComponentManager<PlayerInventory>.Value;

        image.sprite = item.settings_Inventory.Sprite;
	}

    public void SetResearchedState(bool researched)
    {
        this.researched = researched;
        // Researched entries are drawn at a third of full opacity. The stored flag is what the
        // Researched property reports.
        if (researched)
        {
            canvasGroup.alpha = 0.33f;
        }
        else
        {
            canvasGroup.alpha = 1f;
        }
    }

    public void PointerEnter()
    {
        if (playerInventory != null && item != null)
        {
            playerInventory.SetItemDescription(item);
        }
    }

    public void PointerExit()
    {
        if (playerInventory != null)
        {
            playerInventory.SetItemDescription(null);
        }
    }
}
