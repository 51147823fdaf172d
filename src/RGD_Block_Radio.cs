/*
 * Holds the radio player state returned by RadioPlayer.GetRGDRadioPlayer alongside the base block
 * data, serialized under "RGDRadio" and read back by cast. No RestoreBlock override is defined
 * here, so only the base block restore runs through this class.
 */
using UnityEngine;
using System.Runtime.Serialization;

/// <summary>
/// Remember Get Data - Block_Radio
/// </summary>
[System.Serializable]
public class RGD_Block_Radio : RGD_Block
{
	public RGD_RadioPlayer rgdRadio;

	public RGD_Block_Radio(RGDType type, Block block, RadioPlayer radio) : base(type, block)
	{
		this.rgdRadio = radio.GetRGDRadioPlayer();
	}

	public override void GetObjectData(SerializationInfo info, StreamingContext sc)
	{
		base.GetObjectData(info, sc);
		info.AddValue("RGDRadio", rgdRadio);
	}

	public RGD_Block_Radio(SerializationInfo info, StreamingContext sc) : base(info, sc)
	{
		SerializationInfoEnumerator sie = info.GetEnumerator();

		while (sie.MoveNext())
		{
			SerializationEntry v = sie.Current;

			switch (v.Name)
			{
				case "RGDRadio":
					this.rgdRadio = (RGD_RadioPlayer)v.Value;
					break;
			}
		}
	}
	protected override void SetDefaults(StreamingContext sc)
	{
		base.SetDefaults(sc);
		rgdRadio = null;
	}
}
