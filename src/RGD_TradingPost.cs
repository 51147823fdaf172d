/*
 * Saves the stock count of each item a trading post sells, with each item identified by its unique
 * index. The nested RGD_TradingPostItem pairs an item index with a stock count, and the whole
 * array is serialized as one "Items" entry. Restore resets the live post's items and then copies
 * the saved stock back by matching each item's unique index.
 */
using Sirenix.Serialization;
using System;
using System.Runtime.Serialization;

#pragma warning disable 649
[Serializable]
public class RGD_TradingPost : SerializableBehaviour
{
    [Serializable]
    public class RGD_TradingPostItem
    {
        public int uniqueItemIndex;
        public int stock;

        public RGD_TradingPostItem(int uniqueItemIndex, int stock)
        {
            this.uniqueItemIndex = uniqueItemIndex;
            this.stock = stock;
        }
    }

    public RGD_TradingPostItem[] items;

    public RGD_TradingPost(TradingPost tradingPost)
    {
        // The array holds one entry per buyable item, in the same order as buyableItems.
        items = new RGD_TradingPostItem[tradingPost.buyableItems.Count];
        for (int i = 0; i < items.Length; i++)
        {
            items[i] = new RGD_TradingPostItem(tradingPost.buyableItems[i].reward.item.UniqueIndex, tradingPost.buyableItems[i].stock);
        }
    }

    /// <summary>
    /// Does nothing if the post or the saved array is null.
    /// </summary>
    public void Restore(TradingPost tradingPost)
    {
        if (tradingPost != null && items != null)
        {
            // Resets the live items first. Buyable items with no saved record keep whatever the
            // reset gives them.
            tradingPost.ResetItemsForSale();

            foreach (var i in items)
            {
                if (i != null)
                {
                    // This is a linear search per saved record. A saved index with no matching
                    // buyable item is ignored, and if two records share an index, the later one
                    // wins.
                    foreach (var item in tradingPost.buyableItems)
                    {
                        if (item.reward.item.UniqueIndex == i.uniqueItemIndex)
                        {
                            item.stock = i.stock;
                            // Only the first buyable item with a matching index has its stock
                            // updated.
                            break;
                        }
                    }
                }
            }
        }
    }

    #region Serialization Overrides

    public override void GetObjectData(SerializationInfo info, StreamingContext sc)
    {
        base.GetObjectData(info, sc);
        info.AddValue("Items", items);
    }
    public RGD_TradingPost(SerializationInfo info, StreamingContext sc) : base(info, sc)
    {
        SerializationInfoEnumerator sie = info.GetEnumerator();

        while (sie.MoveNext())
        {
            SerializationEntry e = sie.Current;

            switch (e.Name)
            {
                case "Items":
                    items = (RGD_TradingPostItem[])e.Value;
                    break;
            }
        }
    }

    protected override void SetDefaults(StreamingContext sc)
    {
        base.SetDefaults(sc);
        items = null;
    }
    #endregion
}
