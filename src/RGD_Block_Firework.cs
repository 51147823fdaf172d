/*
 * Saves the rotation state of a firework block as an RGD_RotationComponent, when the block has a
 * rotation component, and writes it under "RotationComponent". On restore, the saved state is
 * pushed back onto the Block_Firework found on the rebuilt block.
 */
using UnityEngine;
using System.Runtime.Serialization;

/// <summary>
/// Remember Get Data - Block_Firework
/// </summary>
[System.Serializable]
public class RGD_Block_Firework : RGD_Block
{
	public RGD_RotationComponent rgdRotationComponent;

	public RGD_Block_Firework(RGDType type, Block_Firework fireworkBlock) : base(type, fireworkBlock)
	{
		// A block without a rotation component stores null, which GetObjectData writes as is and
		// RestoreBlock skips, so nothing rotational is reapplied.
		if (fireworkBlock.rotationComponent != null)
		{
			rgdRotationComponent = new RGD_RotationComponent(fireworkBlock.rotationComponent);
		}
		else
		{
			rgdRotationComponent = null;
		}
	}

	public override void RestoreBlock(Block block)
	{
		base.RestoreBlock(block);

		if (rgdRotationComponent != null)
		{
			Block_Firework fireworkBlock = block.GetComponent<Block_Firework>();
			// Both the saved data and the component lookup must be non-null before anything is
			// restored.
			if (fireworkBlock != null)
			{
				rgdRotationComponent.RestoreRotational(fireworkBlock.rotationComponent);
			}
		}
	}

	public override void GetObjectData(SerializationInfo info, StreamingContext sc)
	{
		base.GetObjectData(info, sc);
		info.AddValue("RotationComponent", rgdRotationComponent);
	}

	public RGD_Block_Firework(SerializationInfo info, StreamingContext sc) : base(info, sc)
	{
		SerializationInfoEnumerator sie = info.GetEnumerator();

		while (sie.MoveNext())
		{
			SerializationEntry v = sie.Current;

			switch (v.Name)
			{
				case "RotationComponent":
					this.rgdRotationComponent = (RGD_RotationComponent)v.Value;
					break;
			}
		}
	}
	protected override void SetDefaults(StreamingContext sc)
	{
		base.SetDefaults(sc);
		rgdRotationComponent = null;
	}
}
