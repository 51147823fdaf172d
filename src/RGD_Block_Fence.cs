/*
 * Stores whether the right and left knobs of a fence block are active, read from their
 * GameObjects' activeSelf when saved and reapplied with SetActiveSafe on restore. The values
 * travel under the short keys "RS" and "LS", which the serialization constructor must read with
 * the same names.
 */
using UnityEngine;
using System.Runtime.Serialization;

/// <summary>
/// Remember Get Data - Block_Fence
/// </summary>
[System.Serializable]
public class RGD_Block_Fence : RGD_Block
{
	public bool RightKnobState
	{
		get { return rightKnobState; }
		private set { rightKnobState = value; }
	}
	public bool LeftKnobState
	{
		get { return leftKnobState; }
		private set { leftKnobState = value; }
	}
	[SerializeField]
	private bool rightKnobState;
	[SerializeField]
	private bool leftKnobState;

	public RGD_Block_Fence(RGDType type, Block_Fence block) : base(type, block)
	{
		// With a null block, both knob fields keep their bool default of false.
		if(block != null)
		{
			RightKnobState = block.knobRight.gameObject.activeSelf;
			LeftKnobState = block.knobLeft.gameObject.activeSelf;
		}
	}

	public override void RestoreBlock(Block block)
	{
		base.RestoreBlock(block);

		Block_Fence fence = (block as Block_Fence);
		// Restore only touches knobs that exist on the block, so a fence missing a knob object, or
		// a block that isn't a Block_Fence, just gets the base restore.
		if (fence != null)
		{
			if(fence.knobRight != null)
				fence.knobRight.gameObject.SetActiveSafe(RightKnobState);

			if (fence.knobLeft != null)
				fence.knobLeft.gameObject.SetActiveSafe(LeftKnobState);
		}
	}

	public override void GetObjectData(SerializationInfo info, StreamingContext sc)
	{
		base.GetObjectData(info, sc);
		info.AddValue("RS", RightKnobState);
		info.AddValue("LS", LeftKnobState);
	}

	public RGD_Block_Fence(SerializationInfo info, StreamingContext sc) : base(info, sc)
	{
		SerializationInfoEnumerator sie = info.GetEnumerator();

		while (sie.MoveNext())
		{
			SerializationEntry v = sie.Current;

			switch (v.Name)
			{
				case "RS":
					this.RightKnobState = Helper.ObjToValue<bool>(v.Value);
					break;
				case "LS":
					this.LeftKnobState = Helper.ObjToValue<bool>(v.Value);
					break;
			}
		}
	}
	protected override void SetDefaults(StreamingContext sc)
	{
		base.SetDefaults(sc);
		RightKnobState = false;
		LeftKnobState = false;
	}
}
