/*
 * Runs the closed-beta key check against a key list in a new temporary folder that the
 * streaming-assets path variable points at. With no Data.txt the check reports no keys, the first
 * check after the list is written is expected to delete the file, and later keys are judged on
 * format and match.
 */
using System;
using System.IO;
using UnityEngine;
using Xunit;

public class SteamKeyValidityTests
{
	[Fact]
	public void ClosedBetaGateRefusesWithoutKeyListAndWrongFormat()
	{
		string folder = Path.Combine(Path.GetTempPath(), "keys-" + Guid.NewGuid().ToString("N"));
		Directory.CreateDirectory(folder);
		Environment.SetEnvironmentVariable("UNITY_STREAMING_ASSETS_PATH", folder);
		SteamKeyValidity validity = new GameObject("Keys").AddComponent<SteamKeyValidity>();
		Assert.Equal(SteamKeyResult.NoKeysAvailable, validity.CheckKey("AAAAA-BBBBB-CCCCC"));

		File.WriteAllLines(Path.Combine(folder, "Data.txt"), new[] { "QWERT-YUIOP-ASDFG", "not a key" });
		Assert.Equal(SteamKeyResult.NoKeysAvailable, validity.CheckKey("QWERT-YUIOP-ASDFG"));
		Assert.False(File.Exists(Path.Combine(folder, "Data.txt")));
		// A key without dashes, or with dashes in other places than after every five characters,
		// reports WrongFormat; a well-formed key not in the list reports NoMatch.
		Assert.Equal(SteamKeyResult.WrongFormat, validity.CheckKey("QWERTYUIOPASDFGHJ"));
		Assert.Equal(SteamKeyResult.WrongFormat, validity.CheckKey("QWE-RTYUIOP-ASDFG"));
		Assert.Equal(SteamKeyResult.NoMatch, validity.CheckKey("ZZZZZ-YUIOP-XXXXX"));
	}
}
