using System;
using Steamworks;
using UnityEngine;

public class Challenge_Pipe : MonoBehaviour_ID_Network
{
    public RotationComponent rotationComponent;

    public override bool Deserialize(Message_NetworkBehaviour msg, CSteamID remoteID)
    {
        Messages type = msg.Type;
        return type == Messages.X_C_Pipe_Rotate || type == Messages.Y_C_Pipe_Rotate || type == Messages.Z_C_Pipe_Rotate ?
            rotationComponent.Deserialize(msg, remoteID) : base.Deserialize(msg, remoteID);
    }
}
