/*
 * Carries one rotation angle for a networked behaviour, packed into an int with four decimal
 * places so it serializes as an integer.
 */
using System;
using Steamworks;
using UnityEngine;

[Serializable]
public class Message_RotationComponentRotate : Message_NetworkBehaviour_ID {
    public int r;

    public float Rotation {
        get => r / 10000f;
        // The cast truncates toward zero: 12.34567 is stored as 123456 and read back as 12.3456.
        set => r = (int) (value * 10_000f);
    }

    public Message_RotationComponentRotate(Messages type, MonoBehaviour_Network behaviour, uint networkID_ObjectIndex, float degree) : base(type, behaviour, networkID_ObjectIndex) {
        Rotation = degree;
    }
}
