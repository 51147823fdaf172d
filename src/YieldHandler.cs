/*
 * Holds a pickup's remaining yield as a list copied from the yield asset and hands entries out
 * from the front. CollectYield adds the first entry to the inventory only for the local player,
 * but removes it for every player so all copies stay in step. RestoreYield trims the list to a
 * saved count, and every removal raises OnYieldRemoved.
 */
using Steamworks;
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Handles the item that a pickupitem holds
/// </summary>
public class YieldHandler : MonoBehaviour
{
    public SO_ItemYield yieldAsset;

    public Action OnYieldRemoved;

    public List<Cost> Yield => yield;
    private List<Cost> yield = new List<Cost>();

    private void Awake()
    {
        ResetYield();
    }

    public void ResetYield()
    {
        if (yieldAsset != null)
        {
            // Copying the asset's list lets entries be removed without changing the shared asset.
            yield = new List<Cost>(yieldAsset.yieldAssets);
        }
    }

    /// <summary>
    /// Collect the first yield. Returns true if the player could collect the yield.
    /// This does not remove the pickup, as that may need to be handled custom (For a  bush that can't dissapear for example, we may just
    /// want to reset it, not destroy it)
    /// </summary>
    public bool CollectYield(Network_Player yieldingPlayer)
    {
        if (yieldingPlayer == null || yield == null || yield.Count <= 0)
        {
            return false;
        }

        Item_Base droppedItem = yield[0].item;
        // A null item returns false without removing the entry.
        if (droppedItem == null)
        {
            return false;
        }

        // Apply inventory if local player
        if (yieldingPlayer.IsLocalPlayer)
        {
            yieldingPlayer.Inventory.AddItem(droppedItem.UniqueName, yield[0].amount);
        }

        RemoveYield();
        return true;
    }

    public void RemoveYield()
    {
        if (yield.Count > 0)
        {
            yield.RemoveAt(0);
        }

        SendOnYieldRemovedEvent();
    }

    public void RestoreYield(int yieldCount)
    {
        // Restore to original yield count
        if (yieldCount != -1) // -1 means pick up every time and never save
        {
            // Removes entries from the front until the saved count remains. For example, a saved
            // count of 1 with three entries removes two and raises OnYieldRemoved twice. It never
            // adds entries back.
            while (yield.Count > yieldCount)
            {
                RemoveYield();
            }
        }
    }

    public bool IsYieldEmpty()
    {
        if (yield.Count <= 0)
        {
            return true;
        }

        return false;
    }

    public void SendOnYieldRemovedEvent()
    {
        if (OnYieldRemoved != null)
        {
            OnYieldRemoved();
        }
    }
}
