/*
 * Indexing is delegated to CarryNetworked.Initialize, with the index and the carried object's
 * current parent, instead of registering connectedBehaviourID. The carried object's active state
 * follows this item's enable and disable. The save record includes the carried object.
 */
using UnityEngine;

public class LandmarkItem_CarryNetworked : LandmarkItem
{
    public CarryNetworked carryNetworked;

    public override void AssignIndexAndTrack(uint objectIndex)
    {
        carryNetworked.Initialize(objectIndex, carryNetworked.transform.parent);         
    }

    protected virtual void OnEnable()
    {
        if(carryNetworked != null)
        {
            carryNetworked.gameObject.SetActiveSafe(true); 
        }        
    }

    protected virtual void OnDisable()
    {
        if (carryNetworked != null)
        {
            carryNetworked.gameObject.SetActiveSafe(false);
        }
    }

    public override RGD_LandmarkItem GetSave()
    {
        return new RGD_LandmarkItem_CarryNetworked(this, carryNetworked); 
    }
}
