/*
 * Shows character unlocks: callers queue an info built from character data, and each Show takes
 * the oldest entry to fill the name text and image before the animation starts.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class Notification_CharacterUnlock_Info
{
    public string characterName;
    public Sprite characterSprite;

    public Notification_CharacterUnlock_Info(SO_Character characterData)
    {
        characterName = characterData.displayName;
        characterSprite = characterData.sprite;
    }
}

public class Notification_CharacterUnlock : Notification_Animated
{
    [SerializeField] Text text_characterName;
    [SerializeField] Image image_characterImage;


    public Queue<Notification_CharacterUnlock_Info> infoQue = new Queue<Notification_CharacterUnlock_Info>();

    public override void Show()
    {
        // Each Show consumes one entry, so every showing of this notification needs a matching
        // info queued; Dequeue on an empty queue throws.
        Notification_CharacterUnlock_Info characterID = infoQue.Dequeue();
        text_characterName.text = characterID.characterName;
        image_characterImage.sprite = characterID.characterSprite;

        base.Show();
    }
}
