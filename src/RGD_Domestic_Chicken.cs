/*
 * Saved chicken: besides the domestic data, the time left until it lays its next egg. The chicken's
 * own RestoreDomesticBehaviour puts back only that; the domestic part is restored by the domestic
 * behaviour.
 */
using System;
using System.Runtime.Serialization;

[Serializable]
public class RGD_Domestic_Chicken : RGD_Domestic
{
	public float eggTimer;

	public RGD_Domestic_Chicken(AI_NetworkBehaviour_Chicken chicken) : base(chicken)
	{
		eggTimer = chicken.EggTimer;
	}

	public void RestoreDomesticBehaviour(AI_NetworkBehaviour_Chicken chicken)
	{
		chicken.EggTimer = eggTimer;
	}

	public override void GetObjectData(SerializationInfo info, StreamingContext sc)
	{
		base.GetObjectData(info, sc);
		info.AddValue("EggTimer", eggTimer);
	}

	public RGD_Domestic_Chicken(SerializationInfo info, StreamingContext sc) : base(info, sc)
	{
		foreach (SerializationEntry entry in info)
		{
			switch (entry.Name)
			{
			case "EggTimer":
				eggTimer = (float)entry.Value;
				break;
			}
		}
	}
}
