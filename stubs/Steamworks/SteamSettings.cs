// Stand-in for the Steam client's knowledge of the local user, read from environment variables:
// STEAM_USER_ID (this process's Steam id), STEAM_PERSONA_NAME, STEAM_FRIENDS (comma-separated ids),
// STEAM_JOIN_FRIEND (a friend whose game to join, as choosing "Join game" in the friends list does),
// STEAM_P2P_BASE_PORT (UDP ports are this + id mod 1000) and STEAM_SHARED_DIR (where the users of
// this machine publish their names and rich presence).
using System;
using System.Collections.Generic;
using System.IO;

namespace Steamworks
{
	internal static class SteamSettings
	{
		public const ulong DefaultUserID = 76561198000000001UL;

		public static readonly CSteamID LocalID = new CSteamID(ReadID("STEAM_USER_ID", DefaultUserID));
		public static readonly string PersonaName = Read("STEAM_PERSONA_NAME", "Player");
		public static readonly CSteamID JoinFriend = new CSteamID(ReadID("STEAM_JOIN_FRIEND", 0UL));
		public static readonly List<CSteamID> Friends = ReadFriends();
		public static readonly int BasePort = int.Parse(Read("STEAM_P2P_BASE_PORT", "27100"));
		public static readonly string SharedFolder = Read("STEAM_SHARED_DIR", Path.Combine(Path.GetTempPath(), "steam-standin"));

		static string Read(string variable, string fallback)
		{
			string value = Environment.GetEnvironmentVariable(variable);
			return string.IsNullOrWhiteSpace(value) ? fallback : value.Trim();
		}

		static ulong ReadID(string variable, ulong fallback)
		{
			string value = Environment.GetEnvironmentVariable(variable);
			return string.IsNullOrWhiteSpace(value) ? fallback : ulong.Parse(value.Trim());
		}

		static List<CSteamID> ReadFriends()
		{
			List<CSteamID> friends = new List<CSteamID>();
			foreach (string id in Read("STEAM_FRIENDS", string.Empty).Split(',', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries))
			{
				friends.Add(new CSteamID(ulong.Parse(id)));
			}
			// Joining a friend's game from the friends list means they are a friend.
			if (JoinFriend.IsValid() && !friends.Contains(JoinFriend))
			{
				friends.Add(JoinFriend);
			}
			return friends;
		}

		public static int PortOf(CSteamID steamID)
		{
			return BasePort + (int)(steamID.m_SteamID % 1000UL);
		}

		public static string PresenceFile(CSteamID steamID)
		{
			Directory.CreateDirectory(SharedFolder);
			return Path.Combine(SharedFolder, steamID.m_SteamID + ".presence");
		}
	}
}
