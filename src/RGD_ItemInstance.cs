/*
 * Snapshot of an ItemInstance as its item index, amount, uses and exclusive string.
 * GetRealInstance turns the snapshot back into a new ItemInstance. The item is kept only as its
 * unique index and is looked up again through ItemManager when rebuilt, and an index of -1 stands
 * for "no item".
 */
using System;
using System.Runtime.Serialization;
using UnityEngine;

[System.Serializable]
public class RGD_ItemInstance : SerializableBehaviour
{
    public int itemIndex;
    public int amount;
    public int uses;
    public string exclusiveString;

    public RGD_ItemInstance(ItemInstance instance)
    {
        this.itemIndex = instance.UniqueIndex;
        this.amount = instance.Amount;
        this.uses = instance.Uses;
        this.exclusiveString = instance.exclusiveString;
    }

    public ItemInstance GetRealInstance()
    {
        // -1 is the SetDefaults value, so a record read without an "ItemIndex" entry rebuilds to
        // null instead of an instance.
        if(itemIndex != -1)
        {
            // The base item is resolved from the index at the time of this call, so the result
            // depends on what ItemManager has registered under that index then.
            return new ItemInstance(
                itemBase: ItemManager.GetItemByIndex(itemIndex), 
                amount: this.amount, 
                uses: this.uses,
                exclusiveString: this.exclusiveString);
        }
        else
        {
            return null;
        }
    }

    #region SerializationID 0
    public override void GetObjectData(SerializationInfo info, StreamingContext sc)
    {
        base.GetObjectData(info, sc);
        info.AddValue("ItemIndex", itemIndex);
        info.AddValue("Amount", amount);
        info.AddValue("Uses", uses);
        info.AddValue("ExclusiveString", exclusiveString);
    }

    public RGD_ItemInstance(SerializationInfo info, StreamingContext sc) : base(info, sc)
    {
        SerializationInfoEnumerator info2 = info.GetEnumerator();
        while (info2.MoveNext())
        {
            SerializationEntry current = info2.Current;
            string name = current.Name;
            switch (name)
            {
                case "ItemIndex":
                    // Direct unboxing casts require each stored value to be a boxed int (or a
                    // string for ExclusiveString); any other boxed type throws.
                    itemIndex = (int)current.Value;
                    break;
                case "Amount":
                    amount = (int)current.Value;
                    break;
                case "Uses":
                    uses = (int)current.Value;
                    break;
                case "ExclusiveString":
                    exclusiveString = (string)current.Value;
                    break;
            }
        }
    }
    #endregion

    protected override void SetDefaults(StreamingContext sc)
    {
        base.SetDefaults(sc);
        itemIndex = -1;
        amount = 0;
        // A record without these keys restores with one use and the string "NONE", not zero and
        // null.
        uses = 1;
        exclusiveString = "NONE";
    }
}
