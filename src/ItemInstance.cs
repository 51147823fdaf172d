using System;
using UnityEngine;

[Serializable]
public class ItemInstance
{
    public int Amount { get { return amount; } set { amount = Mathf.Clamp(value, 0, int.MaxValue); } }
    private int amount;
    public Item_Base baseItem;

    [SerializeField]
    private int uses = 1;

    public float NormalizedUses { get { return (float)Uses / (float)BaseItemMaxUses; } } // the current amount of uses for this object, normalized to 0 - 1

    public int UsesInStack // returns the amount of uses, including extra items in stack
    {
        get
        {
            return Mathf.Clamp((Amount - 1), 0, int.MaxValue) * BaseItemMaxUses + Uses;
        }
    }

    public int Uses
    {
        get { return uses; }
        set { uses = Mathf.Clamp(value, 0, BaseItemMaxUses); }
    }

    public int BaseItemMaxUses
    {
        get
        {
            return baseItem != null ? baseItem.MaxUses : int.MaxValue;
        }
    }

    public bool HasMaxUses { get { return uses == BaseItemMaxUses; } }
    public bool Valid { get { return baseItem != null && !string.IsNullOrEmpty(uniqueName); } }
    public string UniqueName { get { return uniqueName; } private set { uniqueName = value; } }
    public int UniqueIndex { get { return uniqueIndex; } private set { uniqueIndex = value; } }
    string uniqueName;
    int uniqueIndex;



    public ItemInstance_Cookable settings_cookable;
    public ItemInstance_Consumeable settings_consumeable;
    public ItemInstance_Usable settings_usable;
    public ItemInstance_Inventory settings_Inventory;
    public ItemInstance_Buildable settings_buildable;
    public ItemInstance_Equipment settings_equipment;
    public ItemInstance_Recipe settings_recipe;
    public string exclusiveString;

    public ItemInstance()
    {
   
    }


    /// <summary>
    /// Creates a new ItemInstance, which saves variating information about items
    /// </summary>
    /// <param name="itemBase"> The configuration this item is an instance of</param>
    /// <param name="amount"> The amount of this item the stack represents</param>
    /// <param name="uses"> How many uses the first item in the stack has. All subsequent items have all uses of this baseItem aviable</param>
    /// <param name="exclusiveString"> A string meant to save extra information like custom names or similar.</param>
    public ItemInstance(Item_Base itemBase, int amount, int uses, string exclusiveString = "")
    {
        baseItem = itemBase;
        this.amount = amount;
        this.uses = uses;
        this.exclusiveString = exclusiveString;

        uniqueIndex = itemBase.UniqueIndex;
        uniqueName = itemBase.UniqueName;

        settings_cookable = itemBase.settings_cookable.Clone();
        settings_consumeable = itemBase.settings_consumeable.Clone();
        settings_usable = itemBase.settings_usable.Clone();
        settings_Inventory = itemBase.settings_Inventory.Clone();
        settings_buildable = itemBase.settings_buildable.Clone();
        settings_equipment = itemBase.settings_equipment.Clone();
        settings_recipe = itemBase.settings_recipe.Clone();
    }

    /// <summary>
    /// Returns a deep copy of this item
    /// </summary>
    public ItemInstance Clone()
    {
        return new ItemInstance()
        {
            baseItem = this.baseItem,
            Amount = this.Amount,
            Uses = this.Uses,

            uniqueIndex = this.uniqueIndex,
            uniqueName = this.uniqueName,
            exclusiveString = exclusiveString,


            settings_cookable = this.settings_cookable.Clone(),
            settings_consumeable = this.settings_consumeable.Clone(),
            settings_usable = this.settings_usable.Clone(),
            settings_Inventory = this.settings_Inventory.Clone(),
            settings_buildable = this.settings_buildable.Clone(),
            settings_equipment = this.settings_equipment.Clone(),
            settings_recipe = this.settings_recipe.Clone()
        };
    }


    /// <summary>
    /// Sets the Uses to the max.
    /// This is used for resetting usage on consumeable items, allowing them to function not kust as a consumeable
    /// but also to "refill water" for example
    /// </summary>
    public void SetUsesToMax()
    {
        Uses = BaseItemMaxUses;
    }
}
