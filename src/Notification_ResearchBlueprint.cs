/*
 * Shows blueprint research: the info copies the display name and sprite from an item's inventory
 * settings, and each Show dequeues one info to fill the text and image before the timed animation.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class Notification_ResearchBlueprint_Info
{
    public string itemName;
    public Sprite itemSprite;

    public Notification_ResearchBlueprint_Info(Item_Base newItem)
    {
        this.itemName = newItem.settings_Inventory.DisplayName;
        this.itemSprite = newItem.settings_Inventory.Sprite;
    }
}

public class Notification_ResearchBlueprint : Notification_Animated
{
    [SerializeField] Text text_itemName;
    [SerializeField] Image image_itemImage;


    public Queue<Notification_ResearchBlueprint_Info> infoQue = new Queue<Notification_ResearchBlueprint_Info>();

    public override void Show()
    {
        // Throws if no info was queued for this showing.
        Notification_ResearchBlueprint_Info itemInfo = infoQue.Dequeue();
        text_itemName.text = itemInfo.itemName;
        image_itemImage.sprite = itemInfo.itemSprite;

        base.Show();
    }
}
