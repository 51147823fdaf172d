/*
 * Captures a sprinkler's state in an RGD_Sprinkler next to the base block data and serializes it
 * under "RGDSprinkler". There is no RestoreBlock override, so this class only carries the
 * sprinkler data; the key read in the serialization constructor must match the one written.
 */
using UnityEngine;
using System.Runtime.Serialization;

/// <summary>
/// Remember Get Data - Block_Sprinkler
/// </summary>
[System.Serializable]
public class RGD_Block_Sprinkler : RGD_Block
{
	public RGD_Sprinkler rgdSprinkler;

	public RGD_Block_Sprinkler(RGDType type, Block block, Sprinkler sprinkler) : base(type, block)
	{
		this.rgdSprinkler = new RGD_Sprinkler(sprinkler);
	}

	public override void GetObjectData(SerializationInfo info, StreamingContext sc)
	{
		base.GetObjectData(info, sc);
		info.AddValue("RGDSprinkler", rgdSprinkler);
	}

	public RGD_Block_Sprinkler(SerializationInfo info, StreamingContext sc) : base(info, sc)
	{
		SerializationInfoEnumerator sie = info.GetEnumerator();

		while (sie.MoveNext())
		{
			SerializationEntry v = sie.Current;

			switch (v.Name)
			{
				case "RGDSprinkler":
					this.rgdSprinkler = (RGD_Sprinkler)v.Value;
					break;
			}
		}
	}
	protected override void SetDefaults(StreamingContext sc)
	{
		base.SetDefaults(sc);
		rgdSprinkler = null;
	}
}
