/// <summary>
/// Saves a pickup landmark item as a pickup-specific save record.
/// </summary>
public class LandmarkItem_PickupItem : LandmarkItem
{
	public override RGD_LandmarkItem GetSave()
	{
		return new RGD_LandmarkItem_PickupItem(this);
	}
}
