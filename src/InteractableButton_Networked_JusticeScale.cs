/*
 * A networked button whose press message also carries this button's weight, using the integer
 * message variant.
 */
using UnityEngine;

public class InteractableButton_Networked_JusticeScale : InteractableButton_Networked
{
    public int weight;

    protected override Message_InteractableButtonPress CreateInteractMessage()
    {
        return new Message_InteractableButtonPress_Integer(localPlayer.Network.NetworkIDManager, messageReciever.ObjectIndex, buttonIndex, localPlayer, weight);
    }
}
