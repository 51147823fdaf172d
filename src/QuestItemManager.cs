/*
 * Holds the game's quest item counts in a static array and keeps them in step between host and
 * clients. InitQuestItems loads every SO_QuestItem resource into QuestItems with a count of zero.
 * Static helpers look items up by type and add to or set counts, raising OnQuestItemChange, which
 * this instance uses to show gain notifications. The host holds the authoritative counts: clients
 * send amounts to add, the host applies them and sends totals, and clients overwrite their counts
 * with those totals. QuestItem is the live count, while RGD_QuestItem is the type-and-count form
 * used in messages.
 */
using System.Collections.Generic;
using System.Linq;
using Steamworks;
using UnityEngine;
using UnityEngine.Events;


[System.Serializable]
public class QuestItem
{
    public SO_QuestItem SOQuestItem;
    public int itemCount;

    /// <summary>
    /// Looks the asset up again by type, so the restored item points at the instance loaded by
    /// InitQuestItems.
    /// </summary>
    public void RestoreQuestItem(RGD_QuestItem p_rgdQuestItem)
    {
        SOQuestItem = QuestItemManager.GetSOQuestItemFromType(p_rgdQuestItem.itemType);
        itemCount = p_rgdQuestItem.itemCount;
    }
    public QuestItem(SO_QuestItem SOQuestItem, int itemCount)
    {
        this.SOQuestItem = SOQuestItem;
        this.itemCount = itemCount;
    }
}

[System.Serializable]
public class RGD_QuestItem
{
    public QuestItemType itemType;
    public int itemCount;

    public RGD_QuestItem(QuestItem landmarkQuestItem)
    {
        // Stores the type instead of the asset so the record can go into a message; the source
        // item's SOQuestItem must be set.
        itemType = landmarkQuestItem.SOQuestItem.questItemType;
        itemCount = landmarkQuestItem.itemCount;
    }

    public void LandmarkQuestItem()
    {
        // Overwrites the count with no notification; OnQuestItemChange still fires when the value
        // actually differs.
        QuestItemManager.SetQuestItemCount(itemType, itemCount, false);
    }
}
public class QuestItemManager : MonoBehaviour_ID_Network, SceneEventInterface
{
    /// <summary>
    /// The arguments are the item, the change in count (negative for a decrease) and whether to
    /// notify.
    /// </summary>
    public static System.Action<QuestItem, int, bool> OnQuestItemChange;
    public static System.Action OnQuestItemsModified;
    private static Raft_Network network;
    /// <summary>
    /// Static and shared by everything in the process; it is rebuilt by InitQuestItems on each
    /// Start.
    /// </summary>
    public static QuestItem[] QuestItems;
    static SO_QuestItem[] SOQuestItems;
    static NotificationManager notificationManager;
    private static SoundManager soundManager;



    public void Awake()
    {
        ComponentManager<QuestItemManager>.Value = this;

        // Because this handler is on the static event, ResetStatics removes it along with every
        // other subscriber.
        OnQuestItemChange += OnQuestItemChangeAction;
    }
    public void Start()
    {
        network = ComponentManager<Raft_Network>.Value;
        notificationManager = ComponentManager<NotificationManager>.Value;
        soundManager = ComponentManager<SoundManager>.Value;

        // Only the host in a new game takes a fresh object index here; a client gets its index
        // from a QuestCreate message in Deserialize.
        if (Raft_Network.IsHost && GameManager.IsInNewGame)
        {
            ObjectIndex = SaveAndLoad.GetUniqueObjectIndex();

            NetworkIDManager.AddNetworkID(this);
        }

        // Runs on every machine and zeroes all counts, so counts from a save or message must be
        // applied after this.
        InitQuestItems();
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();

        NetworkIDManager.RemoveNetworkID(this);
        ResetStatics();
    }

    public void OnSceneEvent(SceneEvent sceneEvent)
    {
        if (sceneEvent == SceneEvent.RestartScene)
            ResetStatics();
    }


    void OnQuestItemChangeAction(QuestItem questItem, int amountChanged, bool sendNotification)
    {
        // Only gains with notification enabled are announced; losses and silent changes show
        // nothing.
        if (sendNotification && notificationManager != null && amountChanged > 0)
        {
            (notificationManager.ShowNotification("QuestItem") as Notification_QuestItem).infoQue.Enqueue(
            new Notification_QuestItem_Info(questItem.SOQuestItem.DisplayName, amountChanged, questItem.SOQuestItem.itemImage));
        }
    }

