// The kinds of world event, one for each WorldEvent subclass; an event's data names its kind.
public enum WorldEventType
{
	Birds,
	Dolphins,
	Stingray,
	Turtle,
	Whale
}
