/*
 * Tracks one cooking position. StartCooking puts an item in the slot, UpdateSlot adds frame time
 * each frame until the item's CookingTime scaled by cookTimeMultiplier is reached, and OnComplete
 * then shows the cooked model and turns the colliders on; ResetSlot empties it again. An item can
 * fill several slots. The slot that StartCooking is called on keeps the array and drives timing,
 * while entries from index 1 on are linked to it through connectedSlot and follow it on completion
 * and reset.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using FMODUnity;

public class CookingSlot : MonoBehaviour
{
    /// <summary>
    /// called whenever cook state changes
    /// </summary>
    public delegate void OnCookingSlotChanged(CookingSlot slot);
    public event OnCookingSlotChanged OnChangeEvent;
    /// <summary>
    /// Raised on start, reset and every raw or cooked model change, while OnChangeEvent fires only
    /// when cooking completes.
    /// </summary>
    public Action<CookingSlot> OnSlotModified;
    #region Private Fields

    #region Serializable
    
    [SerializeField]
    private List<CookItemConnection> itemConnections = new List<CookItemConnection>();
    
    /// <summary>
    /// Scales the cooking time of every item in this slot; a 30 s item at 1.5 takes 45 s.
    /// </summary>
    [SerializeField]
    private float cookTimeMultiplier = 1f;

    [FMODUnity.EventRef]
    [SerializeField]
    private string eventRef_placeItem = string.Empty;

    #endregion

    private Item_Base currentItem;

    private bool complete;

    private float cookTimer;

    private Collider[] colliders;

    #endregion

    #region Public Fields

    /// <summary>
    /// Non-null only on the driving slot while cooking. Secondary and idle slots keep it null,
    /// which makes UpdateSlot skip them and stops OnComplete from cascading out of them.
    /// </summary>
    public CookingSlot[] activeCookingSlots;

    /// <summary>
    /// Set on a secondary slot to the slot driving it; a non-null value makes FakeSlot, and so
    /// IsBusy, true.
    /// </summary>
    public CookingSlot connectedSlot;

    #endregion

    #region Accessors

    public bool IsComplete => complete;

    public bool IsBusy => currentItem != null || FakeSlot;

    public bool FakeSlot => connectedSlot != null;

    public float CookTimer => cookTimer;

    public Item_Base CurrentItem => currentItem;

    /// <summary>
    /// Needs an item in the slot. For a 30 s item, multiplier 1 and a timer of 12, it gives 18.
    /// </summary>
    public float CookingTimeLeft => CurrentItem.settings_cookable.CookingTime * cookTimeMultiplier - CookTimer;
    
    #endregion

    private void Awake()
    {
        colliders = GetComponents<Collider>();

        // Colliders stay off until OnComplete, so an empty or cooking slot has no active
        // colliders.
        SetColliderState(false);

        DisableItems();

        activeCookingSlots = null;
    }

    /// <summary>
    /// Editor-only labelling: each connection is named after its item's UniqueName so the list is
    /// readable in the inspector.
    /// </summary>
    private void OnValidate()
    {
        foreach (CookItemConnection connection in itemConnections)
        {
            if (connection.cookableItem != null)
            {
                connection.name = connection.cookableItem.UniqueName;
            }
            else
            {
                connection.name = "No cookable attached";
            }
        }
    }

    #region Public Methods

    #region State states

    public void UpdateSlot()
    {

        // Only a busy, unfinished driving slot advances; secondary slots are busy but have no
        // activeCookingSlots.
        if (!IsBusy || IsComplete || activeCookingSlots == null)
        {
            return;
        }

        cookTimer += Time.deltaTime;

        // With CookingTime 20 and multiplier 1.5, completion happens on the first frame the timer
        // reaches 30.
        if (cookTimer >= currentItem.settings_cookable.CookingTime * cookTimeMultiplier)
        {
            OnComplete();

            if (OnChangeEvent != null)
            {
                OnChangeEvent(this);
            }
        }

    }

    /// <summary>
    /// returns whether the passed item is cookable in this slot
    /// </summary>
    /// <param name="itemToCheck"></param>
    public bool CanCookItem(Item_Base itemToCheck)
    {
        foreach (CookItemConnection connection in itemConnections)
        {
            // Matches by UniqueIndex, whereas EnableRawItem and EnableCookedItem compare item
            // references.
            if (connection.cookableItem.UniqueIndex == itemToCheck.UniqueIndex)
            {
                return true;
            }
        }
        return false;
    }

    public void StartCooking(Item_Base cookableItem, CookingSlot[] emptySlots)
    {
        // The array is kept as given; the loop below links entries from index 1 on and skips this
        // slot if it appears there.
        activeCookingSlots = emptySlots;

        currentItem = cookableItem;
        EnableRawItem(cookableItem);

        for (int i = 1; i < activeCookingSlots.Length; i++)
        {
            CookingSlot slot = activeCookingSlots[i];
            if (slot != this)
            {
                // Secondary slots hold the same item but never get their own array, so only this
                // slot counts time.
                slot.currentItem = cookableItem;
                slot.connectedSlot = this;
            }
        }
        OnSlotModified?.Invoke(this);
    }

    public void ResetSlot()
    {
        if (activeCookingSlots != null)
        {
            // Resets the linked slots first. They have no array of their own, so each one clears
            // only itself.
            for (int i = 1; i < activeCookingSlots.Length; i++)
            {
                activeCookingSlots[i].ResetSlot();
            }
            activeCookingSlots = null;
        }

        connectedSlot = null;
        complete = false;
        currentItem = null;
        cookTimer = 0;

        SetColliderState(false);
        DisableItems();

        OnSlotModified?.Invoke(this);
    }

    public void ForceSetTimer(float newTimerValue)
    {
        cookTimer = newTimerValue;
        // Sets the timer outright and completes at once if the new value already reaches the
        // scaled cooking time, which lets a received timer value finish a slot immediately.
        if (currentItem != null && activeCookingSlots != null && CookTimer >= currentItem.settings_cookable.CookingTime * cookTimeMultiplier)
        {
            OnComplete(); 
            if (OnChangeEvent != null)
            {
                OnChangeEvent(this);
            }
        }
    }

    /// <summary>
    /// call to increment/decrement timer by amount in seconds
    /// </summary>
    /// <param name="amount"></param>
    public void IncrementTimer(float amount)
    {
        // Does not check for completion; the next UpdateSlot call compares the timer to the scaled
        // cooking time.
        cookTimer += amount;
    }

    public void EnableRawItem(Item_Base cookableItem)
    {
        foreach(CookItemConnection connection in itemConnections)
        {
            // Only the first connection for this item is shown, and the loop stops there.
            if(connection.cookableItem == cookableItem)
            {
                connection.SetRawState(true);
                connection.SetCookedState(false);
                break;
            }
        }
        OnSlotModified?.Invoke(this);
    }

    public void EnableCookedItem(Item_Base cookableItem)
    {
        foreach (CookItemConnection connection in itemConnections)
        {
            if (connection.cookableItem == cookableItem)
            {
                connection.SetRawState(false);
                connection.SetCookedState(true);
                break;
            }
        }
        OnSlotModified?.Invoke(this);
    }

    /// <summary>
    /// Every slot is marked complete and gets colliders. Only the driving slot, the one with an
    /// array, swaps in the cooked model and completes its linked slots from index 1 on.
    /// </summary>
    public void OnComplete()
    {
        complete = true;

        SetColliderState(true);
        
        if (activeCookingSlots != null)
        {
            EnableCookedItem(currentItem);

            for (int i = 1; i < activeCookingSlots.Length; i++)
            {
                activeCookingSlots[i].OnComplete();
            }
        }

        
    }

    /// <summary>
    /// Hides both raw and cooked models of every connection.
    /// </summary>
    private void DisableItems()
    {
        foreach(CookItemConnection connection in itemConnections)
        {
            connection.SetRawState(false);
            connection.SetCookedState(false);
        }
    }

    private void SetColliderState(bool enabled)
    {
        foreach (Collider collider in colliders)
        {
            collider.enabled = enabled;
        }
    }
    #endregion

    #endregion
}
