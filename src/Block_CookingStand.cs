/*
 * Cooking station block that takes cookable items into its child cooking slots, lights an energy
 * source while raw items are cooking, and hands out the cooked results. Player input arrives
 * through OnIsRayed, which builds insert, fuel or collect messages; the host sends these to the
 * other peers and applies them itself, while a client only sends them to the host. After
 * placement, the host also listens for fuel removal and slot changes and broadcasts them. Every
 * frame, Update starts or stops the energy source and its sounds and particles, and on the host it
 * advances the slots. Subclasses change the energy source by overriding the four energy hooks.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Steamworks;

/// <summary>
/// Pairs a cookable item with optional raw and cooked display objects; if either object is
/// unassigned, its setter does nothing.
/// </summary>
[System.Serializable]
public class CookItemConnection
{
    [HideInInspector]
    public string name;
    public Item_Base cookableItem;
    public GameObject rawItem;
    public GameObject cookedItem;

    public void SetRawState(bool state)
    {
        if (rawItem != null)
        {
            rawItem.SetActive(state);
        }
    }

    public void SetCookedState(bool state)
    {
        if (cookedItem != null)
        {
            cookedItem.SetActive(state);
        }
    }
}

[RequireComponent(typeof(RaycastInteractable))]
public class Block_CookingStand : Block, IRaycastable
{
    [System.Serializable]
    public class CookingSlotCollection
    {
        public CookingSlot[] cookingSlots;

        /// <summary>
        /// Returns true only when every slot in the group is free and accepts the item, so one busy
        /// or incompatible slot rejects the whole group; an empty slot array returns true.
        /// </summary>
        public bool CanCookItem(Item_Base itemToCook)
        {
            for (int i = 0; i < cookingSlots.Length; i++)
            {
                CookingSlot slot = cookingSlots[i];
                if (slot.IsBusy || !slot.CanCookItem(itemToCook))
                    return false;
            }
            return true;
        }
    }

    [FMODUnity.EventRef]
    [SerializeField]
    private string eventRef_pourWater = "event:/char/cup_pour";
    [FMODUnity.EventRef]
    [SerializeField]
    private string eventRef_fillWater = "event:/char/cup_fill";
    /// <summary>
    /// If left empty, no placement sound plays, because InsertItem checks for string.Empty.
    /// </summary>
    [SerializeField]
    [FMODUnity.EventRef]
    private string eventRef_placeItem = string.Empty;

    public Fuel fuel;

    public GameObject particleController;

    [SerializeField]
    private CookingSlotCollection[] cookingSlotCollections;
    [HideInInspector]
    public CookingSlot[] cookingSlots;

    [SerializeField]
    private FMODUnity.StudioEventEmitter soundEmitter;

    /// <summary>
    /// When true, FinishSounds triggers the event's cue instead of stopping the emitter.
    /// </summary>
    [SerializeField]
    private bool endSoundEmitterWithCue;

    [SerializeField]
    private FMODUnity.StudioEventEmitter scndSoundEmitter;

    [SerializeField]
    private bool endScndSoundEmitterWithCue;

    /// <summary>
    /// The local player from ComponentManager. It may still be null after Start, so Update,
    /// OnCookingSlotChanged and OnIsRayed fetch it again when it is missing.
    /// </summary>
    protected Network_Player playerNetwork;
    /// <summary>
    /// Assigned only in OnFinishedPlacement, so the prompt methods rely on placement having
    /// finished.
    /// </summary>
    protected DisplayTextManager displayTextManager;

    protected override void Awake()
    {
        base.Awake();

        // Particles start hidden; Update turns them on only when the energy source starts.
        if (particleController != null)
        {
            particleController.SetActive(false);
        }

        cookingSlots = GetComponentsInChildren<CookingSlot>();
    }
    

    protected override void Start()
    {
        base.Start();


        playerNetwork = ComponentManager<Network_Player>.Value;
    }

    public override void OnFinishedPlacement()
    {
        base.OnFinishedPlacement();

        displayTextManager = ComponentManager<DisplayTextManager>.Value;

        // Only the host subscribes, because it is the peer that broadcasts fuel decrements and
        // slot completion to the others.
        if (Raft_Network.IsHost)
        {
            if (fuel != null)
            {
                fuel.OnFuelRemovedEvent += OnFuelRemoved;
            }

            for (int i = 0; i < cookingSlots.Length; i++)
            {
                CookingSlot slot = cookingSlots[i];
                slot.OnChangeEvent += OnCookingSlotChanged;
            }
        }
    }

    protected virtual void Update()
    {
        // Until a local player exists, the rest of the frame is skipped; the player is fetched
        // here and processing resumes on a later frame.
        if(playerNetwork == null)
        {
            playerNetwork = ComponentManager<Network_Player>.Value;
            return;
        }
        else
        {
            // Gives the player a network reference when it lacks one, because the message code
            // reads playerNetwork.Network.
            if(playerNetwork.Network == null)
            {
                playerNetwork.Network = ComponentManager<Raft_Network>.Value;
            }
        }
        

        // Only the host consumes fuel; other peers learn of each removal through the -1
        // IncrementFuel message sent by OnFuelRemoved.
        if (Raft_Network.IsHost && fuel != null)
        {
            fuel.UpdateFuel();
        }

        if (RawItemIsOnSlot() && CanStartEnergySource()) // check if we are on our fire, on or off, and if we have an electric battery we want it to have uses left
        {
            // This runs on every peer, not only the host, so each peer starts its own sounds and
            // particles.
            StartEnergySource();

            if (soundEmitter != null)
            {
                soundEmitter.Play();
            }

            if (scndSoundEmitter != null)
            {
                scndSoundEmitter.Play();
            }

            if (particleController != null)
            {
                particleController.SetActive(true);
            }
        }

        if (IsUsingEnergySource()) //Check if its on or off
        {
            // With no raw item left (every slot is free or complete), the source is shut down and
            // the method returns, so no slot is updated this frame.
            if (!RawItemIsOnSlot())
            {
                StopEnergySource();
                FinishSounds();

                if (particleController != null)
                {
                    particleController.SetActive(false);
                }

                return;
            }
            else
            {
                // Only the host advances cooking. It skips free slots and finished slots, so each
                // busy, unfinished slot is updated once per frame.
                if (Raft_Network.IsHost)
                {
                    for (int i = 0; i < cookingSlots.Length; i++)
                    {
                        CookingSlot slot = cookingSlots[i];
                        if (!slot.IsBusy || slot.IsComplete)
                            continue;

                        slot.UpdateSlot();
                    }
                }
            }
        }
        else
        {
            // The energy source is not running but the particles are still visible, so the visuals
            // and sounds are cleared once; the active check stops this from repeating every frame.
            if (particleController != null && particleController.activeInHierarchy)
            {
                StopEnergySource();
                particleController.SetActive(false);
                FinishSounds();
            }
        }
    }

    /// <summary>
    /// Applies an insert on the peer that runs it. The first slot in the array starts cooking and
    /// is handed the whole array, so a multi-slot item takes up every slot in it. Only the local
    /// player's selected hotbar slot loses a use, while any player plays the animation. Returns
    /// false and does nothing if an argument is null; the array must hold at least one slot.
    /// </summary>
    public bool InsertItem(Item_Base itemToInsert, CookingSlot[] emptySlots, Network_Player player)
    {
        if (itemToInsert == null || emptySlots == null || player == null)
        {
            return false;
        }
        
        emptySlots[0].StartCooking(itemToInsert, emptySlots);

        if (player.IsLocalPlayer)
        {
            player.Inventory.GetSelectedHotbarSlot().IncrementUses(-1, true); //decrement
        }
        
        player.Animator.SetAnimation(PlayerAnimation.Trigger_Plant, true);

        if (itemToInsert.settings_consumeable.FoodType == FoodType.SaltWater)
        {
            // The pour sound plays at the position of playerNetwork, the local player, not at the
            // stand.
            FMODUnity.RuntimeManager.PlayOneShot(this.eventRef_pourWater, playerNetwork.transform.position);
        }

        if (this.eventRef_placeItem != string.Empty)
        {
            FMODUnity.RuntimeManager.PlayOneShot(this.eventRef_placeItem, base.transform.position);
        }

        return true;
    }

    /// <summary>
    /// Adds incrementAmount fuel, which is -1 when the host broadcasts a removal; fuel must be
    /// assigned. A positive amount is refused when fuel is full, while a negative amount is always
    /// applied. Inventory items are removed only from the local player and only for a positive
    /// amount, so a -1 from OnFuelRemoved takes nothing from any inventory.
    /// </summary>
    public bool IncrementFuel(int incrementAmount, Network_Player player)
    {
        if(player == null)
        {
            Debug.Log("NULL, could not increment fuel... playernetwork is null");
            return false;
        }

        if (fuel.HasMaxFuel() && incrementAmount > 0)
        {
            return false;
        }

        fuel.AddFuel(incrementAmount);

        if (player.IsLocalPlayer && incrementAmount > 0)
        {
            player.Inventory.RemoveItem(fuel.fuelItem.name, incrementAmount);
        }

        player.Animator.SetAnimation(PlayerAnimation.Trigger_Plant, true);

        return true;
    }

    /// <summary>
    /// Gives the cooked result to the local player, then resets the slot, or resets its
    /// connectedSlot when one is set. Returns false with a warning if the slot is empty or the item
    /// has no cooking result, and in that case leaves the slot as it was.
    /// </summary>
    public virtual bool CollectItem(CookingSlot slot, Network_Player player)
    {
        Item_Base item = slot.CurrentItem;

        if (item == null)
        {
            Debug.LogWarning("Tried to collect from slot with null item", gameObject);
            return false;
        }

        Cost result = item.settings_cookable.CookingResult;

        if (result.item == null)
        {
            Debug.LogWarning("When trying to collect complete item, the cookingresult was null", gameObject);
            return false;
        }

        if (player.IsLocalPlayer)
        {
            // Peers where this player is remote only reset the slot and play the animation; the
            // item is added on the collecting player's own peer.
            player.Inventory.AddItem(result.item.UniqueName, result.amount);
        }

        if (slot.connectedSlot != null)
        {
            slot.connectedSlot.ResetSlot();
        }
        else
        {
            slot.ResetSlot();
        }

        player.Animator.SetAnimation(PlayerAnimation.Trigger_GrabItem, false);

        if(this is Block_CookingStand_Purifier)
        {
            FMODUnity.RuntimeManager.PlayOneShot(this.eventRef_fillWater, player.transform.position);
        }

        return true;
    }

    /// <summary>
    /// Finds where an item can go. An item needing more than one slot gets the first collection
    /// whose size equals the requirement and whose slots are all free and compatible; for example,
    /// a 2-slot item skips a free 3-slot collection. Any other item gets a one-element array
    /// holding the first free compatible slot. Returns null when the item is null or nothing fits,
    /// and OnIsRayed treats null as the signal to fall through to the fuel prompt.
    /// </summary>
    public CookingSlot[] GetCookingSlotsForItem(Item_Base itemToInsert)
    {
        if (itemToInsert == null)
            return null;

        // This local list hides the field of the same name, which is why the loop below uses
        // this.cookingSlots.
        List<CookingSlot> cookingSlots = new List<CookingSlot>();

        if (itemToInsert.settings_cookable.CookingSlotsRequired > 1)
        {
            for (int c = 0; c < cookingSlotCollections.Length; c++)
            {
                CookingSlotCollection slotCollection = cookingSlotCollections[c];
                if (slotCollection.cookingSlots.Length != itemToInsert.settings_cookable.CookingSlotsRequired)
                    continue;

                if (slotCollection.CanCookItem(itemToInsert))
                {
                    return slotCollection.cookingSlots;
                }
            }
        }
        else
        {
            for (int i = 0; i < this.cookingSlots.Length; i++)
            {
                CookingSlot slot = this.cookingSlots[i];

                if (slot.IsBusy)
                    continue;

                if (slot.CanCookItem(itemToInsert))
                {
                    cookingSlots.Add(slot);
                    return cookingSlots.ToArray();
                }
            }
        }

        return null;
    }

    /// <summary>
    /// Linear search by reference; returns -1 when the slot is not one of this stand's slots.
    /// </summary>
    public int GetIndexOfCookingSlot(CookingSlot slot)
    {
        for (int i = 0; i < cookingSlots.Length; i++)
        {
            if (slot == cookingSlots[i])
                return i;
        }

        return -1;
    }

    /// <summary>
    /// Shows the pick-up prompt with the cooked result's name and collects when Interact is
    /// pressed. The host broadcasts the collect message and applies it itself; a client only sends
    /// the message to the host and does not collect here.
    /// </summary>
    protected virtual void CheckForCollecting(CookingSlot slot)
    {
        LocalizationParameters.itemX = slot.CurrentItem.settings_cookable.CookingResult.item.settings_Inventory.DisplayName;
        displayTextManager.ShowText(Helper.GetTerm("Game/PickUpX"), MyInput.Keybinds["Interact"].MainKey, 0);

        if (MyInput.GetButtonDown("Interact"))
        {
            if (Raft_Network.IsHost)
            {
                Message_CookingStand_Collect message = new Message_CookingStand_Collect(Messages.CookingStand_CollectItem, playerNetwork.Network.NetworkIDManager, playerNetwork.steamID, this, slot);
                // The RPC goes to the other peers, so the host applies the collect itself on the
                // next line.
                playerNetwork.Network.RPC(message, Target.Other, EP2PSend.k_EP2PSendReliable, NetworkChannel.Channel_Game);
                CollectItem(slot, playerNetwork);
            }
            else
            {
                Message_CookingStand_Collect message = new Message_CookingStand_Collect(Messages.CookingStand_CollectItem, playerNetwork.Network.NetworkIDManager, playerNetwork.steamID, this, slot);
                playerNetwork.Network.SendP2P(playerNetwork.Network.HostID, message, EP2PSend.k_EP2PSendReliable, NetworkChannel.Channel_Game);
            }
        }
    }

    /// <summary>
    /// The four energy hooks are what subclasses override to use a different energy source; in
    /// these base versions, a missing fuel can never start and never counts as burning.
    /// </summary>
    protected virtual bool CanStartEnergySource()
    {
        if (fuel != null && !fuel.IsBurning() && fuel.GetFuelCount() != 0)
        {
            return true;
        }

        return false;
    }

    protected virtual bool IsUsingEnergySource()
    {
        if(fuel != null && fuel.IsBurning())
        {
            return true;
        }
        return false;
    }

    protected virtual void StartEnergySource()
    {
        if(fuel != null)
        {
            fuel.StartBurning();
        }
    }

    protected virtual void StopEnergySource()
    {
        if (fuel != null)
        {
            fuel.StopBurning();
        }
    }

    /// <summary>
    /// Each emitter is ended either by its cue or by a direct stop, according to its inspector
    /// flag; unassigned emitters are skipped.
    /// </summary>
    private void FinishSounds()
    {
        if (soundEmitter != null)
        {
            if (endSoundEmitterWithCue)
            {
                soundEmitter.instance.triggerCue();
            }
            else
            {
                soundEmitter.Stop();
            }
        }

        if (scndSoundEmitter != null)
        {
            if (endScndSoundEmitterWithCue)
            {
                scndSoundEmitter.instance.triggerCue();
            }
            else
            {
                scndSoundEmitter.Stop();
            }
        }
    }

    /// <summary>
    /// Compares against this stand's own slots by reference, so a slot under the cursor that
    /// belongs to another stand is rejected.
    /// </summary>
    private bool CookingSlotIsOurs(CookingSlot slot)
    {
        for (int i = 0; i < this.cookingSlots.Length; i++)
        {
            if (slot == this.cookingSlots[i])
                return true;
        }
        return false;
    }

    ////////////////////////
    /*
     *  EVENTS
     */
    ////////////////////////
    
    private void OnFuelRemoved()
    {
        // Fuel is consumed only on the host, which tells the other peers to subtract one so their
        // fuel counts stay in step.
        if (!Raft_Network.IsHost)
            return;

        playerNetwork.Network.RPC(new Message_CookingStand_IncrementFuel(Messages.CookingStand_IncrementFuel, playerNetwork.Network.NetworkIDManager, playerNetwork.steamID, this, -1), Target.Other, EP2PSend.k_EP2PSendReliable, NetworkChannel.Channel_Game);
    }

    /// <summary>
    /// Host only: when a slot reports that it is complete, the other peers receive a slot-complete
    /// message carrying the slot's index from GetIndexOfCookingSlot. Other slot changes are not
    /// broadcast here.
    /// </summary>
    private void OnCookingSlotChanged(CookingSlot slot)
    {
        if (slot == null)
            return;

        if (!Raft_Network.IsHost)
            return;

        if (this.playerNetwork == null)
        {
            this.playerNetwork = ComponentManager<Network_Player>.Value;
        }

        if (slot.IsComplete && playerNetwork != null && playerNetwork.Network != null)
        {
            playerNetwork.Network.RPC(new Message_CookingStand_SlotComplete(Messages.CookingStand_SlotComplete, playerNetwork.Network.NetworkIDManager, playerNetwork.steamID, this, GetIndexOfCookingSlot(slot)), Target.Other, EP2PSend.k_EP2PSendReliable, NetworkChannel.Channel_Game);
        }
    }

    /// <summary>
    /// Returns the first free slot in array order, or null.
    /// </summary>
    private CookingSlot GetEmptyCookingSlot()
    {
        foreach (CookingSlot slot in cookingSlots)
        {
            if (!slot.IsBusy)
                return slot;
        }
        return null;
    }

    /// <summary>
    /// True while any slot holds an item that has not finished; this condition keeps the energy
    /// source running in Update.
    /// </summary>
    private bool RawItemIsOnSlot()
    {
        foreach (CookingSlot c in this.cookingSlots)
        {
            if (c.IsBusy && !c.IsComplete)
            {
                return true;
            }
        }
        return false;
    }

    //// Serialization
    public override RGD Serialize_Save()
    {
        // Save data and block-creation data use the same cooking-stand record type.
        return new RGD_CookingStand(RGDType.Block_CookingStand, this);
    }

    public override RGD_Block GetBlockCreationData()
    {
        return new RGD_CookingStand(RGDType.Block_CookingStand, this);
    }

    /// <summary>
    /// Runs while the stand is under the cursor and picks one action in this order: collect a
    /// finished slot under the cursor, insert the selected hotbar item, add fuel, or show a notice
    /// that a multi-slot item does not fit. No menu may be open and the player must be within use
    /// distance first.
    /// </summary>
    public void OnIsRayed()
    {
        if (CanvasHelper.ActiveMenu != MenuType.None || !Helper.LocalPlayerIsWithinDistance(transform.position, Player.UseDistance))
        {
            displayTextManager.HideDisplayTexts();
            return;
        }

        // If the player was not available yet, it is fetched and this frame's prompt is skipped.
        if (this.playerNetwork == null)
        {
            this.playerNetwork = ComponentManager<Network_Player>.Value;
            return;
        }

        RaycastHit raycastHit;
        // Only a ray that hits one of this stand's own finished slots on the item layer leads to
        // collecting; any other hit falls through to the insert prompt.
        if (Helper.HitAtCursor(out raycastHit, Player.UseDistance, LayerMasks.MASK_Item))
        {
            CookingSlot cookingSlot = raycastHit.transform.GetComponent<CookingSlot>();
            if (CookingSlotIsOurs(cookingSlot) && cookingSlot != null && cookingSlot.IsBusy && cookingSlot.IsComplete)
            {
                CheckForCollecting(cookingSlot);
                return;
            }
        }

        ItemInstance itemInstance = playerNetwork.Inventory.GetSelectedHotbarItem();
        CookingSlot[] cookingSlotArray = itemInstance != null ? GetCookingSlotsForItem(itemInstance.baseItem) : null;

        // While PlayerItemManager.IsBusy is true, the insert prompt is skipped and the fuel branch
        // below is checked instead.
        if (cookingSlotArray != null && !PlayerItemManager.IsBusy)
        {
            displayTextManager.ShowText(Helper.GetTerm("Game/PlaceItem"), MyInput.Keybinds["Interact"].MainKey, 0);

            if (MyInput.GetButtonDown("Interact"))
            {
                Message_CookingStand_Insert message = new Message_CookingStand_Insert(Messages.CookingStand_InsertItem, playerNetwork.Network.NetworkIDManager, playerNetwork.steamID, this, itemInstance.baseItem, cookingSlotArray);
                displayTextManager.HideDisplayTexts();
                if (Raft_Network.IsHost)
                {
                    playerNetwork.Network.RPC(message, Target.Other, EP2PSend.k_EP2PSendReliable, NetworkChannel.Channel_Game);
                    InsertItem(itemInstance.baseItem, cookingSlotArray, playerNetwork);
                }
                else
                {
                    // The client's message goes out with emptySlotIndexes set to null, so it
                    // carries no slot choice to the host.
                    message.emptySlotIndexes = null;
                    playerNetwork.Network.SendP2P(playerNetwork.Network.HostID, message, EP2PSend.k_EP2PSendReliable, NetworkChannel.Channel_Game);
                }
            }
        }
        else
        {
            // The fuel prompt appears only when this stand uses fuel, the player carries at least
            // one fuel item and the fuel is not full; each press adds exactly one.
            if(fuel != null && playerNetwork.Inventory.GetItemCount(fuel.fuelItem) > 0 && !fuel.HasMaxFuel())
            {
                LocalizationParameters.itemX = fuel.fuelItem.settings_Inventory.DisplayName;
                displayTextManager.ShowText(Helper.GetTerm("Game/PlaceItemX"), MyInput.Keybinds["Interact"].MainKey, 0);

                if (MyInput.GetButtonDown("Interact"))
                {
                    displayTextManager.HideDisplayTexts();

                    Message_CookingStand_IncrementFuel message = new Message_CookingStand_IncrementFuel(Messages.CookingStand_IncrementFuel, playerNetwork.Network.NetworkIDManager, this.playerNetwork.steamID, this, 1);
                    if (Raft_Network.IsHost)
                    {
                        playerNetwork.Network.RPC(message, Target.Other, EP2PSend.k_EP2PSendReliable, NetworkChannel.Channel_Game);
                        IncrementFuel(message.incrementAmount, playerNetwork);
                    }
                    else
                    {
                        playerNetwork.Network.SendP2P(playerNetwork.Network.HostID, message, EP2PSend.k_EP2PSendReliable, NetworkChannel.Channel_Game);
                    }
                }
            }
            else
            {
                // When neither inserting nor fueling applies and the held item needs several
                // slots, the too-big notice is shown instead of hiding the text.
                if (itemInstance != null && itemInstance.baseItem != null && itemInstance.baseItem.settings_cookable.CookingSlotsRequired > 1)
                {
                    displayTextManager.ShowText(Helper.GetTerm("Game/CookingToBig", false), 0, true, 0);
                    return;
                }

                displayTextManager.HideDisplayTexts();
            }

        }
    }

    public void OnRayEnter()
    {

    }

    public void OnRayExit()
    {
        displayTextManager.HideDisplayTexts();
    }
}
