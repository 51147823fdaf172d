/*
 * A trophy board slot that holds one item, shown through an ItemObjectEnabler. While the local
 * player looks at it within use distance, it prompts to place the selected hotbar item or to pick
 * up the held one. On interact, the host applies the change and broadcasts it, while a client only
 * sends the request to the host. Incoming place and pickup messages are applied through
 * PlaceTrophy and RemoveTrophy. The slot's network ID is the parent Block's object index,
 * registered when the block is placed, and its state is saved as an RGDTrophyHolder.
 */
using UnityEngine;
using System;
using Steamworks;

public class TrophyHolder : MonoBehaviour_ID_Network, IBlockPlaced, IRaycastable
{
    #region Variables
    /// <summary>
    /// The slot is occupied exactly when an item is held; currentObject is the only source of this
    /// state.
    /// </summary>
    public bool IsOccupied => this.currentObject != null;

    [SerializeField]
    private UnityEngine.Vector3 colliderOccupiedOffset = UnityEngine.Vector3.zero;

    [SerializeField]
    private UnityEngine.Vector3 colliderEmptyOffset = UnityEngine.Vector3.zero;

    [SerializeField]
    private UnityEngine.Vector3 colliderOccupiedScale = UnityEngine.Vector3.zero;

    [SerializeField]
    private UnityEngine.Vector3 colliderEmptyScale = UnityEngine.Vector3.zero;

    [FMODUnity.EventRef]
    [SerializeField] private string refPlaceTrophySound = string.Empty;

    [SerializeField]
    private ItemObjectEnabler itemObjectEnabler;

    private Network_Player player;

    private CanvasHelper canvas;

    private bool isShowingText;

    private Item_Base currentObject;

    private BoxCollider trophyTrigger;

    private Raft_Network network;
    #endregion
    #region Overrides
    protected void Start()
    {
        this.player = ComponentManager<Network_Player>.Value;
        this.canvas = ComponentManager<CanvasHelper>.Value;
        this.network = ComponentManager<Raft_Network>.Value;
    }
    void IBlockPlaced.OnBlockPlacedInterface()
    {
        // Taking the Block's object index lets messages and saved records, which both use that
        // index, reach this holder; the index must be set before registration.
        ObjectIndex = base.GetComponentInParent<Block>().ObjectIndex;
        NetworkIDManager.AddNetworkID(this);
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        NetworkIDManager.RemoveNetworkID(this);
    }

    /// <summary>
    /// References are fetched again on enable, and the trigger collider is looked up only here.
    /// </summary>
    private void OnEnable()
    {
        this.player = ComponentManager<Network_Player>.Value;
        this.canvas = ComponentManager<CanvasHelper>.Value;
        this.trophyTrigger = GetComponent<BoxCollider>();
    }

    public void OnIsRayed()
    {
        // Opening a menu or leaving range hides the prompt, but only when this holder showed it,
        // as tracked by isShowingText.
        if (CanvasHelper.ActiveMenu != MenuType.None || !Helper.LocalPlayerIsWithinDistance(base.transform.position, Player.UseDistance))
        {
            if (this.isShowingText)
            {
                this.canvas.displayTextManager.HideDisplayTexts();
                this.isShowingText = false;
            }
            return;
        }

        if (!IsOccupied)
        {
            Slot selectedHotbarSlot = this.player.Inventory.GetSelectedHotbarSlot();
            if (selectedHotbarSlot != null && selectedHotbarSlot.HasValidItemInstance())
            {
                Item_Base baseItem = selectedHotbarSlot.itemInstance.baseItem;
                // The prompt appears only for items the enabler accepts; any other item shows
                // nothing.
                if (this.itemObjectEnabler.DoesAcceptItem(baseItem))
                {
                    LocalizationParameters.itemX = baseItem.settings_Inventory.DisplayName;
                    this.canvas.displayTextManager.ShowText(Helper.GetTerm("Game/PlaceItemX", true), MyInput.Keybinds["Interact"].MainKey, 0, 0, true);
                    this.isShowingText = true;

                    if (MyInput.GetButtonDown("Interact"))
                    {
                        this.canvas.displayTextManager.HideDisplayTexts();
                        this.isShowingText = false;
                        this.PlaceTrophyNetworked(this.network.GetLocalPlayer(), baseItem);
                        return;
                    }
                }
            }
        }
        else if (IsOccupied)
        {
            LocalizationParameters.itemX = this.currentObject.settings_Inventory.DisplayName;
            this.canvas.displayTextManager.ShowText(Helper.GetTerm("Game/PickUpX", true), MyInput.Keybinds["Interact"].MainKey, 0, 0, true);
            this.isShowingText = true;

            if (MyInput.GetButtonDown("Interact"))
            {
                this.canvas.displayTextManager.HideDisplayTexts();
                this.isShowingText = false;

                Message_PickupTrophyOnBoard m = new Message_PickupTrophyOnBoard(Messages.TrophyHolder_Pickup, this.network.LocalSteamID, this.network.NetworkIDManager, this.ObjectIndex);
                // The host broadcasts and then removes the trophy itself; a client only asks the
                // host and changes nothing locally.
                if (Raft_Network.IsHost)
                {
                    this.network.RPC(m, Target.Other, EP2PSend.k_EP2PSendReliable, NetworkChannel.Channel_Game);
                    this.RemoveTrophy(this.network.GetLocalPlayer());
                }
                else
                {
                    this.network.SendP2P(this.network.HostID, m, EP2PSend.k_EP2PSendReliable, NetworkChannel.Channel_Game);
                }
            }
        }
    }

