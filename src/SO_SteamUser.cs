/*
 * Asset tagging a Steam user ID with a user level of none, tester or developer.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "SteamUser", menuName = "Raft/Miscellaneous/SteamUser")]
public class SO_SteamUser : ScriptableObject
{
	public enum UserLevel
	{
		NONE,
		TESTER,
		DEVELOPER
	}

	public ulong ID;

	public SO_SteamUser.UserLevel userLevel;
}
