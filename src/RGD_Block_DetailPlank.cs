/*
 * Captures a detail plank's length from its length setter when the block is saved and writes it
 * under the "Length" key. The serialization constructor reads it back, and RestoreBlock reapplies
 * it through the same setter after the base block state is restored.
 */
using UnityEngine;
using System.Runtime.Serialization;
/// <summary>
/// Remember Get Data - Block_DetailPlank
/// </summary>
[System.Serializable]
public class RGD_Block_DetailPlank : RGD_Block
{
	public override void RestoreBlock(Block block)
	{
		base.RestoreBlock(block);
		Block_DetailPlank plank = (block as Block_DetailPlank);
		plank.lengthSetter.SetLength(length);
	}

	public float length;

	public RGD_Block_DetailPlank(RGDType type, Block_DetailPlank detailPlank) : base(type, detailPlank)
	{
		this.length = detailPlank.lengthSetter.GetLength();
	}

	public override void GetObjectData(SerializationInfo info, StreamingContext sc)
	{
		base.GetObjectData(info, sc);

		info.AddValue("Length", length);
	}

	public RGD_Block_DetailPlank(SerializationInfo info, StreamingContext sc) : base(info, sc)
	{
		SerializationInfoEnumerator sie = info.GetEnumerator();

		while(sie.MoveNext())
		{
			SerializationEntry v = sie.Current;

			switch(v.Name)
			{
				// Keys must match the names written in GetObjectData; entries with any other name
				// are skipped.
				case "Length":
					this.length = Helper.ObjToValue<float>(v.Value);
					break;
			}
		}
	}
	protected override void SetDefaults(StreamingContext sc)
	{
		base.SetDefaults(sc);
		length = 1f;
	}
}