    public void OnRayEnter()
    {
    }

    public void OnRayExit()
    {
        this.canvas.displayTextManager.HideDisplayTexts();
    }
    public override bool Deserialize(Message_NetworkBehaviour msg, CSteamID remoteID)
    {
        if (this.network == null)
        {
            this.network = ComponentManager<Raft_Network>.Value;
        }
        Messages type = msg.Type;
        if (type == Messages.TrophyHolder_Pickup)
        {
            Message_PickupTrophyOnBoard message_PickupTrophyOnBoard = msg as Message_PickupTrophyOnBoard;
            // The host drops requests whose claimed Steam ID differs from the sender, so a peer
            // cannot act as another player; clients accept what the host relays.
            if (Raft_Network.IsHost && message_PickupTrophyOnBoard.SteamID != remoteID)
            {
                return false;
            }
            return this.RemoveTrophy(this.network.GetPlayerFromID(message_PickupTrophyOnBoard.SteamID));
        }
        else if (type == Messages.TrophyHolder_Place)
        {
            Message_PlaceTrophyOnBoard message_PlaceTrophyOnBoard = msg as Message_PlaceTrophyOnBoard;
            if (Raft_Network.IsHost && message_PlaceTrophyOnBoard.SteamID != remoteID)
            {
                return false;
            }
            // The item index is turned back into an item; if it resolves to nothing, PlaceTrophy
            // refuses it.
            return this.PlaceTrophy(this.network.GetPlayerFromID(message_PlaceTrophyOnBoard.SteamID), ItemManager.GetItemByIndex(message_PlaceTrophyOnBoard.itemIndex));
        }
        return false;
    }
    public void SetCurrentItem(Item_Base p_item)
    {
        this.currentObject = p_item;
    }
    public Item_Base GetCurrentItem()
    {
        return currentObject;
    }
    /// <summary>
    /// Returns false, leaving state unchanged, when a trophy is already held or the item is null.
    /// </summary>
    public bool PlaceTrophy(Network_Player p_player, Item_Base p_obj)
    {
        if ((this.IsOccupied && this.currentObject != null) || p_obj == null)
        {
            return false;
        }

        this.currentObject = p_obj;

        // Only a placement by the local player removes one item from the inventory and plays the
        // plant animation, so remote placements and restores leave the inventory alone.
        if (p_player != null && p_player.IsLocalPlayer)
        {
            this.player.Inventory.RemoveItem(this.currentObject.UniqueName, 1);
            p_player.Animator.SetAnimation(PlayerAnimation.Trigger_Plant, false);
        }

        if (this.itemObjectEnabler != null)
        {
            this.itemObjectEnabler.ActivateModel(this.currentObject);
        }

        // The sound needs a player, so restoring saved boards with a null player is silent.
        if (p_player != null && !string.IsNullOrEmpty(this.refPlaceTrophySound))
        {
            FMODUnity.RuntimeManager.PlayOneShot(this.refPlaceTrophySound, transform.position);
        }

        return true;
    }

    public void PlaceTrophyNetworked(Network_Player player, Item_Base selectedItem)
    {
        if (this.network == null)
        {
            this.network = ComponentManager<Raft_Network>.Value;
        }
        // A null player is sent as Steam ID 0.
        Message_PlaceTrophyOnBoard msg = new Message_PlaceTrophyOnBoard(Messages.TrophyHolder_Place, player != null ? player.steamID : new CSteamID(0ul), this.network.NetworkIDManager, this.ObjectIndex, selectedItem.UniqueIndex);
        // The host broadcasts and places at once; a client only sends the request and does not
        // place the item itself.
        if (Raft_Network.IsHost)
        {
            this.network.RPC(msg, Target.Other, EP2PSend.k_EP2PSendReliable, NetworkChannel.Channel_Game);
            this.PlaceTrophy(player, selectedItem);
            return;
        }
        this.network.SendP2P(this.network.HostID, msg, EP2PSend.k_EP2PSendReliable, NetworkChannel.Channel_Game);
    }

    /// <summary>
    /// Fails when nothing is held or the player is unknown; for the local player, the item goes
    /// back into the inventory with the grab animation.
    /// </summary>
    private bool RemoveTrophy(Network_Player p_player)
    {
        if ((!this.IsOccupied && this.currentObject == null) || p_player == null)
        {
            return false;
        }

        if (p_player.IsLocalPlayer)
        {
            p_player.Animator.SetAnimation(PlayerAnimation.Trigger_GrabItem, false);
            p_player.Inventory.AddItem(this.currentObject.UniqueName, 1);
        }

        this.currentObject = null;
        this.itemObjectEnabler.DeActivateAllModels();
        return true;
    }

    /// <summary>
    /// Switches the trigger collider between its occupied and empty size and center, all four set
    /// in the inspector.
    /// </summary>
    private void ModifyColliderScaleAndPos(bool p_isOccupied)
    {
        if (p_isOccupied)
        {
            this.trophyTrigger.size = this.colliderOccupiedScale;
            this.trophyTrigger.center = this.colliderOccupiedOffset;
        }
        else
        {
            this.trophyTrigger.size = this.colliderEmptyScale;
            this.trophyTrigger.center = this.colliderEmptyOffset;
        }
    }

    /// <summary>
    /// Saves through RGDTrophyHolder, which records the held item's unique index, or -1 when the
    /// slot is empty.
    /// </summary>
    public override RGD Serialize_Save()
    {
        return new RGDTrophyHolder(RGDType.ID_TrophyHolder, this);
    }
    #endregion
}
