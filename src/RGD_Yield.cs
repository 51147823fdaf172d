/*
 * Saves one yield entry as an item index and an amount and reads them back by key.
 */
using System.Runtime.Serialization;

[System.Serializable]
public class RGD_Yield : SerializableBehaviour
{
    public int uniqueItemIndex;
    public int amount;

    public RGD_Yield(Cost cost)
    {
        // A null cost leaves both fields at zero.
        if (cost == null)
            return;
        
        // -1 marks a cost without an item, the same value SetDefaults assigns.
        uniqueItemIndex = cost.item == null ? -1 : cost.item.UniqueIndex;
        amount = cost.amount;
    }
    
    public override void GetObjectData(SerializationInfo info, StreamingContext sc)
    {
        base.GetObjectData(info, sc);
        info.AddValue("ItemIndex", uniqueItemIndex);
        info.AddValue("Amount", amount);
    }
    
    public RGD_Yield(SerializationInfo info, StreamingContext sc) : base(info, sc)
    {
        // Entries are matched by name and unknown names are ignored, so their order in the stream
        // does not matter.
        SerializationInfoEnumerator enumerator = info.GetEnumerator();
        while (enumerator.MoveNext())
        {
            SerializationEntry entry = enumerator.Current;
            switch (entry.Name)
            {
                case "ItemIndex":
                    uniqueItemIndex = (int) entry.Value;
                    break;
                case "Amount":
                    amount = (int) entry.Value;
                    break;
                default:
                    break;
            }
        }
    }
    
    protected override void SetDefaults(StreamingContext sc)
    {
        base.SetDefaults(sc);
        uniqueItemIndex = -1;
        amount = 0;
    }
}
