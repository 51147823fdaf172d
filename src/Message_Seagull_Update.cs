/*
 * Snapshots one seagull for a network update. The constructor reads the state and parent enums,
 * the sitting flag, position, facing and five animator flags from the Seagull into short public
 * fields. Properties convert those fields back to Unity types and enums.
 */
using System;
using UnityEngine;

[Serializable]
public class Message_Seagull_Update : Message_NetworkBehaviour_ID
{
    // position
    public int x, y, z;
    public Vector3 Position{ get { return new Vector3(((float)this.x)/100, ((float)this.y)/100, ((float)this.z)/100); } set { this.x = (int)(value.x*100); this.y = (int)(value.y*100); this.z = (int)(value.z*100); }}
    
    // forward direction
    public int q, w, v;
    /// <summary>
    /// Forward is a unit vector, so after scaling by 100 each component lies between -100 and 100,
    /// and very small components truncate to zero.
    /// </summary>
    public Vector3 ForwardDirection{ get { return new Vector3(((float)this.q)/100, ((float)this.w)/100, ((float)this.v)/100); } set { this.q = (int)(value.x*100); this.w = (int)(value.y*100); this.v = (int)(value.z*100); }}
    
    // state & parent
    public byte s, p;
    public SeagullState SeagullState{get{return (SeagullState)this.s;} set{this.s = (byte)value;}}
    public SeagullParentEnum SeagullParentEnum{get{return (SeagullParentEnum)this.p;} set{this.p = (byte)value;}}

    // state bool to body animation
    public bool[] a = new bool[6];
    public bool Sitting{get{return this.a[0];} set{this.a[0] = value;}}
    public bool Anim_Sitting{get{return this.a[1];} set{this.a[1] = value;}}
    public bool Anim_FlyingAltitude{get{return this.a[2];} set{this.a[2] = value;}}
    public bool Anim_Nest{get{return this.a[3];} set{this.a[3] = value;}}
    public bool Anim_Cropplot{get{return this.a[4];} set{this.a[4] = value;}}
    public bool Anim_Scarecrow{get{return this.a[5];} set{this.a[5] = value;}}

    public Message_Seagull_Update(Messages type, MonoBehaviour_Network behaviour, uint networkObjectIndex, Seagull seagull) : base(type, behaviour, networkObjectIndex)
    {
        this.SeagullState = seagull.currentState;
        this.Sitting = seagull.Sitting;
        this.SeagullParentEnum = seagull.GetParent();
       
        // With no parent the world position is sent; otherwise the local position is sent, which
        // only means something relative to the parent named by SeagullParentEnum.
        if(this.SeagullParentEnum == SeagullParentEnum.None)
        {
            this.Position = seagull.transform.position;
        }
        else
        {
            this.Position = seagull.transform.localPosition;
        }
        
        this.ForwardDirection = seagull.transform.forward;
        
        // These strings must match the names of bool parameters on the seagull's animator.
        this.Anim_Sitting = seagull.anim.GetBool("Sit");
        this.Anim_FlyingAltitude = seagull.anim.GetBool("FlyingAltitude");
        this.Anim_Nest = seagull.anim.GetBool("Nest");
        this.Anim_Cropplot = seagull.anim.GetBool("Peck_Cropplot");
        this.Anim_Scarecrow = seagull.anim.GetBool("Peck_Scarecrow");
    }
}
