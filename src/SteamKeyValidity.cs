/*
 * Validates typed product keys against a key list kept in the streaming assets folder. On Awake it
 * loads that list, first converting a plain-text Data.txt into a binary Data.rgd, and deleting the
 * text, when only the text exists. Each stored entry keeps just the first and third groups of a
 * key, joined by an underscore. CheckKey compares those two groups of the input against the stored
 * entries.
 */
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using UnityEngine;

public class SteamKeyValidity : MonoBehaviour
{
	private SteamKeyRGD data;

	private string path;

	private void Awake()
	{
		path = Application.streamingAssetsPath + "/Data";
		LoadKeys();
	}

	public SteamKeyResult CheckKey(string inputKey)
	{
		// When nothing is loaded yet, loading is retried, but this call still reports
		// NoKeysAvailable, so only a later call can succeed.
		if (data == null || data.allKeys == null || data.allKeys.Count == 0)
		{
			LoadKeys();
			return SteamKeyResult.NoKeysAvailable;
		}
		// Three groups of five characters plus two dashes give 5+1+5+1+5 = 17.
		if (inputKey.Length != 17)
		{
			return SteamKeyResult.WrongFormat;
		}
		string[] array = inputKey.Split('-');
		if (!LooksLikeSteamKey(array))
		{
			return SteamKeyResult.WrongFormat;
		}
		foreach (string allKey in data.allKeys)
		{
			// Matching is case-insensitive and ignores the middle group: input "abcde-fghij-klmno"
			// matches the stored entry "ABCDE_KLMNO".
			if (allKey.Contains(array[0], System.StringComparison.OrdinalIgnoreCase) && allKey.Contains(array[2], System.StringComparison.OrdinalIgnoreCase))
			{
				return SteamKeyResult.Valid;
			}
		}
		return SteamKeyResult.NoMatch;
	}

	private bool LooksLikeSteamKey(string[] keySplit)
	{
		if (keySplit.Length != 3)
		{
			return false;
		}
		for (int i = 0; i < keySplit.Length; i++)
		{
			if (keySplit[i].Length != 5)
			{
				return false;
			}
		}
		return true;
	}

	private void CreateKeyRGD()
	{
		data = new SteamKeyRGD();
		StreamReader streamReader = new StreamReader(path + ".txt");
		while (!streamReader.EndOfStream)
		{
			// Lines that do not split into exactly three five-character groups are skipped
			// silently.
			string[] array = streamReader.ReadLine().Split('-');
			if (LooksLikeSteamKey(array))
			{
				data.allKeys.Add(array[0] + "_" + array[2]);
			}
		}
		streamReader.Close();
		BinaryFormatter binaryFormatter = new BinaryFormatter();
		FileStream fileStream = File.Create(path + ".rgd");
		binaryFormatter.Serialize(fileStream, data);
		fileStream.Close();
	}

	private void LoadKeyRGD()
	{
		BinaryFormatter binaryFormatter = new BinaryFormatter();
		FileStream fileStream = File.Open(path + ".rgd", FileMode.Open);
		try
		{
			data = (SteamKeyRGD)binaryFormatter.Deserialize(fileStream);
		}
		catch (System.Exception ex)
		{
			Debug.Log(ex);
			fileStream.Close();
		}
		fileStream.Close();
	}

	private void LoadKeys()
	{
		bool flag = File.Exists(path + ".txt");
		bool flag2 = File.Exists(path + ".rgd");
		if (flag && !flag2)
		{
			CreateKeyRGD();
			// The text source is removed once the binary file is written, so later runs load only
			// the .rgd.
			File.Delete(path + ".txt");
			flag2 = File.Exists(path + ".rgd");
		}
		if (flag2)
		{
			LoadKeyRGD();
		}
	}
}
