/*
 * A placed research table with its own item slot inside the shared research inventory UI. Opening
 * and closing are networked. The local player presses Interact, and the host applies the change
 * and broadcasts it while a client sends a request to the host. Deserialize applies the same Open
 * and Close on every peer. One player at a time occupies the table, tracked by occupyingPlayerID.
 * For the local occupant, Open shows the inventory, enables the slot, cross-links the two
 * inventories and turns on Update to watch the close keys. Close reverses all of this, and it also
 * runs when the occupant disconnects or the table is destroyed.
 */
using System;
using System.Collections.Generic;
using Steamworks;
using UnityEngine;

public class ResearchTable : MonoBehaviour_Network, SceneEventInterface, IRaycastable
{
    [SerializeField]
    private Animator animator;

    /// <summary>
    /// Static, so every table shares one inventory reference. It is cleared on LoadingComplete and
    /// fetched again in OnBlockPlaced.
    /// </summary>
    private static Inventory_ResearchTable inventoryReference;
    private CanvasHelper canvas;
    private Raft_Network network;
    private Network_Player localPlayer;
    /// <summary>
    /// A cleared, invalid ID means the table is free; IsOccupied is derived from it.
    /// </summary>
    private CSteamID occupyingPlayerID;
    private bool hasBeenPlaced;
    /// <summary>
    /// Stays false for 0.1 seconds after opening, so the same Interact press that opened the table
    /// cannot close it in Update.
    /// </summary>
    private bool canClose;

    public Slot slot;

    public Inventory_ResearchTable InventoryReference { get { return inventoryReference; } }
    public Slot Slot { get { return slot; } }
    public bool IsOccupied { get { return occupyingPlayerID.IsValid(); } }
    #region IBlockPlaced
    public void OnBlockPlaced()
    {
        // Set references
        hasBeenPlaced = true;
        network = ComponentManager<Raft_Network>.Value;
        canvas = ComponentManager<CanvasHelper>.Value;
        inventoryReference = ComponentManager<Inventory_ResearchTable>.Value;
        localPlayer = network.GetLocalPlayer();

        // Removed in OnDestroy only when hasBeenPlaced is set, which matches this subscription.
        Raft_Network.OnDisconnectEvent += OnClientDisconnect;

        // Create slot
        GameObject slotObject = Instantiate(inventoryReference.slotPrefab, inventoryReference.gridLayoutGroup.transform);
        RectTransform slotRect = slotObject.GetComponent<RectTransform>();
        slotObject.name = "ResearchSlot " + ObjectIndex;
        slotObject.transform.localScale = inventoryReference.slotPrefab.transform.localScale;
        slotRect.localPosition = new Vector3(0f, 0f);
        slotRect.sizeDelta = inventoryReference.gridLayoutGroup.cellSize;
        slot = slotObject.GetComponent<Slot>();
        slot.InitializeEventListeners(inventoryReference);
        slot.gameObject.SetActive(false);

        inventoryReference.allSlots.Add(slot);
    }

    public void OnIsRayed()
    {
        if (!hasBeenPlaced)
            return;

        // If researchTable is open
        if (occupyingPlayerID.IsValid())
        {
            canvas.displayTextManager.HideDisplayTexts();
            return;
        }

        // Is within use distance and is able to open a menu
        if (!PlayerItemManager.IsBusy && canvas.CanOpenMenu && Helper.LocalPlayerIsWithinDistance(transform.position, Player.UseDistance))
        {
            canvas.displayTextManager.ShowText(Helper.GetTerm("Game/Open"), MyInput.Keybinds["Interact"].MainKey, 0, 0, true);

            // Open the table
            if (MyInput.GetButtonDown("Interact"))
            {
                canvas.displayTextManager.HideDisplayTexts();

                Message_NetworkBehaviour_SteamID msg = new Message_NetworkBehaviour_SteamID(Messages.ResearchTable_Open, this, localPlayer.steamID);

                // The host opens immediately and broadcasts. A client only sends the request and
                // opens when the host's broadcast reaches its Deserialize.
                if (Raft_Network.IsHost)
                {
                    // After confirming the RPC is valid on the host, send it to the other clients
                    network.RPC(msg, Target.Other, Steamworks.EP2PSend.k_EP2PSendReliable, NetworkChannel.Channel_Game);
                    Open(true, localPlayer.steamID);
                }
                else
                    network.SendP2P(network.HostID, msg, Steamworks.EP2PSend.k_EP2PSendReliable, NetworkChannel.Channel_Game);
            }
        }
    }

