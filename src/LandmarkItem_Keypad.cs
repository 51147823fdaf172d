/// <summary>
/// Saves the keypad landmark item as a keypad-specific save record.
/// </summary>
public class LandmarkItem_Keypad : LandmarkItem
{
	public override RGD_LandmarkItem GetSave()
	{
		return new RGD_LandmarkItem_Keypad(GetComponent<LandmarkItem>());
	}
}
