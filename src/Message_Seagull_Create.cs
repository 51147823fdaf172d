/*
 * Carries what another peer needs to create a seagull: its object and behaviour indices, its
 * entity component's object index and its world position, all copied from the given Seagull on
 * construction.
 */
using System;
using UnityEngine;

[Serializable]
public class Message_Seagull_Create : Message_NetworkBehaviour_ID
{
    public uint seagullObjectIndex;
    public uint seagullBehaviourIndex;
    public uint seagullEntityObjectIndex;
    
    [SerializeField] private int x;
    [SerializeField] private int y;
    [SerializeField] private int z;
    /// <summary>
    /// Each coordinate is stored as an int of hundredths, truncated toward zero, so 1.237 is sent
    /// as 123 and reads back as 1.23.
    /// </summary>
    public Vector3 Position{ get { return new Vector3(((float)this.x)/100, ((float)this.y)/100, ((float)this.z)/100); } set { this.x = (int)(value.x*100); this.y = (int)(value.y*100); this.z = (int)(value.z*100); }}

    public Message_Seagull_Create(Messages type, MonoBehaviour_Network behaviour, uint networkID_ObjectIndex, Seagull seagull) : base(type, behaviour, networkID_ObjectIndex)
    {
        this.seagullObjectIndex = seagull.ObjectIndex;
        this.seagullBehaviourIndex = seagull.BehaviourIndex;
        this.seagullEntityObjectIndex = seagull.entityComponent.ObjectIndex;

        this.Position = seagull.transform.position;
    }
}
