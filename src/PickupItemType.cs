/*
 * How Pickup routes a picked-up object: a plain item (Default) or one of the special kinds.
 */
public enum PickupItemType
{
	Default,
	DomesticAnimal,
	ItemNet,
	NoteBookNote,
	QuestItem
}
