/*
 * Saved domestic animal: besides the creature data, whether it is tamed, its hunger timer, its rare
 * material (-1 for none) and where it lives (raft, landmark or water). RestoreDomesticBehaviour puts
 * the first three back; the behaviour itself takes domesticState.
 */
using System;
using System.Runtime.Serialization;

[Serializable]
public class RGD_Domestic : RGD_AI_NetworkBehaviour
{
	public bool isTamed;

	public float hungerTimer;

	public int rareMaterialIndex;

	public DomesticStateType domesticState;

	public RGD_Domestic(AI_NetworkBehaviour_Domestic domestic) : base(domestic)
	{
		isTamed = domestic.IsTamed;
		hungerTimer = domestic.HungerTimer;
		rareMaterialIndex = domestic.rareMaterialScript != null ? (int)domestic.rareMaterialScript.randomizer.lastRandomizedIndex : -1;
		domesticState = domestic.DomesticState;
	}

	public void RestoreDomesticBehaviour(AI_NetworkBehaviour_Domestic domestic)
	{
		domestic.IsTamed = isTamed;
		domestic.HungerTimer = hungerTimer;
		if (rareMaterialIndex != -1 && domestic.rareMaterialScript != null)
		{
			domestic.rareMaterialScript.AssignSpecificMaterial((uint)rareMaterialIndex);
		}
	}

	public override void GetObjectData(SerializationInfo info, StreamingContext sc)
	{
		base.GetObjectData(info, sc);
		info.AddValue("IsTamed", isTamed);
		info.AddValue("HungerTimer", hungerTimer);
		info.AddValue("RareMaterialIndex", rareMaterialIndex);
		info.AddValue("DomesticState", (int)domesticState);
	}

	public RGD_Domestic(SerializationInfo info, StreamingContext sc) : base(info, sc)
	{
		foreach (SerializationEntry entry in info)
		{
			switch (entry.Name)
			{
			case "IsTamed":
				isTamed = (bool)entry.Value;
				break;
			case "HungerTimer":
				hungerTimer = (float)entry.Value;
				break;
			case "RareMaterialIndex":
				rareMaterialIndex = (int)entry.Value;
				break;
			case "DomesticState":
				domesticState = (DomesticStateType)(int)entry.Value;
				break;
			}
		}
	}
}
