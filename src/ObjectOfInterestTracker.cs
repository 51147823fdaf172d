/*
 * Registers this transform for trackType on Awake when the type is not None and not yet taken, and
 * on destroy removes the entry only if this instance registered it.
 */
using UnityEngine;

public class ObjectOfInterestTracker : MonoBehaviour
{
    public ObjectOfInterestType trackType;
    public float maxYDiffToInteract;

    private bool registered;

    private void Awake()
    {
        if (trackType != ObjectOfInterestType.None && ObjectManager.GetObjectOfInterest(trackType) == null)
        {
            ObjectManager.AddObjectOfInterest(trackType, transform);
            registered = true;
        }
    }

    private void OnDestroy()
    {
        if (registered)
            ObjectManager.RemoveObjectOfInterest(trackType);
    }
}
