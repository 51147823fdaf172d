/*
 * Hover text for the beehive's harvest button appears only while the linked hive holds a honey
 * level.
 */
using UnityEngine;

public class BeeHive_BlockButton_Text : BlockButton_PickupItemText
{
    [SerializeField]
    private BeeHive beeHive = null;

    protected override void ShowOnHoverText(string p_localizationTerm, string p_keybindName)
    {
        if (beeHive.CurrentHoneyLevel != null)
        {
            base.ShowOnHoverText(p_localizationTerm, p_keybindName);
        }
    }
}
