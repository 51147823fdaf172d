/*
 * Keeps a single integer index for a block that carries a Placeable_Interactable in its hierarchy.
 * The index is saved under "II" and handed back through RestoreIndex after the base restore.
 */
using UnityEngine;
using System.Runtime.Serialization;

/// <summary>
/// Remember Get Data - Block_Interactable
/// </summary>
[System.Serializable]
public class RGD_Block_Interactable : RGD_Block
{
	public RGD_Block_Interactable(RGDType type, Block block, int index) : base(type, block) {
		ii = index;
	}

	public override void RestoreBlock(Block block) {
		base.RestoreBlock(block);
		if (block == null)
			return;

		// The interactable is looked up on the block and in its children; if none is found, the
		// index is not applied.
		Placeable_Interactable interactable = block.GetComponentInChildren<Placeable_Interactable>();

		if(interactable != null) {
			interactable.RestoreIndex(ii);
		}
	}

	public override void GetObjectData(SerializationInfo info, StreamingContext sc) {
		base.GetObjectData(info, sc);
		info.AddValue("II", ii);
	}

	[SerializeField]
	private int ii;

	public RGD_Block_Interactable(SerializationInfo info, StreamingContext sc) : base(info, sc)
	{
		SerializationInfoEnumerator sie = info.GetEnumerator();

		while(sie.MoveNext())
		{
			SerializationEntry v = sie.Current;

			switch(v.Name)
			{
				case "II":
					this.ii = Helper.ObjToValue<int>(v.Value);
					break;
			}
		}
	}
	protected override void SetDefaults(StreamingContext sc)
    {
		base.SetDefaults(sc);
		ii = 0;
	}
}
