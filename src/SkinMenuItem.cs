/*
 * Handles one skin button in a selection list. The static recipe box and highlighted-item fields
 * are shared by every instance, so a click shows the skin in the box and keeps only one item
 * highlighted at a time.
 */
using UnityEngine;
using UnityEngine.UI;

public class SkinMenuItem : MonoBehaviour
{
    [SerializeField] private Image image_item;
    [SerializeField] private Image image_highlight;
    [HideInInspector]
    public Item_Base skinItem;

    /// <summary>
    /// Set by the first item that finds a SelectedRecipeBox in its parents. Later items reuse it
    /// and skip the lookup.
    /// </summary>
    private static SelectedRecipeBox selectedRecipeBox;

    public static SkinMenuItem HighlightedSkin;


    private void Awake()
    {
        if (selectedRecipeBox == null)
        {
            selectedRecipeBox = GetComponentInParent<SelectedRecipeBox>();
        }
    }

    public void Button_OnClick()
    {
        if (selectedRecipeBox != null)
        {
            selectedRecipeBox.DisplaySkin(skinItem);
        }

        SetAsActiveHighlight();
    }


    public void SetAsActiveHighlight()
    {
        // Clicking the item that is already highlighted changes nothing.
        if (HighlightedSkin != this)
        {
            if (HighlightedSkin != null)
            {
                HighlightedSkin.ShowHighlight(false); //disable the other highlight if it exists
            }
            HighlightedSkin = this;
            HighlightedSkin.ShowHighlight(true);
        }
    }
    public void ShowHighlight(bool value)
    {
        image_highlight.gameObject.SetActiveSafe(value);
    }

    public void AttachSkinItem(Item_Base skinItem)
    {
        this.skinItem = skinItem;
        image_item.sprite = skinItem.settings_Inventory.Sprite;
        // A newly attached skin starts unhighlighted.
        ShowHighlight(false);
    }
}
