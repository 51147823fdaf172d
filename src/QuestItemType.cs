/// <summary>
/// The two kinds of quest item the code can name.
/// </summary>
public enum QuestItemType
{
	Tangaroa_Token,
	Temperance_ElectricalCable
}
