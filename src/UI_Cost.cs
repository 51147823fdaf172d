/*
 * Fills a cost entry's widgets from an item and amount, and dims the image and disables the button
 * when the player holds too few. Every widget is optional and checked for null. Refresh(Cost) sets
 * the sprite, name, description and amount text. The two-argument Refresh builds on it and then
 * overwrites the amount text with held/needed. RefreshDisplayInventoryCount updates only the
 * affordability state and the count text.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;


public class UI_Cost : MonoBehaviour
{
    public Button    backgroundButton;
    public Image     image;
    public Text      name;
    public Text      description;
    public Text      amount;

    [SerializeField] private bool showXBeforeAmount;

    [HideInInspector] public Cost cost;

    /// <summary>
    /// Set by the inventory-aware refreshes; subclasses read it to ignore pointer events while the
    /// player holds too few.
    /// </summary>
    protected bool isValidForInteract = true;

    [SerializeField] private CanvasGroup imageAlphaGroup;

    public void Refresh(Cost newCost)
    {
        // Copies item and amount into the existing cost instead of storing newCost itself.
        cost.item   = newCost.item;
        cost.amount = newCost.amount;
        
        if (image != null && cost.item != null)
        {
            image.sprite = cost.item.settings_Inventory.Sprite;
        }
        if (name != null && cost.item != null)
        {
            name.text = cost.item.settings_Inventory.DisplayName;
        }
        if (amount != null)
        {
            // The amount text is hidden when the amount is below 1, for example 0, but its text is
            // still assigned.
            amount.gameObject.SetActiveSafe(cost.amount >= 1);
            if (showXBeforeAmount)
            {
                amount.text = "x" + cost.amount;
            }
            else
            {
                amount.text = cost.amount.ToString();
            }
        }
        if (description != null && cost.item != null)
        {
            description.text = cost.item.settings_Inventory.Description;
        }
    }

    public void Refresh(Cost newCost, int inventoryAmount)
    {
        Refresh(newCost);
        
        // Image alpha stuff
        if (imageAlphaGroup != null)
        {
            // Example: holding 3 against a cost of 5 gives alpha 0.5, a non-interactable button
            // and the text "3/5", or "x3/5".
            if (inventoryAmount >= newCost.amount)
            {
                imageAlphaGroup.alpha = 1f;
            }
            else
            {
                imageAlphaGroup.alpha = 0.5f;
            }
        }
        
        isValidForInteract = inventoryAmount >= newCost.amount;
        // Background button interacable or not
        if (backgroundButton != null)
        {
            backgroundButton.interactable = inventoryAmount >= newCost.amount;
        }
        
        // Text amount stuff
        if (amount != null)
        {
            if (showXBeforeAmount)
            {
                amount.text = "x" + inventoryAmount + "/" + newCost.amount;
            }
            else
            {
                amount.text = inventoryAmount + "/" + newCost.amount;
            }        
        }
    }

    public void RefreshDisplayInventoryCount(Cost newCost, int inventoryAmount, bool displayCost = false)
    {        // Image alpha stuff
        if (imageAlphaGroup != null)
        {
            if (inventoryAmount >= newCost.amount)
            {
                imageAlphaGroup.alpha = 1f;
            }
            else
            {
                imageAlphaGroup.alpha = 0.5f;
            }
        }
        
        isValidForInteract = inventoryAmount >= newCost.amount;
        // Background button interacable or not
        if (backgroundButton != null)
        {
            backgroundButton.interactable = inventoryAmount >= newCost.amount;
        }
        
        // Text amount stuff
        if (amount != null)
        {
            string displaytext = string.Empty;
            if (showXBeforeAmount)
            {
                displaytext = "x" + inventoryAmount;
            }
            else
            {
                displaytext = inventoryAmount.ToString();
            }
            
            // Without displayCost only the held count is shown, such as "x3"; with it the text
            // becomes "x3/5".
            if (displayCost)
            {
                displaytext += "/" + newCost.amount;
            }
            
            amount.text = displaytext;   
        }
    }
}
