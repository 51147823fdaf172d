/*
 * Keeps a static list of Quest objects, one per QuestData asset loaded from the Resources folder
 * "QuestData", and answers lookups and queries about them. AwakeCall builds the list, and
 * StartCall caches the Raft_Network that the RPC methods use, so StartCall must run before any of
 * them. Changes follow a host-authoritative path. On the host, ProgressQuestRPC and FinishQuestRPC
 * apply the change locally and then send it to the other peers. A client only sends the message to
 * the host, whose Deserialize_NetworkMessage runs the same RPC method to apply and rebroadcast it.
 * Clients apply messages from the host directly, and a restore message finishes each listed quest.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using Steamworks;
using UnityEngine;
public class QuestProgressTracker
{
	public static void AwakeCall()
	{
		// The assets are loaded once and cached. The quest list is appended on each call, so a
		// second AwakeCall without Reset adds duplicate entries, and lookups return the first.
		if (QuestProgressTracker.questData == null)
		{
			QuestProgressTracker.questData = QuestProgressTracker.InitializeQuestData();
		}
		QuestProgressTracker.InitializeQuests(QuestProgressTracker.questData);
	}
	public static void StartCall()
	{
		QuestProgressTracker.network = ComponentManager<Raft_Network>.Value;
	}
	/// <summary>
	/// Only empties the quest list. The cached QuestData array stays, so the next AwakeCall
	/// rebuilds the list without reloading assets.
	/// </summary>
	public static void Reset()
	{
		if (QuestProgressTracker.quests != null)
		{
			QuestProgressTracker.quests.Clear();
		}
	}
	public static List<Quest> GetQuests()
	{
		return QuestProgressTracker.quests;
	}
	/// <summary>
	/// Matches by case-insensitive substring over the values in the order Enum.GetValues returns
	/// them, and returns the first hit. A name contained in two type names therefore resolves to
	/// the earlier one, and no match gives QuestType.None.
	/// </summary>
	public static QuestType GetQuestTypeByName(string questName)
	{
		QuestType[] array = (QuestType[])Enum.GetValues(typeof(QuestType));
		foreach (QuestType questType in array)
		{
			if (questType.ToString().Contains(questName, StringComparison.OrdinalIgnoreCase))
			{
				return questType;
			}
		}
		return QuestType.None;
	}
	public static Quest GetQuestByName(string questName)
	{
		QuestType questTypeByName = QuestProgressTracker.GetQuestTypeByName(questName);
		return QuestProgressTracker.GetQuestByType(questTypeByName);
	}
	/// <summary>
	/// A linear search that returns the first quest of that type, or null.
	/// </summary>
	public static Quest GetQuestByType(QuestType quest)
	{
		for (int i = 0; i < QuestProgressTracker.quests.Count; i++)
		{
			if (QuestProgressTracker.quests[i].questType.Equals(quest))
			{
				return QuestProgressTracker.quests[i];
			}
		}
		return null;
	}
	public static void ProgressQuestRPC(QuestType questType, int amount = 1)
	{
		// Both branches send this same message. The host applies its own copy through the direct
		// ProgressQuest call.
		Message_ProgressQuest message = new Message_ProgressQuest(Messages.QuestProgress, QuestProgressTracker.network.NetworkIDManager, (int)questType, amount);
		if (Raft_Network.IsHost)
		{
			QuestProgressTracker.ProgressQuest(questType, amount);
			// The host applies the change first, then sends it to every other peer.
			QuestProgressTracker.network.RPC(message, Target.Other, EP2PSend.k_EP2PSendReliable, NetworkChannel.Channel_Game);
			return;
		}
		// A client changes nothing locally here. Its state changes only when the host's
		// rebroadcast arrives.
		QuestProgressTracker.network.SendP2P(QuestProgressTracker.network.HostID, message, EP2PSend.k_EP2PSendReliable, NetworkChannel.Channel_Game);
	}
	/// <summary>
	/// Adds amount as given, with no bounds. Example: with 3 required and progress at 2, adding 1
	/// reaches 3 and calls FinishQuestRPC. On a client, that call only sends a finish request to
	/// the host.
	/// </summary>
	public static void ProgressQuest(QuestType questType, int amount = 1)
	{
		Quest questByType = QuestProgressTracker.GetQuestByType(questType);
		if (questByType != null)
		{
			questByType.questProgress += amount;
			if (questByType.questProgress >= questByType.questData.progressCountRequired)
			{
				QuestProgressTracker.FinishQuestRPC(questByType.questType);
			}
		}
	}
	public static void FinishQuestRPC(QuestType questType)
	{
		Message_FinishQuest message = new Message_FinishQuest(Messages.QuestFinish, QuestProgressTracker.network.NetworkIDManager, (int)questType);
		if (Raft_Network.IsHost)
		{
			QuestProgressTracker.FinishQuest(questType);
			QuestProgressTracker.network.RPC(message, Target.Other, EP2PSend.k_EP2PSendReliable, NetworkChannel.Channel_Game);
			return;
		}
		QuestProgressTracker.network.SendP2P(QuestProgressTracker.network.HostID, message, EP2PSend.k_EP2PSendReliable, NetworkChannel.Channel_Game);
	}
	/// <summary>
	/// Marks the quest complete and started and pins progress to the required count.
	/// OnQuestComplete fires only if the quest was not already complete, so repeated finish
	/// messages do not raise it again.
	/// </summary>
	public static void FinishQuest(QuestType questType)
	{
		Quest questByType = QuestProgressTracker.GetQuestByType(questType);
		if (questByType != null)
		{
			bool isQuestComplete = questByType.isQuestComplete;
			questByType.isQuestComplete = true;
			questByType.isQuestStarted = true;
			questByType.questProgress = questByType.questData.progressCountRequired;
			if (!isQuestComplete && questByType.isQuestComplete)
			{
				questByType.OnQuestComplete.CallSafe();
			}
		}
		else
		{
			Debug.Log("Tried to complete quest with type " + questType + " but now quest could be found. Maybe you have forgotten to create a QuestData scriptable object!");
		}
	}
	/// <summary>
	/// Resets the quest to not started with zero progress. No event is raised and nothing is sent
	/// over the network.
	/// </summary>
	public static void DeCompleteQuest(QuestType questType)
	{
		Quest questByType = QuestProgressTracker.GetQuestByType(questType);
		if (questByType != null)
		{
			questByType.isQuestComplete = false;
			questByType.isQuestStarted = false;
			questByType.questProgress = 0;
		}
	}
	public static bool HasStartedQuest(QuestType questType)
	{
		Quest questByType = QuestProgressTracker.GetQuestByType(questType);
		return questByType != null && questByType.isQuestStarted;
	}
	public static bool HasFinishedQuest(QuestType questType)
	{
		Quest questByType = QuestProgressTracker.GetQuestByType(questType);
		return questByType != null && questByType.isQuestComplete;
	}
	/// <summary>
	/// Returns -1 when no quest of that type exists, which keeps it distinct from zero progress.
	/// </summary>
	public static int GetQuestProgress(QuestType questType)
	{
		Quest questByType = QuestProgressTracker.GetQuestByType(questType);
		if (questByType != null)
		{
			return questByType.questProgress;
		}
		return -1;
	}
	public static void LogQuestData(QuestType questType)
	{
		Quest questByType = QuestProgressTracker.GetQuestByType(questType);
		if (questByType != null)
		{
			Debug.Log(string.Concat(new object[]{"QuestTypeName = ", questType, " IsQuestComplete = ", questByType.isQuestComplete.ToString(), " IsQuestStarted ", questByType.isQuestStarted.ToString(), " QuestProgress = ", questByType.questProgress}));
		}
	}
	/// <summary>
	/// Collects the quests whose isQuestComplete is set, in list order.
	/// </summary>
	public static Quest[] GetUnlockedQuests()
	{
		List<Quest> list = new List<Quest>();
		foreach (Quest quest in QuestProgressTracker.quests)
		{
			if (quest.isQuestComplete)
			{
				list.Add(quest);
			}
		}
		return list.ToArray();
	}
	/// <summary>
	/// Selects the same quests as GetUnlockedQuests, but returns their enum integer values, which
	/// is the form Message_RestoreQuests carries.
	/// </summary>
	public static int[] GetUnlockedQuestsIndexes()
	{
		List<int> list = new List<int>();
		foreach (Quest quest in QuestProgressTracker.quests)
		{
			if (quest.isQuestComplete)
			{
				list.Add((int)quest.questType);
			}
		}
		return list.ToArray();
	}
	public static void Deserialize_NetworkMessage(Message_NetworkBehaviour msg)
	{
		Messages type = msg.Type;
		if (type == Messages.QuestRestore)
		{
			// Restore lists are applied only on clients. A host that receives one logs it and
			// ignores it.
			if (Raft_Network.IsHost)
			{
				Debug.Log("Host should not recieve this message");
				return;
			}
			Message_RestoreQuests message_RestoreQuests = msg as Message_RestoreQuests;
			int[] unlockedQuestIndexes = message_RestoreQuests.unlockedQuestIndexes;
			// Each type is finished through FinishQuest, so listeners of quests not yet complete
			// receive OnQuestComplete.
			foreach (int questType in unlockedQuestIndexes)
			{
				QuestProgressTracker.FinishQuest((QuestType)questType);
			}
			return;
		}
		else if (type == Messages.QuestFinish)
		{
			Message_FinishQuest message_FinishQuest = msg as Message_FinishQuest;
			// On the host, a client's request goes through FinishQuestRPC, which applies it and
			// rebroadcasts it to the other peers. A client applies the host's message directly.
			if (Raft_Network.IsHost)
			{
				QuestProgressTracker.FinishQuestRPC((QuestType)message_FinishQuest.questIndex);
				return;
			}
			QuestProgressTracker.FinishQuest((QuestType)message_FinishQuest.questIndex);
			return;
		}
		else
		{
			if (type != Messages.QuestProgress)
			{
				return;
			}
			Message_ProgressQuest message_ProgressQuest = msg as Message_ProgressQuest;
			// This follows the same host-and-client split as the finish message, carrying the
			// amount along.
			if (Raft_Network.IsHost)
			{
				QuestProgressTracker.ProgressQuestRPC((QuestType)message_ProgressQuest.questIndex, message_ProgressQuest.questProgress);
				return;
			}
			QuestProgressTracker.ProgressQuest((QuestType)message_ProgressQuest.questIndex, message_ProgressQuest.questProgress);
			return;
		}
	}

	/// <summary>
	/// Loads every QuestData asset found under a Resources folder named QuestData.
	/// </summary>
	private static QuestData[] InitializeQuestData()
	{
		return Resources.LoadAll<QuestData>("QuestData");
	}
	private static void InitializeQuest(QuestType questType)
	{
		Quest quest = new Quest(questType);
		QuestProgressTracker.quests.Add(quest);
		Debug.Log(quest.questType);
	}
	private static void InitializeQuest(QuestType questType, QuestData questData)
	{
		Quest quest = new Quest(questType);
		quest.questData = questData;
		QuestProgressTracker.quests.Add(quest);
	}
	/// <summary>
	/// Creates one Quest per asset, in load order. Two assets with the same quest type produce two
	/// entries, and lookups find only the first.
	/// </summary>
	private static void InitializeQuests(QuestData[] questData)
	{
		for (int i = 0; i < questData.Length; i++)
		{
			QuestData questData2 = questData[i];
			QuestProgressTracker.InitializeQuest(questData2.quest, questData2);
		}
	}
	/// <summary>
	/// Set by StartCall and used by both RPC methods.
	/// </summary>
	public static Raft_Network network;
	private static List<Quest> quests = new List<Quest>();
	private static QuestData[] questData = null;
}
/// <summary>
/// Carries the quest type as an int, together with the amount to add.
/// </summary>
[Serializable]
public class Message_ProgressQuest : Message_NetworkBehaviour
{
	public Message_ProgressQuest(Messages type, MonoBehaviour_Network behaviour, int questIndex, int questProgress) : base(type, behaviour)
	{
		this.questIndex = questIndex;
		this.questProgress = questProgress;
	}
	public int questProgress;
	public int questIndex = 1;
}
[Serializable]
public class Message_FinishQuest : Message_NetworkBehaviour
{
	public Message_FinishQuest(Messages type, MonoBehaviour_Network behaviour, int questIndex) : base(type, behaviour)
	{
		this.questIndex = questIndex;
	}
	public int questIndex = -1;
}
[Serializable]
public class Message_RestoreQuests : Message_NetworkBehaviour
{
	public Message_RestoreQuests(Messages type, MonoBehaviour_Network behaviour, int[] unlockedQuestIndexes) : base(type, behaviour)
	{
		this.unlockedQuestIndexes = unlockedQuestIndexes;
	}
	public int[] unlockedQuestIndexes;
}
/// <summary>
/// The save record for one quest. The named entries written by GetObjectData are read back by the
/// serialization constructor.
/// </summary>
[Serializable]
public class RGD_Quest : SerializableBehaviour
{
	public RGD_Quest(Quest quest)
	{
		this.progressAmount = quest.questProgress;
		this.isQuestComplete = quest.isQuestComplete;
		this.isQuestStarted = quest.isQuestStarted;
		this.questType = quest.questType;
	}

	protected override void SetDefaults(StreamingContext sc)
	{
		base.SetDefaults(sc);
		this.progressAmount = 0;
		this.isQuestComplete = false;
		this.isQuestStarted = false;
		this.questType = QuestType.None;
	}
	public override void GetObjectData(SerializationInfo info, StreamingContext sc)
	{
		base.GetObjectData(info, sc);
		info.AddValue("QuestProgress", this.progressAmount);
		info.AddValue("IsQuestComplete", this.isQuestComplete);
		info.AddValue("IsQuestStarted", this.isQuestStarted);
		info.AddValue("QuestType", this.questType);
	}
	public RGD_Quest(SerializationInfo info, StreamingContext sc) : base(info, sc)
	{
		// Reads entries by name and skips unknown ones, so an entry missing from the save leaves
		// that field untouched by this loop.
		SerializationInfoEnumerator enumerator = info.GetEnumerator();
		while (enumerator.MoveNext())
		{
			SerializationEntry current = enumerator.Current;
			string name = current.Name;
			if (name != null)
			{
				if (!(name == "QuestProgress"))
				{
					if (!(name == "IsQuestComplete"))
					{
						if (!(name == "IsQuestStarted"))
						{
							if (name == "QuestType")
							{
								this.questType = Helper.ObjToValue<QuestType>(current.Value);
							}
						}
						else
						{
							this.isQuestStarted = Helper.ObjToValue<bool>(current.Value);
						}
					}
					else
					{
						this.isQuestComplete = Helper.ObjToValue<bool>(current.Value);
					}
				}
				else
				{
					this.progressAmount = Helper.ObjToValue<int>(current.Value);
				}
			}
		}
	}
	public int progressAmount;
	public bool isQuestComplete;
	public bool isQuestStarted;
	public QuestType questType = QuestType.None;
}
