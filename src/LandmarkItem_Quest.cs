/// <summary>
/// Saves a quest landmark item as a quest-event save record.
/// </summary>
public class LandmarkItem_Quest : LandmarkItem
{
	public override RGD_LandmarkItem GetSave()
	{
		return new RGD_LandmarkItem_QuestEvent(this);
	}
}
