/*
 * Captures a cooking table's state (object index, cook timer, portions, current recipe and the
 * occupied slots) in a serializable record, and rebuilds that record from SerializationInfo by
 * entry name. Subclasses for specific tables add their own keys on top of the ones written here.
 * Each key written in GetObjectData is read back under the same name in the deserialization
 * constructor.
 */
using System.Runtime.Serialization;

[System.Serializable]
public class RGD_CookingPot : SerializableBehaviour
{
    public RGD_CookingPot_Slot[] rgdSlots;

    public uint cookingPotObjectIndex;
    
    public float cookTimer;
    
    public uint portions;

    public int recipeIndex;

    /// <summary>
    /// Only slots holding an item are kept, so rgdSlots can be shorter than the table's slot array,
    /// and each entry carries its own slot index. Example: three slots with items in slots 0 and 2
    /// give a two-entry array. No slots at all gives null, while slots that are all empty give an
    /// empty array.
    /// </summary>
    public RGD_CookingPot(CookingTable cookingPot)
    {
        cookingPotObjectIndex = cookingPot.ObjectIndex;
        cookTimer = cookingPot.CookTimer;
        portions = cookingPot.Portions;
        // -1 stands for no current recipe, the same value SetDefaults assigns.
        recipeIndex = cookingPot.CurrentRecipe ? (int) cookingPot.CurrentRecipe.RecipeIndex : -1;
        if (cookingPot.Slots == null || cookingPot.Slots.Length == 0)
        {
            rgdSlots = null;
            return;
        }
        
        System.Collections.Generic.List<RGD_CookingPot_Slot> tempSlots = new System.Collections.Generic.List<RGD_CookingPot_Slot>();

        for (int i = 0; i < cookingPot.Slots.Length; i++)
        {
            if (cookingPot.Slots[i].CurrentItem != null)
            {
                tempSlots.Add(new RGD_CookingPot_Slot(cookingPot.Slots[i]));
            }
        }

        rgdSlots = tempSlots.ToArray();
    }
    
    public override void GetObjectData(SerializationInfo info, StreamingContext sc)
    {
        base.GetObjectData(info, sc);
        info.AddValue("CookingPotObjectIndex", cookingPotObjectIndex);
        info.AddValue("CookTimer", cookTimer);
        info.AddValue("Portions", portions);
        info.AddValue("RecipeIndex", recipeIndex);
        info.AddValue("Slots", rgdSlots);
    }

    public RGD_CookingPot(SerializationInfo info, StreamingContext sc) : base(info, sc)
    {
        // Entries are matched by name, so their order in the stream does not matter and unknown
        // names are skipped.
        SerializationInfoEnumerator enumerator = info.GetEnumerator();
        while (enumerator.MoveNext())
        {
            SerializationEntry entry = enumerator.Current;
            switch (entry.Name)
            {
                case "CookingPotObjectIndex":
                    cookingPotObjectIndex = Helper.ObjToValue<uint>(entry.Value);
                    break;
                case "CookTimer":
                    cookTimer = Helper.ObjToValue<float>(entry.Value);
                    break;
                case "Portions":
                    portions = Helper.ObjToValue<uint>(entry.Value);
                    break;
                case "RecipeIndex":
                    recipeIndex = Helper.ObjToValue<int>(entry.Value);
                    break;
                case "Slots":
                    rgdSlots = (RGD_CookingPot_Slot[]) entry.Value;
                    break;
                default:
                    break;
            }
        }
    }
    
    protected override void SetDefaults(StreamingContext sc)
    {
        base.SetDefaults(sc);
        cookingPotObjectIndex = 0;
        cookTimer = 0f;
        portions = 0;
        recipeIndex = -1;
        rgdSlots = null;
    }
}
