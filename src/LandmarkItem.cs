/*
 * Ties a landmark object to the network ID registry. AssignIndexAndTrack sets the object index and
 * registers it under the type named by trackBehaviourIDType, or under its runtime type. OnDestroy
 * unregisters it. A landmark reset reactivates the object when resetOnLandmarkReset is set.
 * GetSave builds the save record, and subclasses override it for their own data.
 */
using UnityEngine;

public class LandmarkItem : MonoBehaviour
{
    public MonoBehaviour_ID_Network connectedBehaviourID;
    public Vector3 localLandmarkPosition; 

    [SerializeField]
    private Object trackBehaviourIDType;

    public bool resetOnLandmarkReset = true; 

    protected virtual void OnDestroy()
    {
        if(connectedBehaviourID != null)
        {
            NetworkIDManager.RemoveNetworkID(connectedBehaviourID, connectedBehaviourID.GetType());
        }
    }

    private void OnValidate()
    {
        if (connectedBehaviourID == null)
        {
            // Editor-time default: uses the MonoBehaviour_ID_Network on the same object.
            connectedBehaviourID = GetComponent<MonoBehaviour_ID_Network>(); 
        }
    }

    public virtual RGD_LandmarkItem GetSave()
    {
        return new RGD_LandmarkItem(this);
    }

    public virtual void OnLandmarkReset()
    {
        ResetLandmarkItem();
    }

    protected virtual void ResetLandmarkItem()
    {
        if (resetOnLandmarkReset)
        {
            // Only activates the object; nothing here deactivates it.
            gameObject.SetActiveSafe(true);
        }
    }

    public virtual void AssignIndexAndTrack(uint objectIndex)
    {
        if (connectedBehaviourID != null)
        {
            if (connectedBehaviourID == null)
            {
                Debug.LogError("Can't track landmarkitem because connectedBehaviourID is null");
                return;
            }
            connectedBehaviourID.ObjectIndex = objectIndex;

            // The asset's name is used as a type name; Type.GetType returns null when no type of
            // that name can be found.
            var type = trackBehaviourIDType != null ? System.Type.GetType(trackBehaviourIDType.name) : connectedBehaviourID.GetType(); 

            NetworkIDManager.AddNetworkID(connectedBehaviourID, type);
        }
    }
}
