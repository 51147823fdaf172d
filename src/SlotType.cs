/*
 * What a UI slot is for. Hotbar comes first: PlayerInventory sorts its slots by this value so the
 * hotbar slots take the first indices.
 */
public enum SlotType
{
	Hotbar,
	Normal,
	Backpack,
	Equipment
}
