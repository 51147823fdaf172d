// Stand-in for the global localization parameters that I2 Localization fills into translated texts
// (global namespace, as src/ names it): src/ sets a value before it asks for a term, and
// LocalizationManager puts it in place of {[itemX]}, {[itemCount]}, {[remoteSteamID]} or
// {[mainMenuRaftBuiltByName]}.
using Steamworks;

public static class LocalizationParameters
{
	public static string itemX = string.Empty;
	public static int itemCount;
	public static string mainMenuRaftBuiltByName = string.Empty;
	public static CSteamID remoteSteamID;

	// The text for a parameter name, or null for a name that is not a parameter. A Steam ID stands
	// for its user's persona name.
	public static string GetParameterValue(string name)
	{
		switch (name)
		{
			case "itemX":
				return itemX;
			case "itemCount":
				return itemCount.ToString();
			case "mainMenuRaftBuiltByName":
				return mainMenuRaftBuiltByName;
			case "remoteSteamID":
				return SteamFriends.GetFriendPersonaName(remoteSteamID);
			default:
				return null;
		}
	}
}
