/*
 * The chicken eggs lying on the raft, saved with the world and sent to joining players; each is laid
 * again where it lay on load.
 */
using System;
using System.Runtime.Serialization;

[Serializable]
public class RGD_Chicken_Eggs : RGD
{
	public RGD_Egg[] rgdEggs;

	public RGD_Chicken_Eggs(PickupItem_Networked[] eggs) : base(RGDType.ID_ChickenEggs, RGDSortingOrder.Pickups)
	{
		rgdEggs = new RGD_Egg[eggs.Length];
		for (int i = 0; i < eggs.Length; i++)
		{
			if (eggs[i] != null)
			{
				rgdEggs[i] = new RGD_Egg(eggs[i]);
			}
		}
	}

	public override void GetObjectData(SerializationInfo info, StreamingContext sc)
	{
		base.GetObjectData(info, sc);
		info.AddValue("Eggs", rgdEggs);
	}

	public RGD_Chicken_Eggs(SerializationInfo info, StreamingContext sc) : base(info, sc)
	{
		foreach (SerializationEntry entry in info)
		{
			switch (entry.Name)
			{
			case "Eggs":
				rgdEggs = (RGD_Egg[])entry.Value;
				break;
			}
		}
	}
}
