/// <summary>
/// Holds one value, Default, which as the first member equals 0.
/// </summary>
public enum WeatherPoolType
{
	Default
}
