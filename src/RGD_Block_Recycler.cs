/*
 * Wraps a recycler extractor's state in an RGD_Recycler, together with the base data of the Block
 * on the same object, stored under "Recycler". No RestoreBlock override is defined here, so this
 * class only carries the recycler data.
 */
using UnityEngine;
using System.Runtime.Serialization;

/// <summary>
/// Remember Get Data - Block_Recycler
/// </summary>
[System.Serializable]
public class RGD_Block_Recycler : RGD_Block
{
	public RGD_Recycler rgdRecycler;

    /// <summary>
    /// The block type is fixed to Block_Recycler rather than passed in.
    /// </summary>
    public RGD_Block_Recycler(Placeable_RecyclerExtractor recycler) : base(RGDType.Block_Recycler, recycler.GetComponent<Block>())
    {
        this.rgdRecycler = new RGD_Recycler(recycler);
    }

    public override void GetObjectData(SerializationInfo info, StreamingContext sc)
	{
		base.GetObjectData(info, sc);
		info.AddValue("Recycler", rgdRecycler);
    }

	public RGD_Block_Recycler(SerializationInfo info, StreamingContext sc) : base(info, sc)
	{
		SerializationInfoEnumerator sie = info.GetEnumerator();

		while(sie.MoveNext())
		{
			SerializationEntry v = sie.Current;

			switch(v.Name)
			{
				case "Recycler":
					this.rgdRecycler = Helper.ObjToValue<RGD_Recycler>(v.Value);
					break;
			}
		}
	}
	protected override void SetDefaults(StreamingContext sc)
	{
		base.SetDefaults(sc);
		rgdRecycler = null;
	}
}
