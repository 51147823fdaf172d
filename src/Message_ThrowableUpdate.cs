/*
 * Captures a snapshot of a throwable for network updates: its object's position as three floats,
 * plus the in-hand, in-water and pulling flags, all read in the constructor.
 */
using Steamworks;
using System;
using UnityEngine;

[Serializable]
public class Message_ThrowableUpdate : Message_NetworkBehaviour
{
    public bool inHand, inWater, pulling;
    public float xPos, yPos, zPos;

    public Message_ThrowableUpdate(Messages type, MonoBehaviour_Network behaviour, Throwable throwable) : base(type, behaviour)
    {
        xPos = throwable.throwableObject.position.x;
        yPos = throwable.throwableObject.position.y;
        zPos = throwable.throwableObject.position.z;

        inHand = throwable.InHand;
        inWater = throwable.InWater;
        // Pulling is true only while the object is in water and the sender is holding the left
        // mouse button.
        pulling = inWater && MyInput.GetButton("LMB");
    }

    public Vector3 GetPosition()
    {
        return new Vector3(xPos, yPos, zPos);
    }
}
