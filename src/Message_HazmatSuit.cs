/*
 * Network message that carries whether a hazmat suit is equipped and a duration, which is -1 when
 * no duration is passed.
 */
using System;
using UnityEngine;

[Serializable]
public class Message_HazmatSuit : Message_NetworkBehaviour
{
    public bool equiped;
    public float duration;

    public Message_HazmatSuit(Messages type, MonoBehaviour_Network behaviour, bool equiped, float duration = -1f) : base(type, behaviour)
    {
        this.equiped = equiped;
        this.duration = duration;
    }
}