    /// <summary>
    /// Clears the cached network and every OnQuestItemChange subscriber; QuestItems itself is kept.
    /// </summary>
    public void ResetStatics()
    {
        network = null;
        OnQuestItemChange = null;
    }

    public void AddQuestItemsNetworked(bool sendNotification, params QuestItem[] questItems)
    {
        if (network == null)
        {
            network = ComponentManager<Raft_Network>.Value;
        }
        if (Raft_Network.IsHost)
        {
            // The host applies the amounts itself and then sends the whole QuestItems array, so
            // the other players receive totals for every item, not only the changed ones.
            AddQuestItems(questItems, sendNotification);
            Message_Quest_ModifyItemCount msg = new Message_Quest_ModifyItemCount(Messages.QuestItemModifyCount, network.NetworkIDManager, ObjectIndex, QuestItems);
            network.RPC(msg, Target.Other, EP2PSend.k_EP2PSendReliable, NetworkChannel.Channel_Game);
        }
        else
        {
            // A client does not change its own counts here; it only sends the amounts to the host.
            Message_Quest_ModifyItemCount msg = new Message_Quest_ModifyItemCount(Messages.QuestItemModifyCount, network.NetworkIDManager, ObjectIndex, questItems);
            network.SendP2P(network.HostID, msg, EP2PSend.k_EP2PSendReliable, NetworkChannel.Channel_Game);
        }
    }

    /// <summary>
    /// On the host, broadcasts every current count to the other players and raises
    /// OnQuestItemsModified; on a client it does nothing.
    /// </summary>
    public void SendModifiedQuestItemsMessage()
    {
        if (Raft_Network.IsHost)
        {
            Message_Quest_ModifyItemCount msg = new Message_Quest_ModifyItemCount(Messages.QuestItemModifyCount, network.NetworkIDManager, ObjectIndex, QuestItems);
            network.RPC(msg, Target.Other, EP2PSend.k_EP2PSendReliable, NetworkChannel.Channel_Game);

            if (OnQuestItemsModified != null)
            {
                OnQuestItemsModified();
            }
        }
    }


    public static void InitQuestItems()
    {
        // Each SO_QuestItem found under the SO_QuestItems resources path becomes one entry.
        SOQuestItems = Resources.LoadAll<SO_QuestItem>("SO_QuestItems");
        List<QuestItem> _QuestItems = new List<QuestItem>();
        for (int i = 0; i < SOQuestItems.Length; i++)
        {
            _QuestItems.Add(new QuestItem(SOQuestItems[i], 0));
        }

        // OrderBy is a stable sort, so items with the same destination type keep their load order.
        QuestItems = _QuestItems.OrderBy(q => q.SOQuestItem.destinationType).ToArray();
    }

    /// <summary>
    /// Case-insensitive lookup by name. A null, empty or unmatched string returns element 0 of
    /// Enum.GetValues, which is the member with the lowest underlying value. A T that is not an
    /// enum throws.
    /// </summary>
    public static T GetEnumValue<T>(string str) where T : struct, System.IConvertible
    {
        if (!typeof(T).IsEnum)
        {
            throw new System.Exception("T must be an Enumeration type.");
        }

        T val = ((T[])System.Enum.GetValues(typeof(T)))[0];
        if (!string.IsNullOrEmpty(str))
        {
            foreach (T enumValue in (T[])System.Enum.GetValues(typeof(T)))
            {
                if (enumValue.ToString().ToUpper().Equals(str.ToUpper()))
                {
                    val = enumValue;
                    break;
                }
            }
        }

        return val;
    }

    public static void LogAllQuestItems()
    {
        foreach (QuestItem item in QuestItems)
        {
            Debug.Log(item.SOQuestItem.questItemType + "has amount" + item.itemCount);
        }

    }

    public static QuestItem GetQuestItemFromType(QuestItemType p_type)
    {
        // Linear search in which the first match wins; a missing type logs a message and returns
        // null.
        for (int i = 0; i < QuestItems.Length; i++)
        {
            if (QuestItems[i].SOQuestItem.questItemType == p_type)
                return QuestItems[i];
        }

        Debug.Log("Unable to find landmarkQuestItem from type" + p_type);
        return null;
    }

    public static SO_QuestItem GetSOQuestItemFromType(QuestItemType questItemType)
    {
        for (int i = 0; i < SOQuestItems.Length; i++)
        {
            if (SOQuestItems[i].questItemType == questItemType)
                return SOQuestItems[i];
        }

        return null;
    }

