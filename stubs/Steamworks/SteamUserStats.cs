// Stand-in for Steamworks.NET's SteamUserStats: the local user's stats and achievements, kept in
// the file SteamStats_<id>.txt under Application.persistentDataPath. RequestCurrentStats loads it
// and raises UserStatsReceived_t; until then stats can't be read or set, as with Steam.
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using UnityEngine;

namespace Steamworks
{
	public static class SteamUserStats
	{
		static readonly Dictionary<string, int> intStats = new Dictionary<string, int>();
		static readonly Dictionary<string, float> floatStats = new Dictionary<string, float>();
		static readonly HashSet<string> achievements = new HashSet<string>();
		static bool received;

		static string StatsFile
		{
			get { return Path.Combine(Application.persistentDataPath, "SteamStats_" + SteamSettings.LocalID.m_SteamID + ".txt"); }
		}

		public static bool RequestCurrentStats()
		{
			intStats.Clear();
			floatStats.Clear();
			achievements.Clear();
			if (File.Exists(StatsFile))
			{
				foreach (string line in File.ReadAllLines(StatsFile))
				{
					string[] parts = line.Split('\t');
					if (parts[0] == "int" && parts.Length == 3)
					{
						intStats[parts[1]] = int.Parse(parts[2], CultureInfo.InvariantCulture);
					}
					else if (parts[0] == "float" && parts.Length == 3)
					{
						floatStats[parts[1]] = float.Parse(parts[2], CultureInfo.InvariantCulture);
					}
					else if (parts[0] == "achievement" && parts.Length == 2)
					{
						achievements.Add(parts[1]);
					}
				}
			}
			received = true;
			CallbackDispatcher.Post(new UserStatsReceived_t { m_eResult = EResult.k_EResultOK, m_steamIDUser = SteamSettings.LocalID });
			return true;
		}

		public static bool GetStat(string pchName, out int pData)
		{
			pData = 0;
			if (!received)
			{
				return false;
			}
			// Any name gives true here, and an unknown one gives 0; Steam returns false for a stat
			// the app does not define.
			intStats.TryGetValue(pchName, out pData);
			return true;
		}

		public static bool SetStat(string pchName, int nData)
		{
			if (received)
			{
				intStats[pchName] = nData;
			}
			return received;
		}

		public static bool SetStat(string pchName, float fData)
		{
			if (received)
			{
				floatStats[pchName] = fData;
			}
			return received;
		}

		public static bool GetAchievement(string pchName, out bool pbAchieved)
		{
			pbAchieved = received && achievements.Contains(pchName);
			return received;
		}

		public static bool SetAchievement(string pchName)
		{
			if (received)
			{
				achievements.Add(pchName);
			}
			return received;
		}

		public static bool StoreStats()
		{
			if (!received)
			{
				return false;
			}
			// The file is written at once and no UserStatsStored_t is posted, which Steam raises
			// when the store completes.
			Save();
			return true;
		}

		public static bool ResetAllStats(bool bAchievementsToo)
		{
			intStats.Clear();
			floatStats.Clear();
			if (bAchievementsToo)
			{
				achievements.Clear();
			}
			Save();
			return true;
		}

		static void Save()
		{
			List<string> lines = new List<string>();
			foreach (KeyValuePair<string, int> stat in intStats)
			{
				lines.Add("int\t" + stat.Key + "\t" + stat.Value.ToString(CultureInfo.InvariantCulture));
			}
			foreach (KeyValuePair<string, float> stat in floatStats)
			{
				lines.Add("float\t" + stat.Key + "\t" + stat.Value.ToString("R", CultureInfo.InvariantCulture));
			}
			foreach (string achievement in achievements)
			{
				lines.Add("achievement\t" + achievement);
			}
			File.WriteAllLines(StatsFile, lines);
		}
	}
}
