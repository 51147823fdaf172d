/*
 * Saved scarecrow block: besides the block, how many parts the scarecrow has left; restoring takes
 * off the parts it had lost.
 */
using System;
using System.Runtime.Serialization;

[Serializable]
public class RGD_Scarecrow : RGD_Block
{
	public int health;

	public RGD_Scarecrow(RGDType type, Block block, Scarecrow scarecrow) : base(type, block)
	{
		health = scarecrow.Health;
	}

	public void RestoreScarecrow(Scarecrow scarecrow)
	{
		if (scarecrow == null)
		{
			return;
		}
		for (int i = scarecrow.Health - health; i > 0; i--)
		{
			scarecrow.DestroyPartInstantly();
		}
	}

	public override void GetObjectData(SerializationInfo info, StreamingContext sc)
	{
		base.GetObjectData(info, sc);
		info.AddValue("ScarecrowHealth", health);
	}

	public RGD_Scarecrow(SerializationInfo info, StreamingContext sc) : base(info, sc)
	{
		foreach (SerializationEntry entry in info)
		{
			switch (entry.Name)
			{
			case "ScarecrowHealth":
				health = (int)entry.Value;
				break;
			}
		}
	}
}
