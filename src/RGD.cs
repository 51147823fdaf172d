/*
 * Base of the saved world records: what kind of record it is (SaveAndLoad switches on it when
 * restoring) and when it is restored (records are sorted by it).
 */
using System;
using System.Runtime.Serialization;

[Serializable]
public class RGD : SerializableBehaviour
{
	private RGDType type;

	private RGDSortingOrder sortingOrder;

	public RGDType Type
	{
		get
		{
			return type;
		}
	}

	public RGDSortingOrder SortingOrder
	{
		get
		{
			return sortingOrder;
		}
	}

	public RGD(RGDType type, RGDSortingOrder sortingOrder)
	{
		this.type = type;
		this.sortingOrder = sortingOrder;
	}

	public override void GetObjectData(SerializationInfo info, StreamingContext sc)
	{
		base.GetObjectData(info, sc);
		info.AddValue("RGDType", (int)type);
		info.AddValue("RGDSortingOrder", (int)sortingOrder);
	}

	public RGD(SerializationInfo info, StreamingContext sc) : base(info, sc)
	{
		foreach (SerializationEntry entry in info)
		{
			switch (entry.Name)
			{
			case "RGDType":
				type = (RGDType)(int)entry.Value;
				break;
			case "RGDSortingOrder":
				sortingOrder = (RGDSortingOrder)(int)entry.Value;
				break;
			}
		}
	}
}
