/*
 * Loads the character assets sorted by their index field and records whether each one is unlocked
 * as a per-character stat on AchievementHandler. Unlock and reset requests all go through
 * SetCharacterStat, which only knows indexes 2 to 5 and reports whether a stat actually changed;
 * only a changed unlock raises a notification.
 */
using Steamworks;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using UnityEngine;

public class CharacterManager : MonoBehaviour {
	public static List<SO_Character> SO_Characters = new List<SO_Character>();

    private void Awake() {
		// Replaces the list on each Awake; the sort by index matters because
		// UnlockCharacterByIndex reads SO_Characters by list position.
		SO_Characters = Resources.LoadAll<SO_Character>("SO_Character").OrderBy(c => c.index).ToList();
	}

	#region Managing character unlockes/locks
	public static bool UnlockCharacterByIndex(int characterIndex) {
		bool successfull = SetCharacterStat(characterIndex, 1);

		if (successfull) {
			// Looks up by list position, not by the index field, so it relies on the sorted order
			// built in Awake.
			SO_Character c = SO_Characters[characterIndex];

			Notification_CharacterUnlock notification = ComponentManager<NotificationManager>.Value.ShowNotification("Character") as Notification_CharacterUnlock;
			notification.infoQue.Enqueue(new Notification_CharacterUnlock_Info(c));
		}

		// GetUnlockedCharacterIndexes returns a fixed list of four entries, so this check is met
		// on every call, even when the unlock changed nothing.
		if (GetUnlockedCharacterIndexes().Count >= 4) {
			AchievementHandler.UnlockAchievement(AchievementType.ach_allCharactersUnlocked);
		}
		return successfull;
	}

	public static void UnlockAllCharacters() {
		foreach (SO_Character character in SO_Characters) {
			SetCharacterStat(character.index, 1);
		}
	}

	public static bool ResetCharacterUnlock(int characterIndex) {
		return SetCharacterStat(characterIndex, 0);
	}

	public static void ResetAllCharacterUnlocks() {
		foreach (SO_Character character in SO_Characters) {
			SetCharacterStat(character.index, 0);
		}
	}
	#endregion

	#region Getters
	public static List<int> GetUnlockedCharacterIndexes() {
		// Fixed list; it does not read the stats that SetCharacterStat writes.
		return new List<int>() { 2, 3, 4, 5 };
	}

	public static SO_Character GetCharacterFromIndex(int characterIndex) {
		return SO_Characters.Find(c => c.index == characterIndex);
	}

	/// <summary>
	/// Returns true only when the stored value differed and was written; setting the same value
	/// twice, or any index outside 2 to 5, returns false.
	/// </summary>
	static bool SetCharacterStat(int characterIndex, int statValue) {
		switch (characterIndex) {
			case 2:
				if (AchievementHandler.Stat_test_2 != statValue) {
					AchievementHandler.Stat_test_2 = statValue;
					AchievementHandler.SetStat(StatType.stat_test_2, AchievementHandler.Stat_test_2);
					return true;
				}
				break;
			case 3:
				if (AchievementHandler.Stat_test_3 != statValue) {
					AchievementHandler.Stat_test_3 = statValue;
					AchievementHandler.SetStat(StatType.stat_test_3, AchievementHandler.Stat_test_3);
					return true;
				}
				break;
			case 4:
				if (AchievementHandler.Stat_test_4 != statValue) {
					AchievementHandler.Stat_test_4 = statValue;
					AchievementHandler.SetStat(StatType.stat_test_4, AchievementHandler.Stat_test_4);
					return true;
				}
				break;
			case 5:
				if (AchievementHandler.Stat_test_5 != statValue) {
					AchievementHandler.Stat_test_5 = statValue;
					AchievementHandler.SetStat(StatType.stat_test_5, AchievementHandler.Stat_test_5);
					return true;
				}
				break;
			default:
				return false;
		}
		return false;
	}
	#endregion
}
