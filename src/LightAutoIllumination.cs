/// <summary>
/// Lights like its base class, but always counts as lit while the sky uses custom environment
/// light.
/// </summary>
public class LightAutoIllumination : LightNightNDayToggler
{
	protected override bool IsValidForIllumination()
	{
		if (SkyManager.UsingCustomEnvironmentLight)
		{
			return true;
		}
		return base.IsValidForIllumination();
	}
}
