/*
 * Defines the network messages for trophy boards. Two request messages, pickup and place, each
 * name the board and the acting player's Steam ID. A bulk message takes a snapshot of every
 * occupied board and can later place the saved items back on the matching boards. The board's
 * object index is passed as the index the two request messages address.
 */
using Steamworks;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

[Serializable]
public class Message_PickupTrophyOnBoard : Message_NetworkBehaviour_ID_SteamID
{
    public uint trophyBoardIndex;

    /// <summary>
    /// The board index goes to the base as the object index this message addresses, and is also
    /// kept in trophyBoardIndex.
    /// </summary>
    public Message_PickupTrophyOnBoard(Messages p_messageType, CSteamID steamID, MonoBehaviour_Network p_behavior, uint p_trophyBoardIndex) : base(p_messageType, p_behavior, p_trophyBoardIndex, steamID)
    {
        this.trophyBoardIndex = p_trophyBoardIndex;
    }
}
[Serializable]
public class Message_PlaceTrophyOnBoard : Message_NetworkBehaviour_ID_SteamID
{
    public uint trophyBoardIndex;

    public int itemIndex;

    /// <summary>
    /// itemIndex holds the item's UniqueIndex, which the receiver turns back into an item through
    /// ItemManager.GetItemByIndex.
    /// </summary>
    public Message_PlaceTrophyOnBoard(Messages p_messageType, CSteamID p_steamID, MonoBehaviour_Network p_behavior, uint p_trophyBoardIndex, int p_itemIndex) : base(p_messageType, p_behavior, p_trophyBoardIndex, p_steamID)
    {
        this.itemIndex = p_itemIndex;
        this.trophyBoardIndex = p_trophyBoardIndex;
    }
}
[Serializable]
public class Message_TrophyBoardCreate : Message_NetworkBehaviour
{
    public RGDTrophyHolder[] rgdTrophyHolders;

    public Message_TrophyBoardCreate(Messages p_type, MonoBehaviour_Network p_behavior, TrophyHolder[] p_trophyHolders) : base(p_type, p_behavior)
    {
        if (p_trophyHolders == null)
        {
            return;
        }

        List<RGDTrophyHolder> tempRGDTrophyHolders = new List<RGDTrophyHolder>();
        // Only boards that hold an item are recorded, so empty boards produce no entry; with no
        // occupied boards the array is empty, not null.
        for (int i = 0; i < p_trophyHolders.Length; i++)
        {
            if (p_trophyHolders[i].GetCurrentItem() != null)
            {
                RGDTrophyHolder rgdTrophyHolder = new RGDTrophyHolder(RGDType.ID_TrophyHolder, p_trophyHolders[i]);
                tempRGDTrophyHolders.Add(rgdTrophyHolder);
            }
        }
        this.rgdTrophyHolders = tempRGDTrophyHolders.ToArray();
    }

    public void RestoreTrophyHolders(TrophyHolder[] p_trophyHolders)
    {
        if (this.rgdTrophyHolders == null)
        {
            return;
        }
        foreach (RGDTrophyHolder rgdTrophyHolder in this.rgdTrophyHolders)
        {
            if (rgdTrophyHolder != null)
            {
                // Each record is matched by its block object index; a holder copies its
                // ObjectIndex from its parent Block when placed, and the record is built from that
                // same Block, which is what lets the two line up.
                TrophyHolder trophyHolderFromObjectIndex = this.GetTrophyHolderFromObjectIndex(p_trophyHolders, rgdTrophyHolder.BlockObjectIndex);
                if (trophyHolderFromObjectIndex != null)
                {
                    // Passing a null player places the item without taking it from any inventory,
                    // playing an animation or playing the place sound.
                    trophyHolderFromObjectIndex.PlaceTrophy(null, ItemManager.GetItemByIndex(rgdTrophyHolder.itemIndex));
                }
                else
                {
                    Helper.LogBuild("Attempted to restore a trophyholder, but failed. The Attempted ID: " + rgdTrophyHolder.BlockObjectIndex);
                }
            }
        }
    }
    /// <summary>
    /// A linear search that returns the first board whose ObjectIndex equals objectIndex, or null
    /// when there is no match or the array is null.
    /// </summary>
    private TrophyHolder GetTrophyHolderFromObjectIndex(TrophyHolder[] p_trophyHolders, uint objectIndex)
    {
        if (p_trophyHolders == null)
        {
            return null;
        }
        for (int i = 0; i < p_trophyHolders.Length; i++)
        {
            if (p_trophyHolders[i] != null && p_trophyHolders[i].ObjectIndex == objectIndex)
            {
                return p_trophyHolders[i];
            }
        }
        return null;
    }
}
