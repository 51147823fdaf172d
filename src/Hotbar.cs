using System;
using UnityEngine;
using UnityEngine.UI;

public class Hotbar : MonoBehaviour
{
    public RectTransform hotbarSelectionTransform;
    public RectTransform hotslotBackground;
    public RectTransform hotslotParent;
    /// <summary>
    /// Player network instance. Needed instead of singleton, as multiple hotbars are created in coop, and hotbar is also used in stash.
    /// </summary>
    [HideInInspector]
    public Network_Player playerNetwork;

    /// <summary>
    /// Index of the currently selected hotbar
    /// </summary>
    private int slotIndex = 0;
    /// <summary>
    /// Settings to allow player to change holding hotbar update hotbar item with key codes
    /// </summary>
    private string[] hotbarKeys;
    /// <summary>
    /// The previous item the player has equiped.
    /// Used when trying to equip the exact same item, which then hotbar unequips the item.
    /// The item could still be equipped, so we need to call select again to re-equip the item.
    /// </summary>
    private Item_Base previousHotSlotItem;

    //
    // Unity event overrides
    //
    private void Awake()
    {
        Raft_Network.OnPlayerInitialized += OnPlayerInitialize;
    }

    public void Start()
    {
        hotbarKeys = new string[]
        {
            "Hotbar0","Hotbar1","Hotbar2","Hotbar3","Hotbar4","Hotbar5","Hotbar6","Hotbar7","Hotbar8","Hotbar9",
        };
    }

    private void Update()
    {
        // ignore local player checks when stash is open, only needed during gameplay. 
        if (playerNetwork == null || !playerNetwork.IsLocalPlayer)
            return;

        HandleHotbarSelection();
    }

    private void OnDestroy()
    {
        Raft_Network.OnPlayerInitialized -= OnPlayerInitialize;
    }

    /// <summary>
    /// Player initialization callback, needed to assure hotbar is set up and player slot can be selected
    /// </summary>
    /// <param name="player"></param>
    private void OnPlayerInitialize(Network_Player player)
    {
        if (player.IsLocalPlayer)
        {
            playerNetwork = player;
            hotbarSelectionTransform.sizeDelta = playerNetwork.Inventory.gridLayoutGroup.cellSize;
        }
    }

    /// <summary>
    /// Function to select a hotslot on the local player
    /// </summary>
    /// <param name="slot"></param>
    public void SelectHotslot(Slot slot)
    {
        // ignore when not local player
        if (!playerNetwork.IsLocalPlayer)
            return;

        // if slot isn't null, assign hotbarSelectionTransform local position
        if (slot != null)
        {
            hotbarSelectionTransform.localPosition = slot.rectTransform.localPosition;
        }

        // if the slot is null, empty, or has an unusable item, select no item
        if (slot == null || slot.IsEmpty)
        {
            SelectItem(null);
            return;
        }

        // all conditions checked out, item is usable
        SelectItem(slot.itemInstance.baseItem);
    }

    /// <summary>
    /// Function to re-select the current hotslot 
    /// </summary>
    public void ReselectCurrentSlot()
    {
        // ignore when not local player
        if (!playerNetwork.IsLocalPlayer)
            return;

        Slot slot = playerNetwork.Inventory.GetSlot(slotIndex);
        SelectHotslot(slot);
    }

    /// <summary>
    /// Getter for selected slots index
    /// </summary>
    /// <returns></returns>
    public int GetSelectedSlotIndex()
    {
        return slotIndex;
    }

    /// <summary>
    /// Setter for slot index. Make sure only local player can set this.
    /// </summary>
    /// <param name="index"></param>
    public void SetSelectedSlotIndex(int index)
    {
        // ignore when not local player
        if (!playerNetwork.IsLocalPlayer)
            return;

        slotIndex = index;
    }

    /// <summary>
    /// Function to check if the supplied slot is the currently selected hotslot
    /// </summary>
    /// <param name="slot"></param>
    public bool IsSelectedHotSlot(Slot slot)
    {
        if (slot == null)
            return false;

        return playerNetwork.Inventory.GetSlot(slotIndex) == slot;
    }

    /// <summary>
    /// Function to check if the provided slot is in any hotslot
    /// </summary>
    /// <param name="slot"></param>
    /// <returns></returns>
    public bool ContainsSlot(Slot slot)
    {
        for (int i = 0; i < playerNetwork.Inventory.hotslotCount; i++)
        {
            if (playerNetwork.Inventory.allSlots[i] == slot)
                return true;
        }
        return false;
    }

    /// <summary>
    /// Look for player hotslot inputs
    /// </summary>
    private void HandleHotbarSelection()
    {
        // ignore when in menu
        if (CanvasHelper.ActiveMenu != MenuType.None)
            return;

        // ignore when local player is dead and when carrying other player
        if (playerNetwork.PlayerItemManager == null || Player.LocalPlayerIsDead || playerNetwork.RessurectComponent.IsCarrying)
           return;

        // ignore when player can't switch items
        if (!playerNetwork.PlayerItemManager.CanSwitch())
            return;

        // ignore during rotation editing
        if (playerNetwork.BlockCreator.IsRotating)
            return;

        // check for hotbar keys
        for (int i = 0; i < hotbarKeys.Length; i++)
        {
            if (MyInput.GetButtonDown(hotbarKeys[i]))
            {
                // update slot index and select new slot
                slotIndex = i;
                Slot slot = playerNetwork.Inventory.GetSlot(slotIndex);
                SelectHotslot(slot);
            }
        }

        // only select hotbar slots with scroll wheel if alt isn't held.
        if (!Input.GetKey(KeyCode.LeftAlt))
        {
            // update hotslot position with scroll wheel
            float wheelInput = Input.GetAxis("Mouse ScrollWheel");
            if (wheelInput > 0.0f)
            {
                slotIndex--;
            }
            else if (wheelInput < 0.0f)
            {
                slotIndex++;
            }

            // check if slot index should wrap
            if ((wheelInput > 0.0f || wheelInput < 0.0f))
            {
                int maxSlot = playerNetwork.Inventory.hotslotCount;
                if (slotIndex > maxSlot - 1)
                {
                    slotIndex = 0;
                }
                else if (slotIndex < 0)
                {
                    slotIndex = maxSlot - 1;
                }

                // get slot from inventory, and select that hotslot. 
                Slot slot = playerNetwork.Inventory.GetSlot(slotIndex);
                SelectHotslot(slot);
            }
        }

    }

    /// <summary>
    /// Function to assign the selected item to the usable item of the player
    /// </summary>
    /// <param name="item"></param>
    private void SelectItem(Item_Base item)
    {
        // this is triggered before the playerlistener is called, make sure playeritemmanager is found
        if (playerNetwork.PlayerItemManager == null)
            return;

        if (item == null || item.settings_usable.IsUsable() == false)
        {
            playerNetwork.PlayerItemManager.SelectUsable(null);
            return;
        }

        playerNetwork.PlayerItemManager.SelectUsable(item);
    }
}
