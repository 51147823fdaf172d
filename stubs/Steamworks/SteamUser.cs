// Stand-in for Steamworks.NET's SteamUser: the local user, whose id comes from STEAM_USER_ID
// (see SteamSettings). The stand-in's user is always logged on.

namespace Steamworks
{
	public static class SteamUser
	{
		public static CSteamID GetSteamID()
		{
			return SteamSettings.LocalID;
		}

		public static bool BLoggedOn()
		{
			return SteamSettings.LocalID.IsValid();
		}
	}
}
