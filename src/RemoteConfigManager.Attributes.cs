/*
 * The attribute structs RemoteConfigManager hands to ConfigManager.FetchConfigs. The game sends no
 * user or app attributes with a fetch, so both are empty.
 */
public partial class RemoteConfigManager
{
	public struct userAttributes
	{
	}

	public struct appAttributes
	{
	}
}
