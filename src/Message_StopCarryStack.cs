using System;
using Steamworks;
using UnityEngine;

// Token: 0x02000639 RID: 1593
[Serializable]
public class Message_StopCarryStack : Message_NetworkBehaviour_ID_SteamID
{
	// Token: 0x06003D08 RID: 15624 RVA: 0x001B3A96 File Offset: 0x001B1C96
	public Message_StopCarryStack(Messages type, MonoBehaviour_Network behaviour, uint networkID_ObjectIndex, CSteamID steamID, CarryNetworked otherCarry) : base(type, behaviour, networkID_ObjectIndex, steamID)
	{
		this.otherCarryObjectIndex = otherCarry.ObjectIndex;
	}

	// Token: 0x04003A7B RID: 14971
	public uint otherCarryObjectIndex;
}
