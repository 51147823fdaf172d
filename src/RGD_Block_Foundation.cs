/*
 * Records whether a foundation block is reinforced, stores the flag under "IsReinforced", and
 * writes it back to the block's Reinforced property after the base restore.
 */
using UnityEngine;
using System.Runtime.Serialization;

/// <summary>
/// Remember Get Data - Block_Foundation
/// </summary>
[System.Serializable]
public class RGD_Block_Foundation : RGD_Block
{
	public bool IsReinforced {
		get {
			return isReinforced;
		}
		set {
			isReinforced = value;
		}
	}
	[SerializeField]
	private bool isReinforced;

	public RGD_Block_Foundation(RGDType type, Block_Foundation block) : base(type, block)
	{
		IsReinforced = block.Reinforced;
	}

	public override void RestoreBlock(Block block)
	{
		base.RestoreBlock(block);
		block.Reinforced = IsReinforced;
	}

	public override void GetObjectData(SerializationInfo info, StreamingContext sc)
	{
		base.GetObjectData(info, sc);
		info.AddValue("IsReinforced", IsReinforced);
	}

	public RGD_Block_Foundation(SerializationInfo info, StreamingContext sc) : base(info, sc)
	{
		SerializationInfoEnumerator sie = info.GetEnumerator();

		while (sie.MoveNext())
		{
			SerializationEntry v = sie.Current;

			switch (v.Name)
			{
				case "IsReinforced":
					// This key is cast straight to bool rather than going through
					// Helper.ObjToValue, so the stored value must already be a bool.
					this.IsReinforced = (bool)v.Value;
					break;
			}
		}
	}
	protected override void SetDefaults(StreamingContext sc)
	{
		base.SetDefaults(sc);
		IsReinforced = false;
	}
}
