/*
 * Announces a joining player together with their character settings.
 */
using System;

[Serializable]
public class Message_PlayerJoined: Message
{

    public RGD_Settings_Character characterSettings;

    public Message_PlayerJoined(Messages type, RGD_Settings_Character characterSettings) : base(type)
    {
        this.characterSettings = characterSettings;
    }

}
