/*
 * Pickup that acts as a net for floating items. While the player aims at it, the interact prompt
 * shows the count of collected items. The prompt is cleared when the aim leaves or no longer
 * qualifies.
 */
using UnityEngine;

public class ItemNet : PickupItem, IRaycastable
{
    [HideInInspector]
    public ItemCollector itemCollector;
    private bool displayText;

    private CanvasHelper canvas;

    private void Awake()
    {
        // The collector is looked up in child objects, and its collectedItems list supplies the
        // count.
        itemCollector = GetComponentInChildren<ItemCollector>();
    }


    public override void Start()
    {
        base.Start();
        canvas = ComponentManager<CanvasHelper>.Value;
    }

    public void OnIsRayed()
    {
        // The prompt shows only when the local player is within use distance and the net holds at
        // least one item.
        if (Helper.LocalPlayerIsWithinDistance(transform.position, Player.UseDistance) && itemCollector.collectedItems.Count > 0)
        {
            // The count is set before the term is fetched, so the localized text is built with the
            // current number.
            LocalizationParameters.itemCount = itemCollector.collectedItems.Count;
            canvas.displayTextManager.ShowText(
                Helper.GetTerm("Game/CollectItemCount", true),
                MyInput.Keybinds["Interact"].MainKey);
            displayText = true;
        }
        else
        {
            // Guarded because canvas is assigned in Start.
            if (canvas != null)
                canvas.displayTextManager.HideDisplayTexts();
            displayText = false;
        }
    }

    public void OnRayEnter()
    {
    }

    public void OnRayExit()
    {
        // Hides only a prompt this net showed, so prompts from other objects are left alone.
        if (displayText)
        {
            canvas.displayTextManager.HideDisplayTexts();
            displayText = false;
        }
    }

}
