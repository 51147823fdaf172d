/*
 * Resolves the name shown for a pickup and holds the links a pickup needs: its yield, network
 * part, item instance and extra Pickup_Specific behaviours. GetPickupName tries its sources in
 * order: a valid item instance, then the localized pickupTerm, then the first yield entry's item,
 * and finally a generic localized term. PickupName calls it again on every read.
 */
using UnityEngine;

public class PickupItem : MonoBehaviour
{
    public PickupItemType pickupItemType;
    public string pickupTerm;
    /// <summary>
    /// Cache pair: the full localized string last seen, and the name cut from it. The split only
    /// runs again when the localized text changes.
    /// </summary>
    [SerializeField] protected string lastLocalizedTerm;
    [SerializeField] protected string lastLocalizedPickupName;
    public YieldHandler yieldHandler;
    [HideInInspector]
    public ItemInstance itemInstance;
    public PickupItem_Networked networkID;
    public bool requiresHands;
    public RandomDropper dropper;
    public Pickup_Specific[] specificPickups;
    public bool isDropped;

    public string PickupName => GetPickupName();

    public bool canBePickedUp = true;


    public virtual void Start()
    {
    }

    private void OnInspectorExtension()
    {
        GUILayout.Label("Pickup name: " + GetPickupName());
    }

    public void EditorAssignSpecificPickups()
    {
        // GetComponentsInChildren includes this object's own Pickup_Specific components as well as
        // those below it.
        specificPickups = GetComponentsInChildren<Pickup_Specific>();
    }

    protected virtual string GetPickupName()
    {
        if (itemInstance != null)
        {
            if (itemInstance.Valid)
            {
                return itemInstance.settings_Inventory.DisplayName;
            }
        }

        if (!string.IsNullOrEmpty(pickupTerm))
        {
            string pickupNameLocalized = Helper.GetTerm(pickupTerm);
            // A set term that localizes to nothing returns an empty name. It does not fall through
            // to the yield or the generic term.
            if (pickupNameLocalized.IsNullOrEmpty())
            {
                return string.Empty;
            }

            if (lastLocalizedTerm.IsNullOrEmpty() || !lastLocalizedTerm.Equals(pickupNameLocalized))
            {
                // New localization! Cache it.
                if (pickupNameLocalized.Contains("@")) // Use "@" as a deliminator between music asset and name
                {
                    this.lastLocalizedTerm = pickupNameLocalized;
                    // Only the text before the first '@' is shown; for example, 'Radio@Track'
                    // gives 'Radio'.
                    string[] parts = pickupNameLocalized.Split('@');

                    if (parts.ContainsItems())
                    {
                        this.lastLocalizedPickupName = parts[0]; // Display the first part only, that's all the player needs to know
                        return lastLocalizedPickupName;
                    }
                }
                else
                {
                    this.lastLocalizedTerm = pickupNameLocalized;
                    this.lastLocalizedPickupName = pickupNameLocalized;
                    return lastLocalizedPickupName;
                }
            }
            else // Has the same localized term, return the cache!
            {
                return lastLocalizedPickupName;
            }

            return string.Empty;
        }
        else
        {
            // With no pickupTerm, the first yield entry's item name is used when the entry exists.
            if (yieldHandler != null && yieldHandler.Yield.Count > 0 && yieldHandler.Yield[0] != null)
            {
                return yieldHandler.Yield[0].item.settings_Inventory.DisplayName;
            }
        }

        return Helper.GetTerm("Item/Item");
    }
}
