/*
 * A UI inventory slot that keeps its own item stack, keeps an icon, a count label and a uses bar
 * in step with that stack, and passes pointer events to the inventory that owns it. Each method
 * that changes the stack ends in RefreshComponents, so the visuals always follow the state.
 * InitializeEventListeners must run before any pointer event or consumption, because the handlers
 * and IncrementUses call into the stored inventory. Consumption goes through IncrementUses: it
 * spends uses within one item, then takes one item off the stack and may swap in a follow-up item.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Events;
using UnityEngine.UI;

public class Slot : MonoBehaviour, IPointerExitHandler, IPointerEnterHandler, IPointerDownHandler, IPointerUpHandler
{
    public SlotType slotType = SlotType.Normal;


    public bool active = true;
    public ItemInstance itemInstance;
    public bool locked;
    public Image imageComponent;
    public Text textComponent;

    public Slider sliderComponent;
    public Image sliderFillComponent;

    [HideInInspector]
    public RectTransform rectTransform;


    public bool IsEmpty
    {
        get
        {
            // Uses the same test as ValidInstance, so a non-null instance that reports itself
            // invalid also counts as empty.
            return itemInstance == null || !itemInstance.Valid;
        }
    }

    protected virtual void Awake()
    {
        rectTransform = GetComponent<RectTransform>();
    }

    /// <summary>
    /// Set only by InitializeEventListeners. The pointer handlers and the hotbar refresh in
    /// IncrementUses both read it.
    /// </summary>
    private Inventory inventory;

    public void InitializeEventListeners(Inventory inventory)
    {
        this.inventory = inventory;
    }

    protected virtual void Start()
    {

        RefreshComponents();
    }

    private void OnEnable()
    {
        //if we are empty, we should not be able to see the bar.
        if (sliderComponent != null && sliderComponent.gameObject.activeInHierarchy && IsEmpty)
        {
            // Hides the bar as soon as the slot is enabled. Until RefreshComponents runs in Start,
            // an empty slot could otherwise show a leftover bar.
            sliderComponent.gameObject.SetActive(false);
        }
    }


    /// <summary>
    /// Sets an items instance, I.E if it has a custom number of uses, or specific name if it differs from the base. Make a copy
    /// </summary>
    /// <param name="newInstance"></param>
    public virtual void SetItem(ItemInstance newInstance)
    {
        if (newInstance != null)
        {
            // Stores a clone instead of the caller's reference, so later changes to Amount or Uses
            // here stay on this slot's own copy.
            itemInstance = newInstance.Clone();
        }
        else
        {
            itemInstance = null;
        }
        RefreshComponents();
    }

    /// <summary>
    /// instead of handing it an item instance where we choose properties, here we just hand it an item, and it knows to use the item's
    /// root values as it's default instance. 
    /// </summary>
    /// <param name="newItem"></param>
    /// <param name="amount"></param>
    public virtual void SetItem(Item_Base newItem, int amount)
    {
        if (newItem != null)
        {
            // A fresh instance always starts at the item's full MaxUses.
            itemInstance = new ItemInstance(newItem, amount, newItem.MaxUses, "");
        }
        else
        {
            itemInstance = null;
        }
        RefreshComponents();
    }

    public void AddItem(Item_Base newItem, int amount = 1)
    {
        // An empty slot starts a new stack. A matching UniqueIndex grows the stack, with no check
        // against StackSize. A different item changes nothing, though the slot still refreshes.
        if (!ValidInstance(itemInstance))
        {
            itemInstance = new ItemInstance(newItem, amount, newItem.MaxUses, "");
        }
        else if (itemInstance.UniqueIndex == newItem.UniqueIndex)
        {
            itemInstance.Amount += amount;
        }
        RefreshComponents();
    }

    /// <summary>
    /// removes amount items, if the amount is 0 or negative, the item is reset, otherwise, we just remove that 
    /// amount.
    /// </summary>
    /// <param name="amount"></param>
    public void RemoveItem(int amount)
    {
        if (IsEmpty)
        {
            return;
        }

        // For example, Amount 3 and RemoveItem(5) leave -2, so the slot is cleared. An amount of 0
        // leaves the count unchanged and only refreshes.
        itemInstance.Amount -= amount;
        if (itemInstance.Amount <= 0)
        {
            SetItem(null);
        }
        else
        {
            RefreshComponents();
        }

    }

    public void SetUses(int numberOfUses)
    {
        if (IsEmpty)
        {
            return;
        }

        // Turns an absolute target into a delta. For example, Uses 4 and a target of 10 give +6,
        // which IncrementUses drops when HasMaxUses is true.
        int diff = numberOfUses - itemInstance.Uses;
        IncrementUses(diff);
    }

    /// <summary>
    /// Subtracts total uses of a ranged weapon, if it reaches zero, we simply
    /// reset to the max ammo.
    /// </summary>
    /// <param name="amountOfUsesToAdd"></param>
    public void IncrementUses(int amountOfUsesToAdd, bool addItemAfterUseToInventory = true)
    {
        if (IsEmpty)
        {
            return;
        }

        //cant be adding uses to a max uses value, unless we want to set it
        if (itemInstance.HasMaxUses && amountOfUsesToAdd > 0)
        {
            return;
        }


        // Worked case: Uses 1, Amount 3, IncrementUses(-1). Uses falls to 0, Amount falls to 2,
        // and uses reset to the maximum for the next item in the stack.
        itemInstance.Uses += amountOfUsesToAdd;
        //if we have a stackable ammo, we must subtract from amount, and reset the uses.
        if (itemInstance.Uses <= 0 && itemInstance.Amount > 0)
        {
            // Exactly one item is taken off the stack each time the uses reach zero or less.
            itemInstance.Amount -= 1;
            if (itemInstance.Amount >= 1)
            {

                //set number of uses back to max, for a new ammunition starting point.
                itemInstance.SetUsesToMax();


                //Because the slot is a stack, and it's empty, we need to add the next itemAfterUse to the slot
                Cost item = itemInstance.settings_consumeable.ItemAfterUse;
                if (addItemAfterUseToInventory && item.item != null)
                {
                    // The rest of the stack stays; the follow-up item goes into the inventory.
                    inventory.AddItem(item.item.UniqueName, item.amount);
                }
            }
            else
            {
                //item is now empty. if there is an empty use, we must replace that, other wise, set ammo slot to empty
                Cost item = itemInstance.settings_consumeable.ItemAfterUse;
                if (addItemAfterUseToInventory && item.item != null)
                {
                    SetItem(item.item, item.amount);
                }
                else
                {
                    // With no follow-up item, or when the caller turns it off, the slot becomes
                    // empty.
                    SetItem(null);
                }

                //if we are in the hotbar, we must also refresh and set the currently selected item
                if (inventory is PlayerInventory)
                {
                    (inventory as PlayerInventory).hotbar.ReselectCurrentSlot();
                }

            }
        }
        RefreshComponents();
    }

    public int GetMaxStackUses()
    {
        if (IsEmpty)
        {
            return 0;
        }
        // The total uses a full stack holds. For example, StackSize 10 and MaxUses 5 give 50.
        return itemInstance.baseItem.settings_Inventory.StackSize * itemInstance.baseItem.MaxUses;
    }

    public int GetCurrentTotalUses()
    {
        if (IsEmpty)
        {
            return 0;
        }
        //remaining uses + (remaining ammo * uses) 
        int total = itemInstance.Uses + ((itemInstance.Amount - 1) * itemInstance.baseItem.MaxUses);
        return total;
    }


    public bool StackIsFull()
    {
        if (IsEmpty)
        {
            return false;
        }
        // An item that cannot stack fills the slot as soon as the slot holds it.
        if (!itemInstance.settings_Inventory.Stackable)
        {
            return true;
        }
        else
        {
            if (itemInstance.Amount >= itemInstance.settings_Inventory.StackSize)
            {
                return true;
            }
        }
        return false;
    }

    public void RefreshComponents()
    {
        if (imageComponent != null)
        {
            if (IsEmpty)
            {
                imageComponent.sprite = null;
            }
            else
            {
                imageComponent.sprite = itemInstance.settings_Inventory.Sprite;
            }
            // Turns the Image off when there is no sprite, because Unity UI would otherwise draw a
            // plain rectangle.
            imageComponent.enabled = imageComponent.sprite != null;
        }


        //if we are empty, we must set the number to an empty string
        if (!IsEmpty && itemInstance.Amount > 1)
        {
            textComponent.text = itemInstance.Amount.ToString();
        }
        else
        {
            textComponent.text = string.Empty;
        }

        //number slider
        if (sliderComponent != null)
        {
            // The bar appears only for items with more than one use.
            if (IsEmpty || itemInstance.baseItem.MaxUses <= 1)
            {
                sliderComponent.gameObject.SetActiveSafe(false);
            }
            else
            {
                sliderComponent.gameObject.SetActiveSafe(true);
                sliderComponent.value = itemInstance.NormalizedUses;
                // The bar colour comes from the item's gradient, sampled at the same fraction the
                // slider shows.
                sliderFillComponent.color = itemInstance.baseItem.BarGradient.Evaluate(sliderComponent.value);
            }
        }
    }

    public void Reset()
    {
        // Unity also calls a public Reset on a MonoBehaviour in the editor when the component is
        // added or reset, which empties the slot there as well.
        SetItem(null);
        RefreshComponents();
    }


    public Item_Base GetItemBase()
    {
        if (!ValidInstance(itemInstance))
            return null;

        return itemInstance.baseItem;
    }

    public bool HasValidItemInstance()
    {
        return ValidInstance(itemInstance);
    }

    protected bool ValidInstance(ItemInstance instance)
    {
        if (instance == null || !instance.Valid)
        {
            return false;
        }
        return true;
    }
    public void OnPointerExit(PointerEventData eventData)
    {
        //send info to inventory that we are no longer hovering this button.
        inventory.HoverExit(this, eventData);
    }

    public void OnPointerEnter(PointerEventData eventData)
    {
        inventory.HoverEnter(this, eventData);
    }

    public void OnPointerDown(PointerEventData eventData)
    {
        // A locked slot ignores presses and releases, but hover events still reach the inventory.
        if (locked)
        {
            return;
        }

        // Holding left shift on press sends the slot to ShiftMoveItem instead of MoveItem.
        if (!Input.GetKey(KeyCode.LeftShift))
        {
            inventory.MoveItem(this, eventData);
        }
        else
        {
            inventory.ShiftMoveItem(this, eventData);
        }
    }

    public void OnPointerUp(PointerEventData eventData)
    {
        if (locked)
        {
            return;
        }
        //reset the move item slots. If we are left clicking a slot, we have to move only once. 
        if (!Input.GetKey(KeyCode.LeftShift))
        {
            // Without shift, MoveItem runs on both press and release. ResetMoveSlots always runs
            // afterwards, with or without shift.
            inventory.MoveItem(this, eventData);
        }
        inventory.ResetMoveSlots();
    }

}