    public void OnRayEnter()
    {
        
    }

    public void OnRayExit()
    {
        canvas.displayTextManager.HideDisplayTexts();
    }
    #endregion
    #region MonoBehaviour_Network
    protected override void OnDestroy()
    {
        base.OnDestroy();

        if (hasBeenPlaced)
        {
            Raft_Network.OnDisconnectEvent -= OnClientDisconnect;
        }

        // Close returns early when the table is unoccupied.
        Close();

        // The slot is removed and destroyed only if it is still registered.
        if (slot != null && inventoryReference != null && inventoryReference.allSlots.Contains(slot))
        {
            inventoryReference.allSlots.Remove(slot);
            Destroy(slot.gameObject);
        }
    }
    #endregion
    #region SceneEventInterface
    void SceneEventInterface.OnSceneEvent(SceneEvent sceneEvent)
    {
        switch (sceneEvent)
        {
            // Drops the static reference at load completion; the next OnBlockPlaced sets it again.
            case SceneEvent.LoadingComplete: inventoryReference = null; break;
        }
    }
    #endregion

    void Update()
    {
        // Close inventory
        if (IsOccupied && canClose && occupyingPlayerID == localPlayer.steamID)
        {
            if (MyInput.GetButtonDown("Interact") || MyInput.GetButtonDown("Cancel") || MyInput.GetButtonDown("Inventory"))
            {
                Message_ResearchTable_Close msg = new Message_ResearchTable_Close(Messages.ResearchTable_Close, this, slot);

                if (Raft_Network.IsHost)
                {
                    // After confirming the RPC is valid on the host, send it to the other clients
                    network.RPC(msg, Target.Other, Steamworks.EP2PSend.k_EP2PSendReliable, NetworkChannel.Channel_Game);
                    Close();
                }
                else
                    network.SendP2P(network.HostID, msg, Steamworks.EP2PSend.k_EP2PSendReliable, NetworkChannel.Channel_Game);
            }
        }
    }

    /// <summary>
    /// With asLocalPlayer false, which is used for remote occupants, only the occupant ID and the
    /// animator change.
    /// </summary>
    bool Open(bool asLocalPlayer, CSteamID playerID)
    {
        if (IsOccupied)
            return false;

        occupyingPlayerID = playerID;
        animator.SetBool("Open", true);

        if (asLocalPlayer)
        {
            inventoryReference.SetTable(this);
            slot.gameObject.SetActive(true);
            canvas.OpenMenuCloseOther(MenuType.Inventory, false);
            inventoryReference.Show();

            PlayerItemManager.IsBusy = true;

            canClose = false;
            // After 0.1 seconds, AllowCloseWithUseButton sets canClose.
            Invoke("AllowCloseWithUseButton", 0.1f);

            // Cross-links the player and table inventories so items can move between them while
            // the table is open.
            localPlayer.Inventory.secondInventory = inventoryReference;
            inventoryReference.secondInventory = localPlayer.Inventory;

            // Update does work only while the local player has this table open; Close disables it
            // again.
            enabled = true; // Enables Update
        }

        return true;
    }

    void Close()
    {
        if (!IsOccupied)
            return;

        // UI teardown happens only on the occupant's machine. Every peer resets the animation and
        // clears the occupant.
        if (localPlayer.steamID == occupyingPlayerID)
        {
            localPlayer.Inventory.secondInventory = inventoryReference.secondInventory = null;

            if (slot != null)
                slot.gameObject.SetActive(false);

            inventoryReference.SetTable(null);
            inventoryReference.Hide();
            canvas.CloseMenu(MenuType.Inventory);

            PlayerItemManager.IsBusy = false;

            canClose = false;
            // Cancels a pending AllowCloseWithUseButton if the table is closed within 0.1 seconds
            // of opening.
            CancelInvoke();
            enabled = false; // Disables Update
        }

        animator.SetBool("Open", false);
        occupyingPlayerID.Clear();
    }

