/*
 * Shows a blueprint's picture, name and description on a held item and keeps that display in step
 * across the network. BlueprintConnection maps each blueprint item to the item it depicts and to a
 * sprite. On select, the local player's held item is looked up in the connection list and a
 * Message_Item switch is sent. SetBlueprint then fills the image and texts and remembers the
 * connection, which a localization event applies again.
 */
using System;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Pairs a blueprint item with the item it depicts and the sprite shown for it.
/// </summary>
[Serializable]
public class BlueprintConnection
{
    public Item_Base blueprintItem;

    public Item_Base actualItem;

    public Sprite sprite;
}

public class BlueprintComponent : MonoBehaviour, LocalizeEventInterface
{
    [SerializeField]
    private Image blueprintImage;

    [SerializeField]
    private TextMeshProUGUI nameText;

    [SerializeField]
    private TextMeshProUGUI descText;

    [SerializeField]
    private List<BlueprintConnection> blueprintConnections = new List<BlueprintConnection>();

    private Network_Player playerNetwork;

    private BlueprintConnection currentCon;

    /// <summary>
    /// Applies the current connection again so the name and description are read anew after a
    /// language change.
    /// </summary>
    public void OnLocalizeEvent()
    {
        if (currentCon != null)
        {
            SetBlueprint(currentCon);
        }
    }

    public void OnSelect()
    {
        if (playerNetwork == null)
        {
            playerNetwork = GetComponentInParent<Network_Player>();
        }

        if (!playerNetwork.IsLocalPlayer)
        {
            return;
        }

        if (blueprintImage == null)
        {
            return;
        }

        Slot slot = playerNetwork.Inventory.GetSelectedHotbarSlot();
        if (slot != null && slot.HasValidItemInstance())
        {
            ItemInstance itemInstance = slot.itemInstance;
            BlueprintConnection connectionFromItem = GetConnectionFromItem(itemInstance.baseItem);
            // Acts only when the held item has a connection that differs from the one already
            // displayed.
            if (connectionFromItem != null && (currentCon == null || connectionFromItem != currentCon))
            {
                Message_Item message = new Message_Item(Messages.Blueprint_Switch, playerNetwork, connectionFromItem.blueprintItem);
                // The host applies the switch locally and sends it to the other peers. A client
                // only sends the message, and its own display does not change here.
                if (Raft_Network.IsHost)
                {
                    playerNetwork.Network.RPC(message, Target.Other, Steamworks.EP2PSend.k_EP2PSendReliable, NetworkChannel.Channel_Game);
                    SetBlueprint(connectionFromItem);
                }
                else
                {
                    playerNetwork.SendP2P(message, Steamworks.EP2PSend.k_EP2PSendReliable, NetworkChannel.Channel_Game);
                }
            }
        }
    }

    public void SetBlueprint(BlueprintConnection con)
    {
        if (con != null)
        {
            currentCon = con;
            blueprintImage.sprite = con.sprite;
            nameText.text = (con.actualItem != null) ? con.actualItem.settings_Inventory.DisplayName : string.Empty;
            descText.text = (con.actualItem != null) ? con.actualItem.settings_Inventory.Description : string.Empty;
        }
    }

    public void SetBlueprint(Message_Item msg)
    {
        // Turns the message's item index back into an item. An index with no matching connection
        // yields null, and SetBlueprint then does nothing.
        BlueprintConnection connectionFromItem = GetConnectionFromItem(ItemManager.GetItemByIndex(msg.itemIndex));
        SetBlueprint(connectionFromItem);
    }

    /// <summary>
    /// A linear search that matches by UniqueIndex, and the first match wins if several connections
    /// share a blueprint item. Null entries and entries without a blueprint item are skipped, and a
    /// null item or no match returns null.
    /// </summary>
    private BlueprintConnection GetConnectionFromItem(Item_Base item)
    {
        if (item == null)
        {
            return null;
        }

        for (int i = 0; i < blueprintConnections.Count; i++)
        {
            BlueprintConnection blueprintConnection = blueprintConnections[i];
            if (blueprintConnection != null && !(blueprintConnection.blueprintItem == null) && blueprintConnection.blueprintItem.UniqueIndex == item.UniqueIndex)
            {
                return blueprintConnection;
            }
        }

        return null;
    }
}
