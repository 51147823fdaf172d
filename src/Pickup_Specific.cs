/*
 * Base hook for extra loot granted on pickup. Subclasses override PickupSpecific; this version
 * does nothing.
 */
using UnityEngine;

public class Pickup_Specific : MonoBehaviour
{
    public virtual void PickupSpecific(PlayerInventory inventory)
    {
    }
}