    public static bool AddQuestItem(QuestItemType p_type, int p_amount, bool sendNotification)
    {
        QuestItem item = GetQuestItemFromType(p_type);

        if (item != null)
        {
            // p_amount is added as given, so a negative amount lowers the count.
            item.itemCount += p_amount;

            if (OnQuestItemChange != null)
                OnQuestItemChange(item, p_amount, sendNotification);

        }
        else
        {
            Debug.LogError("Can't find QuestItem in QuestItemArray with type " + p_type);
        }

        if (p_amount > 0 && soundManager != null && sendNotification)
        {
            soundManager.PlayUI_MoveItem();
        }

        return item != null;
    }

    public static bool AddQuestItems(QuestItem[] questItems, bool sendNotification)
    {
        // Null entries and entries without an asset are skipped without failing. The result is
        // false when the array holds nothing or any type is not found.
        bool allGood = true;

        if (questItems.ContainsItems())
        {
            for (int i = 0; i < questItems.Length; i++)
            {
                QuestItem questItem = questItems[i];

                if (questItem != null && questItem.SOQuestItem != null)
                {
                    if (!AddQuestItem(questItem.SOQuestItem.questItemType, questItem.itemCount, sendNotification))
                        allGood = false;
                }
            }
        }
        else
        {
            return false;
        }

        return allGood;
    }


    public static bool SetQuestItemCount(QuestItemType p_type, int p_amount, bool sendNotification)
    {
        QuestItem item = GetQuestItemFromType(p_type);
        if (item != null)
        {
            // Returns early when the value is unchanged, so no event with a zero change is raised.
            if (item.itemCount == p_amount)
                return true;
            // Example: setting a count of 3 to 5 gives dif = 2, so listeners see a gain of 2;
            // setting it to 1 gives -2.
            int dif = p_amount - item.itemCount;

            item.itemCount = p_amount;


            if (OnQuestItemChange != null)
                OnQuestItemChange(item, dif, sendNotification);
        }

        return item != null;

    }

    public static bool HasQuestItem(QuestItemType p_type, int p_amount = 1)
    {
        QuestItem item = GetQuestItemFromType(p_type);

        if (item != null && item.itemCount >= p_amount)
        {
            return true;
        }

        return false;
    }

    public static void ClearAllQuestItems()
    {
        foreach (QuestItem item in QuestItems)
        {
            if (item != null)
            {
                // Goes through SetQuestItemCount so listeners see each drop to zero, with
                // notifications off.
                SetQuestItemCount(item.SOQuestItem.questItemType, 0, false);
            }
        }
    }

    public override RGD Serialize_Save()
    {
        return new RGD_NetworkBehaviour(RGDType.NetworkBehaviour_QuestItemManager, this);
    }

    public override bool Deserialize(Message_NetworkBehaviour msg, CSteamID remoteID)
    {
        Messages type = msg.Type;
        // QuestCreate adopts the sender's object index, registers this manager under it and
        // overwrites the counts from the snapshot.
        if (type == Messages.QuestCreate)
        {
            Message_Quest_Create questMsg = msg as Message_Quest_Create;

            ObjectIndex = questMsg.NetworkID_ObjectIndex;
            NetworkIDManager.AddNetworkID(this);

            questMsg.RestoreQuestItems();

            return false;
        }
        else if(type == Messages.QuestItemModifyCount)
        {
            Message_Quest_ModifyItemCount questMsg = msg as Message_Quest_ModifyItemCount;

            if (Raft_Network.IsHost)
            {


                if (questMsg.rgdQuestItems.ContainsItems())
                {
                    for (int i = 0; i < questMsg.rgdQuestItems.Length; i++)
                    {
                        RGD_QuestItem rgdQuestItem = questMsg.rgdQuestItems[i];

                        // The host adds each received amount, then rewrites the record to the new
                        // total so the message holds totals instead of amounts.
                        if (AddQuestItem(rgdQuestItem.itemType, rgdQuestItem.itemCount, true))
                        {
                            rgdQuestItem.itemCount = GetQuestItemFromType(rgdQuestItem.itemType).itemCount;
                        }
                    }

                    return true;

                }

                return false;
            }
            else
            {
                // Clients treat the received counts as totals and overwrite their own, with
                // notifications on for gains.
                for (int i = 0; i < questMsg.rgdQuestItems.Length; i++)
                {
                    RGD_QuestItem rgdQuestItem = questMsg.rgdQuestItems[i];

                    SetQuestItemCount(rgdQuestItem.itemType, rgdQuestItem.itemCount, true);
                }

                if(OnQuestItemsModified != null)
                {
                    OnQuestItemsModified();
                }

                return false;
            }


        }


        // Other message types go to the base class.
        return base.Deserialize(msg, remoteID);
    }
}