    void AllowCloseWithUseButton()
    {
        canClose = true;
    }

    void OnClientDisconnect(CSteamID steamID, DisconnectReason reason)
    {
        // Frees the table when its occupant leaves the session.
        if (occupyingPlayerID.IsValid() && occupyingPlayerID == steamID)
        {
            Close();
        }
    }

    #region Save & Load
    public override RGD Serialize_Save()
    {
        return new RGD_ResearchTable(RGDType.Block_ResearchTable, GetComponent<Block>(), this);
    }

    public override void Serialize_Create()
    {
        // Sends the current occupant and the slot contents so a peer that joins sees the table's
        // state.
        AddMessage(new Message_ResearchTable_Create(Messages.ResearchTable_Create, this, occupyingPlayerID, this));
    }
    #endregion
    #region Messages
    public override bool Deserialize(Message_NetworkBehaviour msg, CSteamID remoteID)
    {
        switch (msg.Type)
        {
            case Messages.ResearchTable_Create:
                Message_ResearchTable_Create msg_ResearchTableCreate = msg as Message_ResearchTable_Create;
                CSteamID steamID = msg_ResearchTableCreate.SteamID;

                // Reopens the table as occupied by a remote player if someone was using it.
                if (steamID.IsValid())
                    Open(false, steamID);

                msg_ResearchTableCreate.rgdSlot.RestoreSlot(slot);
                return false;
            case Messages.ResearchTable_Open:
                CSteamID playerID = (msg as Message_NetworkBehaviour_SteamID).SteamID;

                // The host only lets a player open the table for themselves
                if (Raft_Network.IsHost && playerID != remoteID)
                    return false;

                // Opens as the local occupant when the ID is this machine's player.
                return playerID.IsValid() && Open(playerID == localPlayer.steamID, playerID);
            case Messages.ResearchTable_Close:
                Message_ResearchTable_Close msg_ResearchTableClose = msg as Message_ResearchTable_Close;

                // Closes, then overwrites the slot with the closer's snapshot so every peer ends
                // with the same contents.
                Close();
                msg_ResearchTableClose.rgdSlot.RestoreSlot(slot);

                return true;
            case Messages.ResearchTable_Research:
                Item_Base item = ItemManager.GetItemByIndex((msg as Message_ResearchTable_ResearchOrLearn).itemIndex);

                if (item != null)
                {
                    bool success = inventoryReference.Research(item, false);

                    if (success)
                    {
                        // Only the machine whose local player occupies the table removes one item
                        // from the slot.
                        if (IsOccupied && occupyingPlayerID == localPlayer.steamID)
                            slot.RemoveItem(1);

                        return true;
                    }
                    else
                        return false;
                }
                else
                    return false;
            default:
                return false;
        }
    }
    #endregion
}

[Serializable]
public class Message_ResearchTable_Create : Message_NetworkBehaviour_SteamID
{
    public RGD_Slot rgdSlot;

    public Message_ResearchTable_Create(Messages type, MonoBehaviour_Network behaviour, CSteamID activePlayer, ResearchTable table) : base(type, behaviour, activePlayer)
    {
        // The snapshot of the table slot is taken at construction.
        rgdSlot = new RGD_Slot(table.Slot, 0);
    }
}

[Serializable]
public class Message_ResearchTable_Close : Message_NetworkBehaviour
{
    public RGD_Slot rgdSlot;

    public Message_ResearchTable_Close(Messages type, MonoBehaviour_Network behaviour, Slot tableSlot) : base(type, behaviour)
    {
        rgdSlot = new RGD_Slot(tableSlot, 0);
    }
}

[Serializable]
public class Message_ResearchTable_ResearchOrLearn : Message_NetworkBehaviour_SteamID
{
    public int itemIndex;

    public Message_ResearchTable_ResearchOrLearn(Messages type, MonoBehaviour_Network behaviour, CSteamID researcherID, int itemIndex) : base(type, behaviour, researcherID)
    {
        this.itemIndex = itemIndex;
    }
}
