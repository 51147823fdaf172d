/*
 * Saved sail block: besides the block, whether the sail is set and the sail's local rotation.
 */
using System;
using System.Runtime.Serialization;

[Serializable]
public class RGD_Sail : RGD_Block
{
	public bool open;

	public float localRotation;

	public RGD_Sail(RGDType type, Sail sail) : base(type, sail.GetComponent<Block>())
	{
		open = sail.open;
		localRotation = sail.LocalRotation;
	}

	// A sail is made closed, so only an open one needs opening.
	public void RestoreSail(Sail sail)
	{
		if (sail == null)
		{
			return;
		}
		sail.SetRotation(localRotation);
		if (open && !sail.open)
		{
			sail.Open();
		}
	}

	public override void GetObjectData(SerializationInfo info, StreamingContext sc)
	{
		base.GetObjectData(info, sc);
		info.AddValue("SailOpen", open);
		info.AddValue("SailLocalRotation", localRotation);
	}

	public RGD_Sail(SerializationInfo info, StreamingContext sc) : base(info, sc)
	{
		foreach (SerializationEntry entry in info)
		{
			switch (entry.Name)
			{
			case "SailOpen":
				open = (bool)entry.Value;
				break;
			case "SailLocalRotation":
				localRotation = (float)entry.Value;
				break;
			}
		}
	}
}
