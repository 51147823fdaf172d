/*
 * Save record for one active buff: its asset's unique index and the elapsed fraction of its
 * duration. These are the values BuffManager.GetBuffFromIndex and Buff.SetNormalizedTimer take.
 */
using System.Runtime.Serialization;
using UnityEngine;

[System.Serializable]
public class RGD_Buff : SerializableBehaviour
{
	[SerializeField]
	private int u;

	[SerializeField]
	private float n;

	public int UniqueBuffIndex
	{
		get
		{
			return u;
		}
		set
		{
			u = value;
		}
	}

	public float NormalizedTimer
	{
		get
		{
			return n;
		}
		set
		{
			n = value;
		}
	}

	public RGD_Buff(Buff buff)
	{
		// The asset's index is cast to int for storage.
		UniqueBuffIndex = (int)buff.Asset.UniqueBuffIndex;
		NormalizedTimer = buff.NormalizedTimer;
	}

	public override void GetObjectData(SerializationInfo info, StreamingContext sc)
	{
		base.GetObjectData(info, sc);
		info.AddValue("UniqueBuffIndex", UniqueBuffIndex);
		info.AddValue("NormalizedTimer", NormalizedTimer);
	}

	public RGD_Buff(SerializationInfo info, StreamingContext sc)
		: base(info, sc)
	{
		foreach (SerializationEntry item in info)
		{
			switch (item.Name)
			{
			case "UniqueBuffIndex":
				// Values are converted through Helper.ObjToValue, and entries with other names are
				// ignored.
				UniqueBuffIndex = Helper.ObjToValue<int>(item.Value);
				break;
			case "NormalizedTimer":
				NormalizedTimer = Helper.ObjToValue<float>(item.Value);
				break;
			}
		}
	}

	protected override void SetDefaults(StreamingContext sc)
	{
		base.SetDefaults(sc);
		// -1 means no buff, since GetBuffFromIndex returns null for any negative index.
		UniqueBuffIndex = -1;
		NormalizedTimer = -1f;
	}
}
