/*
 * Records which purchase button a VendingMachine component last used and hands that index back to
 * the machine on restore. The value -1 is used when the item has no VendingMachine at save time
 * and as the default. The index is stored under the key "LastBIndex".
 */
using System;
using System.Runtime.Serialization;

[Serializable]
public class RGD_LandmarkItem_VendingMachine : RGD_LandmarkItem
{
    /// <summary>
    /// -1 is the value used when no button index was read.
    /// </summary>
    public int lastPurchaseButtonIndex = -1;

    public RGD_LandmarkItem_VendingMachine(LandmarkItem item) : base(item)
    {
        VendingMachine vendingMachine = item.GetComponent<VendingMachine>();

        if (vendingMachine != null)
        {
            // Read once at construction; later purchases do not change this record.
            this.lastPurchaseButtonIndex = vendingMachine.LatestPurchaseButtonIndex;
        }
        else
        {
            this.lastPurchaseButtonIndex = -1;
        }
    }

    public override void RestoreLandmarkItem(LandmarkItem landmarkItem)
    {
        base.RestoreLandmarkItem(landmarkItem);

        VendingMachine vendingMachine = landmarkItem.GetComponent<VendingMachine>();

        // Items without a VendingMachine only get the base restore.
        if (vendingMachine != null)
        {
            // The machine reads lastPurchaseButtonIndex from this record.
            vendingMachine.RestoreVendingMachine(this);
        }
    }

    public override void GetObjectData(SerializationInfo info, StreamingContext sc)
    {
        base.GetObjectData(info, sc);

        info.AddValue("LastBIndex", this.lastPurchaseButtonIndex);
    }

    public RGD_LandmarkItem_VendingMachine(SerializationInfo info, StreamingContext sc) : base(info, sc)
    {
        SerializationInfoEnumerator sie = info.GetEnumerator();
        while (sie.MoveNext())
        {
            SerializationEntry entry = sie.Current;
            switch (entry.Name)
            {
                case "LastBIndex":
                    // A direct unboxing cast, so the stored value has to be an int.
                    this.lastPurchaseButtonIndex = (int)entry.Value;
                    break;
            }
        }
    }

    protected override void SetDefaults(StreamingContext sc)
    {
        base.SetDefaults(sc);

        this.lastPurchaseButtonIndex = -1;
    }
}
