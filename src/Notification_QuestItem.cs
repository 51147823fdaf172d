/*
 * Shows quest items: each Show dequeues one queued info and fills the item text and sprite before
 * the timed animation.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class Notification_QuestItem_Info
{
    public string itemName;
    public Sprite itemSprite;

    public Notification_QuestItem_Info(string itemName, int amountAdded, Sprite itemSprite)
    {
        // The amount is put before the name; for example 3 and "Plank" give "3x Plank".
        this.itemName = amountAdded + "x " + itemName;
        this.itemSprite = itemSprite;
    }
}

public class Notification_QuestItem : Notification_Animated
{
    [SerializeField] Text text_itemName;
    [SerializeField] Image image_itemImage;


    public Queue<Notification_QuestItem_Info> infoQue = new Queue<Notification_QuestItem_Info>();

    public override void Show()
    {
        // An empty info queue makes Dequeue throw, so one info must be queued for each shown
        // notification.
        Notification_QuestItem_Info itemInfo = infoQue.Dequeue();
        text_itemName.text = itemInfo.itemName;
        image_itemImage.sprite = itemInfo.itemSprite;

        base.Show();
    }
}
