/*
 * Carries a throw force in a serializable message, storing it as three fields that the Force
 * property packs and unpacks.
 */
using System;
using UnityEngine;

[Serializable]
public class Message_Throw : Message_NetworkBehaviour
{
    [SerializeField] float xForce, yForce, zForce;
    public Vector3 Force { get => new Vector3(xForce, yForce, zForce); private set {
            xForce = value.x;
            yForce = value.y;
            zForce = value.z;
        } 
    }

    public Message_Throw(Messages type, MonoBehaviour_Network behaviour, Vector3 force) : base(type, behaviour)
    {
        Force = force;
    }
}
