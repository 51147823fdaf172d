// Stand-in for Steamworks.NET's SteamFriends: the persona name and friends come from settings
// (SteamSettings); each user publishes its name and rich presence to a small file in the shared
// folder, which friends read. A friend's file changing raises FriendRichPresenceUpdate_t, and once
// the friend named by STEAM_JOIN_FRIEND shows a "connect" value, GameRichPresenceJoinRequested_t.
using System;
using System.Collections.Generic;
using System.IO;

namespace Steamworks
{
	public static class SteamFriends
	{
		const string ConnectKey = "connect";

		static readonly Dictionary<string, string> richPresence = new Dictionary<string, string>();
		static readonly Dictionary<ulong, DateTime> seenPresence = new Dictionary<ulong, DateTime>();
		static bool joinRequested;
		static long nextPoll;

		public static string GetPersonaName()
		{
			return SteamSettings.PersonaName;
		}

		public static string GetFriendPersonaName(CSteamID steamIDFriend)
		{
			if (steamIDFriend == SteamSettings.LocalID)
			{
				return SteamSettings.PersonaName;
			}
			string[] lines = ReadPresence(steamIDFriend);
			return lines.Length > 0 ? lines[0] : "[unknown]";
		}

		public static int GetFriendCount(EFriendFlags iFriendFlags)
		{
			return (iFriendFlags & EFriendFlags.k_EFriendFlagImmediate) != 0 ? SteamSettings.Friends.Count : 0;
		}

		public static CSteamID GetFriendByIndex(int iFriend, EFriendFlags iFriendFlags)
		{
			if (iFriend < 0 || iFriend >= GetFriendCount(iFriendFlags))
			{
				return CSteamID.Nil;
			}
			return SteamSettings.Friends[iFriend];
		}

		public static EFriendRelationship GetFriendRelationship(CSteamID steamIDFriend)
		{
			return SteamSettings.Friends.Contains(steamIDFriend) ? EFriendRelationship.k_EFriendRelationshipFriend : EFriendRelationship.k_EFriendRelationshipNone;
		}

		public static string GetFriendRichPresence(CSteamID steamIDFriend, string pchKey)
		{
			string value;
			if (steamIDFriend == SteamSettings.LocalID)
			{
				return richPresence.TryGetValue(pchKey, out value) ? value : string.Empty;
			}
			if (GetFriendRelationship(steamIDFriend) != EFriendRelationship.k_EFriendRelationshipFriend)
			{
				return string.Empty;
			}
			string[] lines = ReadPresence(steamIDFriend);
			for (int i = 1; i < lines.Length; i++)
			{
				int split = lines[i].IndexOf('=');
				if (split > 0 && lines[i].Substring(0, split) == pchKey)
				{
					return lines[i].Substring(split + 1);
				}
			}
			return string.Empty;
		}

		public static bool SetRichPresence(string pchKey, string pchValue)
		{
			if (string.IsNullOrEmpty(pchValue))
			{
				richPresence.Remove(pchKey);
			}
			else
			{
				// Line breaks in a value become spaces here, which Steam does not do; each
				// key=value pair has to fit on one line of the presence file.
				richPresence[pchKey] = pchValue.Replace('\n', ' ');
			}
			Publish();
			// This stub always returns true, where Steam returns false when a key or value is too
			// long or there are too many keys.
			return true;
		}

		public static void ClearRichPresence()
		{
			richPresence.Clear();
			Publish();
		}

		// 0 is Steam's "this user has no avatar image".
		public static int GetSmallFriendAvatar(CSteamID steamIDFriend)
		{
			return 0;
		}

		public static int GetMediumFriendAvatar(CSteamID steamIDFriend)
		{
			return 0;
		}

		// Writes the local user's name and rich presence where friends read it (whole file at once).
		internal static void Publish()
		{
			List<string> lines = new List<string> { SteamSettings.PersonaName };
			foreach (KeyValuePair<string, string> pair in richPresence)
			{
				lines.Add(pair.Key + "=" + pair.Value);
			}
			string path = SteamSettings.PresenceFile(SteamSettings.LocalID);
			string temporary = path + "." + Environment.ProcessId + ".tmp";
			File.WriteAllLines(temporary, lines);
			File.Move(temporary, path, true);
		}

		// From SteamAPI.RunCallbacks: looks at the friends' files a few times a second.
		internal static void Poll()
		{
			if (Environment.TickCount64 < nextPoll)
			{
				return;
			}
			nextPoll = Environment.TickCount64 + 250;
			foreach (CSteamID friend in SteamSettings.Friends)
			{
				DateTime stamp = File.GetLastWriteTimeUtc(SteamSettings.PresenceFile(friend));
				DateTime seen;
				if (seenPresence.TryGetValue(friend.m_SteamID, out seen) ? seen == stamp : !File.Exists(SteamSettings.PresenceFile(friend)))
				{
					continue;
				}
				seenPresence[friend.m_SteamID] = stamp;
				CallbackDispatcher.Post(new FriendRichPresenceUpdate_t { m_steamIDFriend = friend });
				if (!joinRequested && friend == SteamSettings.JoinFriend)
				{
					string connect = GetFriendRichPresence(friend, ConnectKey);
					if (connect.Length > 0)
					{
						joinRequested = true;
						CallbackDispatcher.Post(new GameRichPresenceJoinRequested_t { m_steamIDFriend = friend, m_rgchConnect = connect });
					}
				}
			}
		}

		static string[] ReadPresence(CSteamID steamID)
		{
			try
			{
				return File.ReadAllLines(SteamSettings.PresenceFile(steamID));
			}
			catch (IOException)
			{
				return Array.Empty<string>();
			}
		}
	}
}
