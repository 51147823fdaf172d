// Sent over the network and saved as an int.
public enum UniqueWeatherType
{
	Default,
	Rain
}
