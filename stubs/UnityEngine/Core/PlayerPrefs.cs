// Stand-in for UnityEngine.PlayerPrefs: key/value preferences kept in a file under persistentDataPath.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;

namespace UnityEngine
{
	public static class PlayerPrefs
	{
		static Dictionary<string, string> values;

		static string FilePath
		{
			get { return Path.Combine(Application.persistentDataPath, "PlayerPrefs.txt"); }
		}

		// Each line: type char (i, f, s), tab, base64 key, tab, base64 value.
		static Dictionary<string, string> Values
		{
			get
			{
				if (values == null)
				{
					values = new Dictionary<string, string>();
					if (File.Exists(FilePath))
					{
						foreach (string line in File.ReadAllLines(FilePath))
						{
							string[] parts = line.Split('\t');
							if (parts.Length == 3)
							{
								values[Encoding.UTF8.GetString(Convert.FromBase64String(parts[1]))] = parts[0] + Encoding.UTF8.GetString(Convert.FromBase64String(parts[2]));
							}
						}
					}
				}
				return values;
			}
		}

		static void Set(string key, char type, string value)
		{
			Values[key] = type + value;
			// Every set rewrites the whole file; Unity keeps changes in memory and writes them on
			// Save or when the application quits.
			Save();
		}

		static string Get(string key, char type)
		{
			return Values.TryGetValue(key, out string stored) && stored.Length > 0 && stored[0] == type ? stored.Substring(1) : null;
		}

		public static void SetInt(string key, int value)
		{
			Set(key, 'i', value.ToString(CultureInfo.InvariantCulture));
		}

		public static void SetFloat(string key, float value)
		{
			Set(key, 'f', value.ToString("R", CultureInfo.InvariantCulture));
		}

		public static void SetString(string key, string value)
		{
			Set(key, 's', value);
		}

		public static int GetInt(string key, int defaultValue = 0)
		{
			string stored = Get(key, 'i');
			return stored != null ? int.Parse(stored, CultureInfo.InvariantCulture) : defaultValue;
		}

		public static float GetFloat(string key, float defaultValue = 0f)
		{
			string stored = Get(key, 'f');
			return stored != null ? float.Parse(stored, CultureInfo.InvariantCulture) : defaultValue;
		}

		public static string GetString(string key, string defaultValue = "")
		{
			return Get(key, 's') ?? defaultValue;
		}

		public static void Save()
		{
			StringBuilder text = new StringBuilder();
			foreach (KeyValuePair<string, string> pair in Values)
			{
				text.Append(pair.Value[0]).Append('\t')
					.Append(Convert.ToBase64String(Encoding.UTF8.GetBytes(pair.Key))).Append('\t')
					.Append(Convert.ToBase64String(Encoding.UTF8.GetBytes(pair.Value.Substring(1)))).Append('\n');
			}
			File.WriteAllText(FilePath, text.ToString());
		}

		// Forgets the loaded values so the next call reads the file again (Host.Reset).
		internal static void Reload()
		{
			values = null;
		}
	}
}
