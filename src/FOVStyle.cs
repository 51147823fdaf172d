/// <summary>
/// Field-of-view choice: CurrentSetting (0) or Default (1).
/// </summary>
public enum FOVStyle
{
	CurrentSetting,
	Default
}
