/*
 * Holds the runtime state of one quest: its type, the QuestData asset it was built from, whether
 * it is started or complete, its progress count, and the callbacks the tracker raises.
 * RestoreQuest loads saved state from an RGD_Quest. IsQuestRequirementDone checks prerequisite
 * quests through QuestProgressTracker.
 */
using System;
using Steamworks;
using UnityEngine;
public class Quest
{
	public Quest(QuestType p_type)
	{
		this.questType = p_type;
	}
	/// <summary>
	/// Passes when there is no data or the requirement list is empty. Otherwise each listed type is
	/// looked up in the tracker, and the first one that is not complete fails the check.
	/// </summary>
	public bool IsQuestRequirementDone()
	{
		if (questData == null || questData.questRequirements.Length == 0) {
			Debug.Log("Returning true for quest in requirement check, since quest data is null, or doesnt have requirement!");
			return true;
		}
		for (int i = 0; i < questData.questRequirements.Length; i++) {
			Quest questByType = QuestProgressTracker.GetQuestByType(questData.questRequirements[i]);
			if (!questByType.isQuestComplete) {
				return false;
			}
			if (questByType.questType == QuestType.None) {
				Debug.Log("Returning true since the req is set to none");
				return true;
			}
		}
		return true;
	}

	/// <summary>
	/// Copies only the saved flags and progress. questType and questData keep the values set when
	/// the quest was built, and OnQuestComplete is not raised here.
	/// </summary>
	public void RestoreQuest(RGD_Quest rgdQuest)
	{
		this.isQuestComplete = rgdQuest.isQuestComplete;
		this.isQuestStarted = rgdQuest.isQuestStarted;
		this.questProgress = rgdQuest.progressAmount;
	}
	/// <summary>
	/// QuestProgressTracker.FinishQuest invokes this only on the change from not complete to
	/// complete.
	/// </summary>
	public Action OnQuestComplete;
	public Action OnQuestStarted;
	public QuestType questType;
	public QuestData questData;
	public bool isQuestComplete;
	public bool isQuestStarted;
	public int questProgress;
}
