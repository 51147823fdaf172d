/*
 * Networked pipe that sends the three rotation message types to its RotationComponent and leaves
 * every other message to the base MonoBehaviour_ID_Network handling.
 */
using System;
using Steamworks;
using UnityEngine;

public class Challenge_Pipe : MonoBehaviour_ID_Network
{
    public RotationComponent rotationComponent;

    public override bool Deserialize(Message_NetworkBehaviour msg, CSteamID remoteID)
    {
        Messages type = msg.Type;
        return type == Messages.RotationComponentRotate || type == Messages.RotationComponentSetRotation || type == Messages.RotationComponentRequestRotation ?
            rotationComponent.Deserialize(msg, remoteID) : base.Deserialize(msg, remoteID);
    }
}
