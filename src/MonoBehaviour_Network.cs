/*
 * Marks a networked behaviour as having unsent changes by letting two counters differ. Clean
 * empties the inherited message stack and makes the counters equal again, and Revive clears the
 * dead flag and also cleans.
 */
using UnityEngine;
using Steamworks;

public class MonoBehaviour_Network : MonoBehaviour_ID_Network
{
    private uint behaviourIndex;

    private uint currentSendIndex;
    private uint lastSentIndex;
    
    private bool dead;

    public bool IsDirty
    {
        get { return currentSendIndex != lastSentIndex; }
    }

    public bool IsKilled
    {
        get { return dead; }
    }

    public uint BehaviourIndex
    {
        get { return behaviourIndex; }
        set { behaviourIndex = value; }
    }

    public void SetDirty()
    {
        // Any value unequal to lastSentIndex makes IsDirty true, and repeated calls before Clean
        // give the same value.
        currentSendIndex = lastSentIndex + 1;
    }

    public override void Clean()
    {
        base.Clean();
        lastSentIndex = currentSendIndex;
    }

    public void Kill()
    {
        dead = true;
    }

    public void Revive()
    {
        dead = false;
        Clean();
    }

    public virtual void Serialize_Update()
    {

    }
}
