/*
 * An editor-created asset that describes one quest: its type, its prerequisite quest types, its
 * description text and the progress count needed to finish.
 */
using UnityEngine;
[CreateAssetMenu(fileName = "QuestData", menuName = "Raft / Quest / QuestItem")]
public class QuestData : ScriptableObject
{
	public QuestType quest;

	public QuestType[] questRequirements;

	public string descriptionText;

	public int progressCountRequired = 1;
}
