/*
 * When a collider tagged Player enters the trigger, it finishes the radio tower quest through
 * FinishQuestRPC. If the current game mode tracks achievements, it also unlocks the radio tower
 * achievement.
 */
using UnityEngine;

public class RadarLandmark : MonoBehaviour
{
	private void OnTriggerEnter(Collider other)
	{
		if (other.transform.tag == "Player")
		{
			QuestProgressTracker.FinishQuestRPC(QuestType.RadioTowerReached);
			if (GameModeValueManager.GetCurrentGameModeValue().achievementVariables.trackAchievments)
			{
				AchievementHandler.UnlockAchievement(AchievementType.ach_radiotower);
			}
		}
	}
}
