/*
 * Carries an Euler rotation for a networked behaviour, with each axis packed into an int holding
 * hundredths of a degree.
 */
using System;
using UnityEngine;

[Serializable]
public class Message_RotationComponentSetRotation : Message_NetworkBehaviour_ID {
    public int q;
    public int w;
    public int v;

    public Vector3 Euler {
        get => new Vector3(q / 100f, w / 100f, v / 100f);
        set {
            // The cast truncates toward zero, keeping two decimals: 90.257 is stored as 9025 and
            // read back as 90.25.
            q = (int) (value.x * 100f);
            w = (int) (value.y * 100f);
            v = (int) (value.z * 100f);
        }
    }

    public Message_RotationComponentSetRotation(Messages type, MonoBehaviour_Network behaviour, uint networkID_ObjectIndex, Vector3 rotation) : base(type, behaviour, networkID_ObjectIndex) {
        Euler = rotation;
    }
}
