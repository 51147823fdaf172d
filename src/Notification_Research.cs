/*
 * Shows research results: each Show dequeues one info that holds the item name, the sprite and the
 * Steam ID of the researcher. It fills the learned-item and researched-by texts before the timed
 * animation.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Steamworks;

public class Notification_Research_Info
{
    public string itemName;
    public Sprite itemSprite;
    public CSteamID researcher; 

    public Notification_Research_Info(string itemName, CSteamID researcher, Sprite itemSprite)
    {
        this.itemName = itemName;
        this.researcher = researcher;
        this.itemSprite = itemSprite;
    }
}

public class Notification_Research : Notification_Animated
{
    [SerializeField] Text text_learnedItem;
    [SerializeField] Text text_researchedBy;
    [SerializeField] Image image_item;


    public Queue<Notification_Research_Info> researchInfoQue = new Queue<Notification_Research_Info>();

    public override void Show()
    {
        Notification_Research_Info researchInfo = researchInfoQue.Dequeue();

        // The researcher ID goes into the shared localization parameters before GetTerm runs, so
        // the researched-by text is built while that ID is set.
        LocalizationParameters.remoteSteamID = researchInfo.researcher;

        text_researchedBy.text = Helper.GetTerm("Game/ResearchedBy", true); 
        text_learnedItem.text = researchInfo.itemName;
        image_item.sprite = researchInfo.itemSprite;

        base.Show();
    }
}
