/*
 * Network message naming a table, a player, a slot index and an item for a slot insert or pickup.
 */
using System;
using Steamworks;

[Serializable]
public class Message_CookingPot_Slot : Message_NetworkBehaviour_ID_SteamID
{
	public Message_CookingPot_Slot(Messages type, MonoBehaviour_Network behaviour, uint networkID_ObjectIndex, CSteamID steamID, int slotIndex, ItemInstance itemInstance) : base(type, behaviour, networkID_ObjectIndex, steamID)
	{
		this.slotIndex = slotIndex;
		// Stored as save data for sending; receivers rebuild the item with GetRealInstance.
		this.rgdItemInstance = new RGD_ItemInstance(itemInstance);
	}

	public int slotIndex;

	public RGD_ItemInstance rgdItemInstance;
}
