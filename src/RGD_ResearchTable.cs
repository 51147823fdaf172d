/*
 * Saved research table block: besides the block, the item lying in the table's slot.
 */
using System;
using System.Runtime.Serialization;

[Serializable]
public class RGD_ResearchTable : RGD_Block
{
	public RGD_Slot rgdSlot;

	public RGD_ResearchTable(RGDType type, Block block, ResearchTable researchTable) : base(type, block)
	{
		// A slot record is made even for an empty slot, so rgdSlot is not null after this
		// constructor. After loading it can be.
		rgdSlot = new RGD_Slot(researchTable.Slot, 0);
	}

	public void RestoreResearchTable(ResearchTable researchTable)
	{
		// Returns without doing anything when the table is gone or no slot record was loaded, and
		// the slot keeps what it holds.
		if (researchTable != null && rgdSlot != null)
		{
			rgdSlot.RestoreSlot(researchTable.Slot);
		}
	}

	public override void GetObjectData(SerializationInfo info, StreamingContext sc)
	{
		base.GetObjectData(info, sc);
		info.AddValue("ResearchSlot", rgdSlot);
	}

	public RGD_ResearchTable(SerializationInfo info, StreamingContext sc) : base(info, sc)
	{
		foreach (SerializationEntry entry in info)
		{
			switch (entry.Name)
			{
			case "ResearchSlot":
				rgdSlot = (RGD_Slot)entry.Value;
				break;
			}
		}
	}
}
