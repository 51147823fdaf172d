/*
 * Keeps a static registry of networked components, indexed first by a Type and then by a
 * NetworkIDTag, and routes incoming network messages to the registered component whose ObjectIndex
 * matches the message. Awake publishes the instance, Start caches Raft_Network and registers the
 * SoundManager, and unloading a scene wipes the static registries and the cached network. Each
 * LateUpdate gathers the messages of dirty tick components and sends them in one unreliable batch,
 * from host to all others or from client to host. Serialize_Create builds the ordered list of
 * creation messages a joining peer needs, and Deserialize switches on the message type to hand
 * each message to the right component or restore routine.
 */
using System;
using System.Collections.Generic;
using Steamworks;
using UnityEngine;

/*
 * This class handles the spawn and deletion of  objects. New objects will first call NetworkIDManager.AddNetworkID that registers it into
 * the listing for each type of object. On value change, that object will set itself to be dirty and upon being dirty NetworkIDManager will broadcast the value
 * change to other clients.
 */
public class NetworkIDManager : MonoBehaviour_Network, SceneEventInterface
{
    /// <summary>
    /// Cached network reference, filled in Start and nulled on scene unload; SendIDBehaviourDead
    /// refetches it from ComponentManager when it is null, so static callers still work between
    /// those points.
    /// </summary>
    private static Raft_Network network;
    /// <summary>
    /// Two-level map: the outer key is the Type a component was registered under, the inner key its
    /// tag, and the set holds the components. Because the Type is passed in by the caller, one
    /// component can sit under several keys. Every lookup by ObjectIndex is a linear scan of these
    /// sets.
    /// </summary>
    private static Dictionary<Type, Dictionary<NetworkIDTag, HashSet<MonoBehaviour_ID_Network>>> networkIDs = new Dictionary<Type, Dictionary<NetworkIDTag, HashSet<MonoBehaviour_ID_Network>>>();
    /// <summary>
    /// Components polled every LateUpdate for dirty state; kept separate from networkIDs because
    /// tick components are never looked up by index here.
    /// </summary>
    private static HashSet<MonoBehaviour_NetworkTick> networkTickIDs = new HashSet<MonoBehaviour_NetworkTick>();

    /// <summary>
    /// Runs before any Start in the same scene load, so other components can read
    /// ComponentManager&lt;NetworkIDManager&gt;.Value from their own Start.
    /// </summary>
    private void Awake()
    {
        ComponentManager<NetworkIDManager>.Value = this;
    }

    private void Start()
    {
        // Cached here rather than in Awake because the Raft_Network instance is read through
        // ComponentManager, which its own Awake is expected to fill.
        network = ComponentManager<Raft_Network>.Value;

        SoundManager soundManager = ComponentManager<SoundManager>.Value;
        if (soundManager != null)
        {
            // Only the host allocates the SoundManager index. A client registers the SoundManager
            // below with whatever index it has and receives the real one later in the
            // SoundManager_Create case of Deserialize; this works because lookups compare
            // ObjectIndex at search time, not at registration time.
            if (Raft_Network.IsHost)
                soundManager.ObjectIndex = SaveAndLoad.GetUniqueObjectIndex();

            AddNetworkID(soundManager);
        }

        // The manager joins the NetworkUpdateManager only on a host that started a new game; in
        // every other case it is never added there.
        if (Raft_Network.IsHost && GameManager.IsInNewGame)
        {
            NetworkUpdateManager.SetIndexForBehaviour(this);
            NetworkUpdateManager.AddBehaviour(this);
        }
    }

    /// <summary>
    /// Reused buffer for one frame's tick messages; it is cleared at the end of each LateUpdate
    /// that had tick components, so messages never carry over into the next frame.
    /// </summary>
    private List<Message> dirtyTickMessages = new List<Message>();

    /// <summary>
    /// Runs after all Update calls, so a component that marked itself dirty during this frame's
    /// Update is sent in the same frame.
    /// </summary>
    private void LateUpdate()
    {
        if(networkTickIDs != null && networkTickIDs.Count > 0)
        {
            foreach (MonoBehaviour_NetworkTick networkTickID in networkTickIDs)
            {
                // The null test also skips components that were destroyed but not yet removed from
                // the set, since Unity's equality treats destroyed objects as null. Checking
                // IsDirty means each component is serialized at most once per frame no matter how
                // often it changed.
                if (networkTickID != null && networkTickID.IsDirty)
                {
                    // Order matters: Serialize_Update fills MessagesStack, AddRange copies those
                    // entries into the frame buffer, and only then is Clean called on the
                    // component.
                    networkTickID.Serialize_Update();
                    dirtyTickMessages.AddRange(networkTickID.MessagesStack);
                    networkTickID.Clean();
                }
            }

            // Nothing is sent on a frame where no tick component was dirty.
            if (dirtyTickMessages != null && dirtyTickMessages.Count > 0)
            {
                // The host broadcasts to every other peer; a client only ever talks to the host,
                // which is then responsible for relaying. Unreliable send means a lost tick update
                // is simply replaced by a later one rather than resent.
                if (Raft_Network.IsHost)
                    network.RPC(dirtyTickMessages, Target.Other, EP2PSend.k_EP2PSendUnreliable, NetworkChannel.Channel_Game);
                else
                    network.SendP2P(network.HostID, dirtyTickMessages, EP2PSend.k_EP2PSendUnreliable, NetworkChannel.Channel_Game);
            }

            // Clearing inside the outer if is enough because the buffer can only be filled inside
            // it.
            dirtyTickMessages.Clear();
        }
    }

    /// <summary>
    /// Static fields survive scene changes, so without this the next scene would still see
    /// components and a network reference from the unloaded one.
    /// </summary>
    public void OnSceneEvent(SceneEvent sceneEvent)
    {
        if (sceneEvent == SceneEvent.Unload)
        {
            networkIDs.Clear();
            networkTickIDs.Clear();
            network = null;
        }
    }

    /*
     * This function is called by networkIDs themselves to manage their deletion. The function sends off a message to the server communicating
     * the id of the object to be removed. If the message is received by the server directly (observers are not directly connected to each other)
     * it will then delete the object and broadcast out to everyone else to delete it as well.
     */
    public static void SendIDBehaviourDead(uint objectIndex, System.Type type, bool removeInstantly = false)
    {
        // Lazily refetched because this static method can run before Start or after an unload has
        // nulled the field.
        if (network == null)
            network = ComponentManager<Raft_Network>.Value;

        // One message object serves both the host's local apply and the broadcast, so every peer
        // receives exactly what the host applied.
        Message_SetIDBehaviourDead message = new Message_SetIDBehaviourDead(Messages.SetIDBehaviourDead, network.NetworkIDManager, objectIndex, type, removeInstantly);
        // On the host the death is applied first and only rebroadcast when the registered
        // component accepts it; a client cannot act alone and sends the request to the host, whose
        // Deserialize routes it through the SetIDBehaviourDead case below.
        if (Raft_Network.IsHost)
        {
            // The lookup uses exactly the Type passed in, so the component must have been
            // registered under that same Type. If nothing is found, or its Deserialize returns
            // false, no peer is told.
            MonoBehaviour_ID_Network networkID = GetNetworkIDFromObjectIndex(objectIndex, type);
            if (networkID != null && networkID.Deserialize(message, network.HostID))
                network.RPC(message, Target.Other, EP2PSend.k_EP2PSendReliable, NetworkChannel.Channel_Game);
        }
        else
            network.SendP2P(network.HostID, message, EP2PSend.k_EP2PSendReliable, NetworkChannel.Channel_Game);
    }

    /// <summary>
    /// Null is ignored. The Contains check plus HashSet semantics mean repeated registration keeps
    /// a single entry, so a component is serialized at most once per frame.
    /// </summary>
    public static void AddNetworkIDTick(MonoBehaviour_NetworkTick networkTickID)
    {
        if (networkTickID == null)
            return;

        if (!networkTickIDs.Contains(networkTickID))
            networkTickIDs.Add(networkTickID);
    }

    /*
     * AddNetworkID adds a variable amount of parameters depending on what use you have. The networkID contains the object index and the type, whereas any extra work needed to find the object
     * can just be referenced by the location of the network ID. Dictionary<Type, Dictionary<NetworkIDTag, HashSet<MonoBehaviour_ID_Network>>> networkIDs stores the mapped location of the network ID using each key.
     */
    public static void AddNetworkID(MonoBehaviour_ID_Network networkID) { AddNetworkID(networkID, networkID.GetType(), NetworkIDTag.None); }
    /// <summary>
    /// The shorter overloads fill in the component's runtime type and NetworkIDTag.None. Pass an
    /// explicit Type to register under a base class: generic lookups such as
    /// GetNetworkIDFromObjectIndex&lt;AI_NetworkBehaviour&gt; compare typeof(T) by exact dictionary
    /// key, so a subclass registered only under its own runtime type would not be found there.
    /// </summary>
    public static void AddNetworkID(MonoBehaviour_ID_Network networkID, NetworkIDTag tag) { AddNetworkID(networkID, networkID.GetType(), tag); }
    public static void AddNetworkID(MonoBehaviour_ID_Network networkID, Type type) { AddNetworkID(networkID, type, NetworkIDTag.None); }
    /// <summary>
    /// Inner dictionaries and sets are created on first use. A null Type returns without
    /// registering anything, and adding the same component twice under the same Type and tag keeps
    /// one entry.
    /// </summary>
    public static void AddNetworkID(MonoBehaviour_ID_Network networkID, Type type, NetworkIDTag tag)
    {
        if (type == null)
            return;

        if (!networkIDs.ContainsKey(type))
            networkIDs.Add(type, new Dictionary<NetworkIDTag, HashSet<MonoBehaviour_ID_Network>>());

        var networkIDTags = networkIDs[type];
        if (!networkIDTags.ContainsKey(tag))
            networkIDTags.Add(tag, new HashSet<MonoBehaviour_ID_Network>());

        // No check on ObjectIndex here, so two components sharing an index can both be registered;
        // lookups then return whichever the scan reaches first.
        networkIDTags[tag].Add(networkID);
    }

    //Remove Network ID for key
    public static void RemoveNetworkTickID(MonoBehaviour_NetworkTick networkTickID)
    {
        // Null and unknown components are silently ignored, so calling this twice, or after an
        // unload has cleared the set, is harmless.
        if (networkTickID == null)
            return;

        if (!networkTickIDs.Contains(networkTickID))
            return;

        networkTickIDs.Remove(networkTickID);
    }

    /*
     * Same as AddNetworkID, remove network ID removes it in variable ways depending on what called it. 
     */
    public static void RemoveNetworkID(MonoBehaviour_ID_Network networkID)
    {
        // Uses the runtime type and NetworkIDTag.None, so it only undoes a registration made with
        // those same keys. A component added with an explicit Type or tag must be removed with the
        // matching overload or it stays listed.
        System.Type type = networkID.GetType();
        RemoveNetworkID(networkID, type, NetworkIDTag.None);
    }
    public static void RemoveNetworkID(MonoBehaviour_ID_Network networkID, System.Type type) { RemoveNetworkID(networkID, type, NetworkIDTag.None); }
    /// <summary>
    /// Any missing key returns quietly. Emptied inner sets and dictionaries are left in place,
    /// which is why GetNetworkdIDs can return an empty array for a type rather than null.
    /// </summary>
    public static void RemoveNetworkID(MonoBehaviour_ID_Network networkID, System.Type type, NetworkIDTag tag)
    {
        if (type == null)
            return;

        if (!networkIDs.ContainsKey(type))
            return;

        var networkIDTags = networkIDs[type];
        if (!networkIDTags.ContainsKey(tag))
            return;

        networkIDTags[tag].Remove(networkID);
    }

    /*
     * Network IDs will continually add themselves to the NetworkIDManager but will also continually need to remove themselves from that same
     * list to not show any deleted objects to clients after they have joined the game, as only objects currently in the list will be serialized for restoration.
     */
    public static MonoBehaviour_ID_Network GetNetworkIDFromObjectIndex(uint objectIndex, System.Type type)
    {
        // Scans every tag set under this exact Type and returns the first component whose
        // ObjectIndex equals the argument, or null when the Type was never registered or no entry
        // matches.
        if (!networkIDs.ContainsKey(type))
            return null;

        var networkIDTags = networkIDs[type];
        // With several tags under one Type, the search order follows the dictionary's enumeration
        // order, not tag order.
        if (networkIDTags != null)
        {
            foreach (var networkID_Tag in networkIDTags.Values)
            {
                foreach (var networkID in networkID_Tag)
                {
                    if (networkID.ObjectIndex == objectIndex)
                        return networkID;
                }
            }
        }

        return null;
    }

    /*
     * Built to recursively go through all possible types of key to try and find the object, if the object is already known, objectIndex can be used
     * to find it.
     */
    public static MonoBehaviour_ID_Network GetNetworkIDFromObjectIndex(uint objectIndex)
    {
        // Searches every Type and tag, so its cost grows with the total number of registrations.
        // Deserialize uses it for messages whose target can be of many component types, such as
        // Fuel_Increment or PlayerSeat_Take.
        foreach (var networkIDTags in networkIDs.Values)
        {
            foreach (var networkID_Tag in networkIDTags.Values)
            {
                foreach (var networkID in networkID_Tag)
                {
                    if (networkID.ObjectIndex == objectIndex)
                        return networkID;
                }
            }
        }
        return null;
    }

    /// <summary>
    /// Same scan restricted to typeof(T), ignoring tags. The (T)(object) double cast lets a
    /// MonoBehaviour_ID_Network be returned as an unconstrained T, and it succeeds only if the
    /// stored component really is a T. For reference types the miss result is null.
    /// </summary>
    public static T GetNetworkIDFromObjectIndex<T>(uint objectIndex)
    {
        System.Type type = typeof(T);
        if (networkIDs.ContainsKey(type))
        {
            var networkIDTags = networkIDs[type];
            foreach (var networkID_Tag in networkIDTags.Values)
            {
                foreach (var networkID in networkID_Tag)
                {
                    if (networkID.ObjectIndex == objectIndex)
                        return (T)(object)networkID;
                }
            }
        }
        return default(T);
    }

    /// <summary>
    /// Looks only in the single set for this tag under typeof(T), so a component registered under
    /// the same type but another tag is not returned.
    /// </summary>
    public static T GetNetworkIDFromObjectIndex<T>(uint objectIndex, NetworkIDTag tag)
    {
        System.Type type = typeof(T);
        if (networkIDs.ContainsKey(type))
        {
            var networkIDTags = networkIDs[type];
            if (networkIDTags.ContainsKey(tag))
            {
                foreach (var networkID in networkIDTags[tag])
                {
                    if (networkID.ObjectIndex == objectIndex)
                        return (T)(object)networkID;
                }
            }
        }
        return default(T);
    }

    /// <summary>
    /// Returns null when typeof(T) was never registered, but an array, possibly empty, once it has
    /// been. Each entry is GetComponentInChildren&lt;T&gt;(true), which searches the registered
    /// component's own GameObject first and includes inactive children; when nothing is found a
    /// null element is added. Null registrations are logged and skipped.
    /// </summary>
    public static T[] GetNetworkdIDs<T>()
    {
        System.Type type = typeof(T);
        if(networkIDs.ContainsKey(type))
        {
            List<T> collection = new List<T>();
            foreach (var networkIDTags in networkIDs[type])
            {
                foreach (var networkID in networkIDTags.Value)
                {
                    if (networkID != null)
                        collection.Add(networkID.GetComponentInChildren<T>(true));
                    else
                        Debug.Log("MonoBehaviour_ID_Network is null. Type[" + type + "], NetworkIDTag[" + networkIDTags.Key + "]");
                }
            }
            // Results from all tags under the type are combined into one array, in enumeration
            // order.
            return collection.ToArray();
        }
        return null;
    }

    /// <summary>
    /// Unlike the untagged variant, this calls GetComponentInChildren&lt;T&gt;() without
    /// includeInactive, so a T on an inactive child yields null, and registrations are not checked
    /// for null first.
    /// </summary>
    public static T[] GetNetworkdIDs<T>(NetworkIDTag tag)
    {
        System.Type type = typeof(T);
        if(networkIDs.ContainsKey(type))
        {
            var networkIDTags = networkIDs[type];
            if(networkIDTags.ContainsKey(tag))
            {
                // This local named networkIDs hides the static field of the same name for the rest
                // of this block, so the loop below iterates the tag's set, not the whole registry.
                HashSet<MonoBehaviour_ID_Network> networkIDs = networkIDTags[tag];
                // Sized from the set's Count, so the array holds exactly one slot per
                // registration, with null where a component lacked a T.
                T[] networks = new T[networkIDs.Count];
                int i = 0;
                foreach(var networkID in networkIDs)
                    networks[i++] = networkID.GetComponentInChildren<T>();
                return networks;
            }
        }
        return null;
    }

    /// <summary>
    /// The manager's own record is always the first entry; the egg record is appended only when at
    /// least one egg is registered under NetworkIDTag.ChickenEgg.
    /// </summary>
    public override List<RGD> Serialize_SaveMultiple()
    {
        List<RGD> saveMultiple = new List<RGD>();
        saveMultiple.Add(new RGD_NetworkBehaviour(RGDType.NetworkBehaviour_NetworkIDManager, this));

        //Save chicken eggs right after the id manager, the reason for this is that we need to restore the chickens before we restore the eggs as the chicken handles most of that logic, specifically calling CreateEgg.

        PickupItem_Networked[] allChickenEggs = GetNetworkdIDs<PickupItem_Networked>(NetworkIDTag.ChickenEgg);
        if (allChickenEggs.ContainsItems())
        {
            saveMultiple.Add(new RGD_Chicken_Eggs(allChickenEggs));
        }
        return saveMultiple;
    }

    /// <summary>
    /// Builds the creation messages for a joining peer in a fixed order via AddMessage. Each block
    /// reads live state, and the registry blocks use GetNetworkdIDs, so only components still
    /// registered are included. Reordering blocks changes restore order on the receiving side.
    /// </summary>
    public override void Serialize_Create()
    {
        // The manager's own create message is queued first, ahead of every other block.
        AddMessage(new Message_NetworkBehaviour(Messages.CreateNetworkIDManager, this));

        #region Save Quests
        // Quest progress is sent as the list of unlocked quest indexes from QuestProgressTracker;
        // the QuestRestore case of Deserialize passes it back to that tracker.
        Message_RestoreQuests restoreQuestMessages = new Message_RestoreQuests(Messages.QuestRestore, this, QuestProgressTracker.GetUnlockedQuestsIndexes());
        AddMessage(restoreQuestMessages);
        #endregion

        #region Save Entities
        // Network_Host_Entities appends its own messages into a list, which is queued as a group.
        Network_Host_Entities network_Host_Entities = ComponentManager<Network_Host_Entities>.Value;
        if (network_Host_Entities != null)
        {
            List<Message_NetworkBehaviour> messages = new List<Message_NetworkBehaviour>();
            network_Host_Entities.Serialize_CreateFromIDManager(messages);
            AddMessage(messages);
        }
        #endregion
        #region Save Chunks
        ChunkManager chunkManager = ComponentManager<ChunkManager>.Value;
        if (chunkManager != null)
        {
            // Chunk points travel with the ChunkManager's ObjectIndex; the message is skipped when
            // the list has no items.
            List<ChunkPoint> chunkPoints = chunkManager.GetAllChunkPointsList();
            if (chunkPoints.ContainsItems())
            {
                Message_ChunkManager_ChunkPoints message_ChunkPoints = new Message_ChunkManager_ChunkPoints(Messages.ChunkManager_Create, this, chunkManager.ObjectIndex, chunkPoints);
                AddMessage(message_ChunkPoints);
            }
        }
        #endregion

        #region Save Quest Items
        // The quest item list is read from the static QuestItemManager.QuestItems, while the
        // instance supplies only the ObjectIndex; a missing manager is logged and nothing is sent.
        QuestItemManager questItemQuest = ComponentManager<QuestItemManager>.Value;
        if (questItemQuest != null)
        {
            Message_Quest_Create message = new Message_Quest_Create(Messages.QuestCreate, this, questItemQuest.ObjectIndex, QuestItemManager.QuestItems);
            AddMessage(message);
        }
        else
            Debug.Log("Unable to find landmarkQuest script via componentmanager");
        #endregion

        #region Save Notebook
        // The whole NoteBook instance is handed to the message along with its ObjectIndex.
        NoteBook noteBook = ComponentManager<NoteBook>.Value;
        if (noteBook != null)
        {
            Message_NoteBook_Create message = new Message_NoteBook_Create(Messages.NoteBook_Create, this, noteBook.ObjectIndex, noteBook);
            AddMessage(message);
        }
        #endregion

        #region Save Trophy Boards
        // Trophy holders are gathered from the registry; the TrophyHolder_Create case in
        // Deserialize restores them onto the receiver's own GetNetworkdIDs<TrophyHolder>() array.
        TrophyHolder[] trophyHolders = GetNetworkdIDs<TrophyHolder>();
        if (trophyHolders.ContainsItems())
        {
            Message_TrophyBoardCreate message = new Message_TrophyBoardCreate(Messages.TrophyHolder_Create, this, trophyHolders);
            AddMessage(message);
        }
        #endregion

        #region Chickens
        //Note: Chicken needs to be restored after eggs! Chicken logic will restore where the eggs came from and adds a new GetInvolved component if the host created them
        //      If the chicken comes first the chicken will spawn its own since the old ones have been deleted
        PickupItem_Networked[] allChickenEggs = GetNetworkdIDs<PickupItem_Networked>(NetworkIDTag.ChickenEgg);
        // Eggs are queued here, ahead of the AI network behaviour block further down.
        if (allChickenEggs.ContainsItems())
        {
            AddMessage(new Message_ChickenEggs(Messages.Chicken_CreateEggs, this, allChickenEggs));
        }
        #endregion

        #region Sprinkler
        // The blocks from here on share a pattern: collect one component type from the registry
        // and queue one batched create message only when the array has items. The matching
        // Deserialize case passes the receiver's own array of that type to the message's Restore
        // method.
        Sprinkler[] sprinklers = GetNetworkdIDs<Sprinkler>();
        if (sprinklers.ContainsItems())
        {
            AddMessage(new Message_Sprinkler_Create(Messages.Sprinkler_Create, this, sprinklers));
        }
        #endregion 

        #region Recievers
        // Recievers, like radios and scarecrows, are restored with a reference to this manager as
        // well as the array.
        Reciever[] recievers = GetNetworkdIDs<Reciever>();
        if (recievers.ContainsItems())
        {
            AddMessage(new Message_Reciever_Create(Messages.Reciever_Create, this, recievers));
        }
        #endregion

        #region Radios
        RadioPlayer[] radios = GetNetworkdIDs<RadioPlayer>();
        if (radios.ContainsItems())
        {
            AddMessage(new Message_RadioPlayer_Create(Messages.Radio_Create, this, radios));
        }
        #endregion

        #region Motor Wheels
        // Motor wheels and steering wheels each get their own batched message, restored separately
        // in Deserialize.
        MotorWheel[] motorWheels = GetNetworkdIDs<MotorWheel>();
        if (motorWheels.ContainsItems())
        {
            AddMessage(new Message_MotorWheelCreate(Messages.MotorWheelCreate, this, motorWheels));
        }
        #endregion

        #region Steering Wheels
        SteeringWheel[] steeringWheels = GetNetworkdIDs<SteeringWheel>();
        if (steeringWheels.ContainsItems())
        {
            AddMessage(new Message_SteeringWheel_Create(Messages.SteeringWheelCreate, this, steeringWheels));
        }
        #endregion

        #region Extractors
        // Extractors are read under the Placeable_Extractor type, which must match the Type they
        // were registered with.
        Placeable_Extractor[] extractors = GetNetworkdIDs<Placeable_Extractor>();
        if (extractors.ContainsItems())
        {
            AddMessage(new Message_Extractor_Create(Messages.Extractor_Create, this, extractors));
        }
        #endregion

        //Note: Make sure scarecrow spawns after all seeds have restored
        #region Scarecrow
        Scarecrow[] scarecrows = GetNetworkdIDs<Scarecrow>();
        if (scarecrows.ContainsItems())
        {
            AddMessage(new Message_Scarecrow_Create(Messages.Scarecrow_Create, this, scarecrows));
        }
        #endregion

        #region Item Collectors
        // Item collectors follow the same batched pattern; the ItemCollectorCreate case in
        // Deserialize restores them.
        ItemCollector[] itemCollectors = GetNetworkdIDs<ItemCollector>();
        if (itemCollectors.ContainsItems())
        {
            AddMessage(new Message_ItemCollectorCreate(Messages.ItemCollectorCreate, this, itemCollectors));
        }
        #endregion

        #region Save AI Network Behaviour Creations
        // Each AI behaviour appends its own creation messages to one shared list, which is then
        // wrapped in a single AINetworkBehaviourCreate message. The receiver unwraps it and sends
        // each inner message back through Deserialize.
        AI_NetworkBehaviour[] aiNetworks = GetNetworkdIDs<AI_NetworkBehaviour>();
        if (aiNetworks.ContainsItems())
        {
            List<Message_NetworkBehaviour> saveAINetwork = new List<Message_NetworkBehaviour>();
            for (int i = 0; i < aiNetworks.Length; i++)
            {
                AI_NetworkBehaviour ai = aiNetworks[i];
                // An element can be null when GetNetworkdIDs found no AI_NetworkBehaviour on a
                // registered object, so such entries are skipped.
                if (ai != null)
                {
                    ai.Serialize_CreateFromIDManager(saveAINetwork);
                }
            }
            // Should only seriailze the network behaviours if there was at least one ai found.
            if (saveAINetwork.ContainsItems() == true)
            {
                Message_AINetworkBehaviours_Create messageAINetworkBehaviour = new Message_AINetworkBehaviours_Create(Messages.AINetworkBehaviourCreate, this);
                // The inner messages are attached after construction rather than through the
                // constructor.
                messageAINetworkBehaviour.createMessages = saveAINetwork.ToArray();
                AddMessage(messageAINetworkBehaviour);
            }
        }
        #endregion

        #region Write Texts
        // Signs are collected as TextWriterObject components and restored by the Sign_Create case.
        TextWriterObject[] writeTextComponents = GetNetworkdIDs<TextWriterObject>();
        if (writeTextComponents.ContainsItems())
        {
            AddMessage(new Message_Sign_Create(Messages.Sign_Create, this, writeTextComponents));
        }
        #endregion

        #region Battery Charger
        // Battery chargers have a create message but no per-event cases in Deserialize; their
        // other messages reach components through other cases.
        BatteryCharger[] batteryChargers = GetNetworkdIDs<BatteryCharger>();
        if (batteryChargers.ContainsItems())
        {
            AddMessage(new Message_BatteryCharger_Create(Messages.BatteryCharger_Create, this, batteryChargers));
        }
        #endregion

        #region Treasure Points
        // Treasure points use the TreasurePointManager_Create message type, which Deserialize
        // hands to the TreasurePointManager singleton rather than to the points themselves.
        TreasurePoint[] treasurePoints = GetNetworkdIDs<TreasurePoint>();
        if (treasurePoints.ContainsItems())
        {
            AddMessage(new Message_TreasurePoint_Create(Messages.TreasurePointManager_Create, this, treasurePoints));
        }
        #endregion

        #region Bee Hives
        // Bee hives follow the batched pattern; the BeeHiveCreate case restores them.
        BeeHive[] beeHives = GetNetworkdIDs<BeeHive>();
        if (beeHives.ContainsItems())
        {
            AddMessage(new Message_BeeHive_Create(Messages.BeeHiveCreate, this, beeHives));
        }
        #endregion

        #region Sound Manager
        // Only the host's SoundManager index is sent, and the SoundManager_Create case copies it
        // onto the receiver's SoundManager, which is how a client learns the index Start could not
        // assign.
        SoundManager soundManager = ComponentManager<SoundManager>.Value;
        if (soundManager != null)
        {
            AddMessage(new Message_NetworkBehaviour_ID(Messages.SoundManager_Create, network.NetworkIDManager, soundManager.ObjectIndex));
        }
        #endregion

        // Mesh paths are sent only when at least one path connection exists.
        if (MeshPath.PathConnections != null && MeshPath.PathConnections.Count > 0) {
            AddMessage(new Message_MeshPath_CreateAll(Messages.MeshPath_CreateAll, this));
        }

        // World events are queued unconditionally and always last.
        AddMessage(new Message_WorldEvent_Create(Messages.WorldEvent_Create, this));
    }

    /*
     * Clients and server play a ping-pong game with the networkIDs, with this logic handling where the packet will be relayed next, or if it
     * needs to be relayed at all. Server sends message to NetworkIDManager <-> NetworkIDManager broadcasts out packet to relvant networkID object.
     */
    public override bool Deserialize(Message_NetworkBehaviour msg, CSteamID remoteID)
    {
        // netID is null for messages that are not Message_NetworkBehaviour_ID, so only cases whose
        // message type carries an ObjectIndex may read netID.NetworkID_ObjectIndex. The return
        // value is the handler's answer; in SendIDBehaviourDead a true result is what triggers the
        // host's rebroadcast.
        var netID = msg as Message_NetworkBehaviour_ID;
        switch (msg.Type)
        {
            case Messages.SetIDBehaviourDead:

                Message_SetIDBehaviourDead idDestroyMessage = msg as Message_SetIDBehaviourDead;
                // The target type travels as a name and is resolved here, then the lookup is
                // limited to that type, matching how SendIDBehaviourDead looked it up on the
                // sender.
                System.Type objectType = System.Type.GetType(idDestroyMessage.objectTypeName);
                MonoBehaviour_ID_Network networkID = GetNetworkIDFromObjectIndex(idDestroyMessage.objectIndexValue, objectType);
                // The component's own Deserialize decides the outcome; when no component matches,
                // control falls to the final return false.
                if (networkID != null)
                    return networkID.Deserialize(msg, remoteID);

                break;

            #region ChunkManager
            // Creation goes to the ChunkManager singleton and reports false; later chunk messages
            // are routed by index, so the ChunkManager must be registered under its own type with
            // that ObjectIndex.
            case Messages.ChunkManager_Create:
                ComponentManager<ChunkManager>.Value.Deserialize(msg, remoteID);
                break;
            case Messages.ChunkManager_RefreshChunkPoints:
            case Messages.ChunkManager_ClearChunkPoints:
                return GetNetworkIDFromObjectIndex<ChunkManager>(netID.NetworkID_ObjectIndex).Deserialize(msg, remoteID);
            #endregion

            #region QuestItems
            case Messages.QuestCreate:
                // QuestCreate returns the singleton's result, while the later count updates are
                // routed by index to a registered QuestItemManager.
                return ComponentManager<QuestItemManager>.Value.Deserialize(msg, remoteID);
            case Messages.QuestItemModifyCount:
                return GetNetworkIDFromObjectIndex<QuestItemManager>(netID.NetworkID_ObjectIndex).Deserialize(msg, remoteID);
            #endregion

            #region NoteBook
            // NoteBook creation targets the singleton; page flips, unlocks and visibility changes
            // need the NoteBook registered under its own type.
            case Messages.NoteBook_Create:
                ComponentManager<NoteBook>.Value.Deserialize(msg, remoteID);
                break;
            case Messages.NoteBook_SetNoteUnlockState:
            case Messages.NoteBook_FlipPage:
            case Messages.NoteBook_SetBookVisibleState:
                return GetNetworkIDFromObjectIndex<NoteBook>(netID.NetworkID_ObjectIndex).Deserialize(msg, remoteID);
            #endregion

            #region NetworkIDManager
            // The message carries the host's index for the entities component; it is assigned
            // before AddNetworkID so the later lookups in the cases below can find it.
            case Messages.CreateHostNetworkEntities:

                Network_Host_Entities network_Host_Entities = ComponentManager<Network_Host_Entities>.Value;
                if (network_Host_Entities != null)
                {
                    network_Host_Entities.ObjectIndex = netID.NetworkID_ObjectIndex;
                    AddNetworkID(network_Host_Entities);
                }
                return false;
            #endregion

            // These four message types share one handler: all go to the Network_Host_Entities
            // found by index, which is why CreateHostNetworkEntities must be handled first.
            case Messages.Shark_Create:
            #region Network Host Entities
            case Messages.DamageEntity:
                #region Boss_Seagull
            case Messages.Seagull_Create:
                #endregion
            case Messages.CreateAINetworkBehaviour:
                {
                    MonoBehaviour_ID_Network network_Host_Entity = GetNetworkIDFromObjectIndex<Network_Host_Entities>(netID.NetworkID_ObjectIndex);
                    if (network_Host_Entity != null)
                    {
                        return network_Host_Entity.Deserialize(msg, remoteID);
                    }
                }
                break;
            #endregion
            #region QuestProgressTracker Network Messages
            // Quest messages go to the static QuestProgressTracker, which needs no registry
            // lookup; the case reports false.
            case Messages.QuestRestore:
            case Messages.QuestFinish:
            case Messages.QuestProgress:

                QuestProgressTracker.Deserialize_NetworkMessage(msg);
                break;
            #endregion
            #region TrophyHolder
            // Create messages restore onto whatever components of that type are registered on this
            // peer and then report false.
            case Messages.TrophyHolder_Create:
                Message_TrophyBoardCreate trophyBoardCreate = msg as Message_TrophyBoardCreate;
                trophyBoardCreate.RestoreTrophyHolders(GetNetworkdIDs<TrophyHolder>());
                break;
            case Messages.TrophyHolder_Pickup:
            case Messages.TrophyHolder_Place:

                // Pickup and place are routed by index to a TrophyHolder; if none matches, the
                // case reports false.
                MonoBehaviour_ID_Network trophyHolder = GetNetworkIDFromObjectIndex<TrophyHolder>(netID.NetworkID_ObjectIndex);
                if (trophyHolder != null)
                {
                    return trophyHolder.Deserialize(msg, remoteID);
                }
                break;
            #endregion
            #region Signs
            // Signs are restored onto all registered TextWriterObject components.
            case Messages.Sign_Create:
                Message_Sign_Create message = msg as Message_Sign_Create;
                message.RestoreSigns(GetNetworkdIDs<TextWriterObject>());
                break;
            case Messages.Sign_StartEdit:
            case Messages.Sign_EndEdit:
            case Messages.Sign_OnEdit:
                // Edit start, end and change all go to the same registered TextWriterObject.
                MonoBehaviour_ID_Network writeTextManager = GetNetworkIDFromObjectIndex<TextWriterObject>(netID.NetworkID_ObjectIndex);
                if (writeTextManager != null)
                {
                    return writeTextManager.Deserialize(msg, remoteID);
                }
                break;
            #endregion
            #region CookingPot
            case Messages.CookingPot_Pickup:
            case Messages.CookingPot_Insert:
            case Messages.CookingPot_PickupFood:
            case Messages.CookingPot_Start:
            case Messages.CookingPot_Finish:
                // Cooking pot messages are looked up under the CookingTable type, so the pot must
                // be registered as CookingTable.
                MonoBehaviour_ID_Network cooker = GetNetworkIDFromObjectIndex<CookingTable>(netID.NetworkID_ObjectIndex);
                if (cooker != null)
                {
                    return cooker.Deserialize(msg, remoteID);
                }
                break;
            #endregion
            #region Fuel
            case Messages.Fuel_Increment:
                // Fuel, tank, extractor, battery, throwable, button, anchor and similar messages
                // use the untyped lookup across all types, because the receiving component can be
                // of more than one type.
                MonoBehaviour_ID_Network fuelIncrement = GetNetworkIDFromObjectIndex(netID.NetworkID_ObjectIndex);
                if (fuelIncrement != null)
                {
                    return fuelIncrement.Deserialize(msg, remoteID);
                }
                break;
            #endregion
            #region Tank
            case Messages.Tank:
            case Messages.Tank_SetValue:
                // Both tank messages use the untyped search; the first component anywhere with
                // that index receives them.
                MonoBehaviour_ID_Network tank = GetNetworkIDFromObjectIndex(netID.NetworkID_ObjectIndex);
                if (tank != null)
                {
                    return tank.Deserialize(msg, remoteID);
                }
                break;
            #endregion
            #region Extractors
            case Messages.ExtractorProcessTanks:
            case Messages.ExtractorHarvestOutput:
                // Extractor events, unlike the Extractor_Create restore, are found by index across
                // every type.
                MonoBehaviour_ID_Network extractor = GetNetworkIDFromObjectIndex(netID.NetworkID_ObjectIndex);
                if (extractor != null)
                {
                    return extractor.Deserialize(msg, remoteID);
                }
                break;
            #endregion
            #region Sprinklers
            case Messages.Sprinkler_Create:
                Message_Sprinkler_Create message_Sprinkler_Create = msg as Message_Sprinkler_Create;
                message_Sprinkler_Create.RestoreSprinklers(GetNetworkdIDs<Sprinkler>());
                break;
            case Messages.Sprinkler_Water:
                // Watering is routed to a Sprinkler registered under that exact type.
                MonoBehaviour_ID_Network sprinkler = GetNetworkIDFromObjectIndex<Sprinkler>(netID.NetworkID_ObjectIndex);
                if (sprinkler != null)
                {
                    return sprinkler.Deserialize(msg, remoteID);
                }
                break;
            #endregion
            #region Battery
            case Messages.Battery_Insert:
            case Messages.Battery_Take:
            case Messages.Battery_Update:
            case Messages.Battery_OnOff:
                // All four battery messages share the untyped lookup.
                MonoBehaviour_ID_Network battery = GetNetworkIDFromObjectIndex(netID.NetworkID_ObjectIndex);
                if (battery != null)
                {
                    return battery.Deserialize(msg, remoteID);
                }
                break;
            #endregion
            #region Throwable Projectile
            case Messages.ThrowableComponent_Throw:
            case Messages.ThrowableComponent_Collision:
                // Throw and collision messages reach whichever component holds the index.
                MonoBehaviour_ID_Network throwableComponent = GetNetworkIDFromObjectIndex(netID.NetworkID_ObjectIndex);
                if (throwableComponent != null)
                {
                    return throwableComponent.Deserialize(msg, remoteID);
                }
                break;
            #endregion
            #region Chicken
            case Messages.Chicken_CreateEggs:
                Message_ChickenEggs eggMessage = msg as Message_ChickenEggs;
                // Eggs are restored by the message itself; no registry array is passed in.
                eggMessage.RestoreEggs();
                break;
            #endregion
            #region Reciever
            case Messages.Reciever_Create:
                Message_Reciever_Create message_Reciever_Create = msg as Message_Reciever_Create;
                // Recievers are restored onto the registered array, with this manager passed in as
                // well.
                message_Reciever_Create.RestoreRecievers(GetNetworkdIDs<Reciever>(), this);
                break;
            case Messages.Reciever_Antenna_Connect:
            case Messages.Reciever_FrequencyUpdate:
                // Antenna and frequency updates go to a Reciever registered under its own type.
                MonoBehaviour_ID_Network reciever = GetNetworkIDFromObjectIndex<Reciever>(netID.NetworkID_ObjectIndex);
                if (reciever != null)
                {
                    return reciever.Deserialize(msg, remoteID);
                }
                break;
            #endregion
            #region Radio
            case Messages.Radio_Create:
                Message_RadioPlayer_Create message_RadioPlayer_Create = msg as Message_RadioPlayer_Create;
                // Radios are restored with this manager passed in, like recievers.
                message_RadioPlayer_Create.RestoreRadios(GetNetworkdIDs<RadioPlayer>(), this);
                break;
            case Messages.Radio_Toggle:
                // Toggling is routed to a RadioPlayer found by index.
                MonoBehaviour_ID_Network radio = GetNetworkIDFromObjectIndex<RadioPlayer>(netID.NetworkID_ObjectIndex);
                if (radio != null)
                {
                    return radio.Deserialize(msg, remoteID);
                }
                break;
            #endregion

            #region MotorWheels
            case Messages.MotorWheelCreate:
                Message_MotorWheelCreate motorWheelCreateMessage = msg as Message_MotorWheelCreate;
                // Motor wheels are restored onto the registered MotorWheel array.
                motorWheelCreateMessage.RestoreMotorWheels(GetNetworkdIDs<MotorWheel>());
                break;
            case Messages.MotorWheel_Inverse:
            case Messages.MotorWheel_PowerButton:
                // Inverse and power messages share one MotorWheel lookup.
                MonoBehaviour_ID_Network motorWheel = GetNetworkIDFromObjectIndex<MotorWheel>(netID.NetworkID_ObjectIndex);
                if (motorWheel != null)
                {
                    return motorWheel.Deserialize(msg, remoteID);
                }
                break;
            #endregion
            #region SteeringWheel
            case Messages.SteeringWheelCreate:
                Message_SteeringWheel_Create steeringWheelCreateMessage = msg as Message_SteeringWheel_Create;
                // Steering wheels are restored onto the registered array.
                steeringWheelCreateMessage.RestoreSteeringWheels(GetNetworkdIDs<SteeringWheel>());
                break;
            case Messages.SteeringWheelRotate:
                // Rotation updates are routed to a SteeringWheel by index.
                MonoBehaviour_ID_Network steeringWheel = GetNetworkIDFromObjectIndex<SteeringWheel>(netID.NetworkID_ObjectIndex);
                if (steeringWheel != null)
                {
                    return steeringWheel.Deserialize(msg, remoteID);
                }
                break;
            #endregion

            #region Extractors
            case Messages.Extractor_Create:
                Message_Extractor_Create message_Extractor_Create = msg as Message_Extractor_Create;
                // Extractors are restored under Placeable_Extractor, the same type
                // Serialize_Create read them from.
                message_Extractor_Create.RestoreExtractors(GetNetworkdIDs<Placeable_Extractor>());
                break;
            #endregion

            #region InteractableButton
            case Messages.InteractableButtonPress:
                // Button presses use the untyped search.
                MonoBehaviour_ID_Network interactableButton = GetNetworkIDFromObjectIndex(netID.NetworkID_ObjectIndex);
                if (interactableButton != null)
                {
                    return interactableButton.Deserialize(msg, remoteID);
                }
                break;
            #endregion

            #region Anchors
            case Messages.RemoteAnchorsDown:

                // Remote anchor commands use the untyped search.
                MonoBehaviour_ID_Network anchors = GetNetworkIDFromObjectIndex(netID.NetworkID_ObjectIndex);
                if (anchors != null)
                {
                    return anchors.Deserialize(msg, remoteID);
                }
                break;
            #endregion

            #region Pickup
            case Messages.PickupChannel:
                // Looked up under PickupItem_Networked ignoring tags, so eggs registered with
                // NetworkIDTag.ChickenEgg are found here too.
                PickupItem_Networked pickup = GetNetworkIDFromObjectIndex<PickupItem_Networked>(netID.NetworkID_ObjectIndex);
                if (pickup != null)
                {
                    return pickup.Deserialize(msg, remoteID);
                }
                break;
            #endregion
            #region Scarecrow
            case Messages.Scarecrow_Create:
                Message_Scarecrow_Create message_Scarecrow_Create = msg as Message_Scarecrow_Create;
                // Scarecrows are restored with this manager passed in.
                message_Scarecrow_Create.RestoreScareCrows(GetNetworkdIDs<Scarecrow>(), this);
                break;
            case Messages.Scarecrow_Damage:
                // Damage is routed to a Scarecrow by index.
                MonoBehaviour_ID_Network scarecrow = GetNetworkIDFromObjectIndex<Scarecrow>(netID.NetworkID_ObjectIndex);
                if (scarecrow != null)
                {
                    return scarecrow.Deserialize(msg, remoteID);
                }
                break;
            #endregion
            #region Item Collectors
            case Messages.ItemCollectorCreate:
                Message_ItemCollectorCreate message_ItemCollectorCreate = msg as Message_ItemCollectorCreate;
                // Item collectors are restored onto the registered array.
                message_ItemCollectorCreate.RestoreItemCollectors(GetNetworkdIDs<ItemCollector>()); 
                break;
            case Messages.ItemCollectorCollect:
            case Messages.ItemCollectorClear:
                // Collect and clear share one ItemCollector lookup.
                MonoBehaviour_ID_Network itemCollector = GetNetworkIDFromObjectIndex<ItemCollector>(netID.NetworkID_ObjectIndex);
                if (itemCollector != null)
                {
                    return itemCollector.Deserialize(msg, remoteID);
                }
                break;
            #endregion
            #region AI_Network_Behaviours
            case Messages.AINetworkBehaviourCreate:
                Message_AINetworkBehaviours_Create message_AI_NetworkCreates = msg as Message_AINetworkBehaviours_Create;
                // Each inner message re-enters this same method and is dispatched by its own type,
                // typically to the Network_Host_Entities or AI cases; their return values are
                // discarded and the wrapper reports false.
                if (message_AI_NetworkCreates.createMessages.ContainsItems() == true)
                {
                    // Messages need to resend as only the Message_NetworkBehaviour will be decoded inside the messages themselves. 
                    for (int i = 0; i < message_AI_NetworkCreates.createMessages.Length; ++i)
                    {
                        var aiNetworkCreate = message_AI_NetworkCreates.createMessages[i];
                        Deserialize(aiNetworkCreate, remoteID);
                    }
                }
                return false;

            #region AI_Network_Behaviours
            // Every AI event here is routed to a component registered under exactly
            // AI_NetworkBehaviour, so AI components must be registered with that Type even when
            // their runtime type is a subclass.
            case Messages.StoneBird_DropStone:
            case Messages.PufferFish_Explode:
            case Messages.ResourceRegenerativeChange:
            case Messages.AnimalCaptured:
            case Messages.Boar_Impale_Player:
            case Messages.Boar_Depale_Player:
            case Messages.StartCarryAIBehaviour:
            case Messages.StopCarryAIBehaviour:
            case Messages.CreateDomestic:
            case Messages.CreateDomesticResource:
            case Messages.Chicken_LayEgg:
            case Messages.RareMaterial:
            case Messages.QuickTameAnimal:
            case Messages.AINetworkBehaviourUpdate:
            case Messages.AINetworkAnimatorUpdate:
            case Messages.Charge_Hit:
            case Messages.AI_Protect:
            case Messages.Whale_ShootWater:
            case Messages.AttachPlayerMeleeAttack:
            case Messages.HyenaBoss_StartPin:
            case Messages.HyenaBoss_StopPin:
            case Messages.HyenaBoss_SpawnStone:
            case Messages.HyenaBoss_ThrowStone:
            case Messages.HyenaBoss_DigStoneMultiplier:
            case Messages.HyenaBoss_LandJump:
            case Messages.HyenaBoss_StartCharge:
                // When no AI behaviour holds the index, the break leads to the final return false.
                MonoBehaviour_ID_Network aiNetworkBehaviour = GetNetworkIDFromObjectIndex<AI_NetworkBehaviour>(netID.NetworkID_ObjectIndex);
                if (aiNetworkBehaviour != null)
                {
                    return aiNetworkBehaviour.Deserialize(msg, remoteID);
                }
                break;
            #endregion
            #region Seagull Boss
            case Messages.Seagull_Update:
                // Seagull updates need a component registered under the Seagull type.
                MonoBehaviour_ID_Network seagullBoss = GetNetworkIDFromObjectIndex<Seagull>(netID.NetworkID_ObjectIndex);
                if (seagullBoss != null)
                {
                    return seagullBoss.Deserialize(msg, remoteID);
                }
                break;
            #endregion
            #endregion

            #region Quest Events
            // QuestEventInteract and Balboa_BicyclePling both fall through to the QuestEventBase
            // lookup, so quest event components must be registered under that base type.
            case Messages.QuestEventInteract:

            #region Balboa
            case Messages.Balboa_BicyclePling:
            #endregion

                MonoBehaviour_ID_Network questInteractive = GetNetworkIDFromObjectIndex<QuestEventBase>(netID.NetworkID_ObjectIndex);
                if (questInteractive != null)
                {
                    return questInteractive.Deserialize(msg, remoteID);
                }
                break;
            #endregion

            #region Sinking Bridge Event
            // The sinking obstacle start is routed by index to a SinkingObstacle.
            case Messages.StartSinkingJumpObstacle:

                MonoBehaviour_ID_Network sinkingJumpObstacle = GetNetworkIDFromObjectIndex<SinkingObstacle>(netID.NetworkID_ObjectIndex);
                if (sinkingJumpObstacle != null)
                {
                    return sinkingJumpObstacle.Deserialize(msg, remoteID);
                }
                break;
            #endregion
            #region Teleport
            case Messages.Teleport:

                // The player to move is found by the SteamID inside the message, not by
                // ObjectIndex.
                Message_Teleport teleport = msg as Message_Teleport;
                Network_Player teleportingPlayer = network.GetPlayerFromID(teleport.SteamID);
                // Teleport is skipped while the player is sleeping, attached, carrying someone or
                // being carried; the case still returns true whether or not the move happened.
                if (teleportingPlayer != null && !teleportingPlayer.BedComponent.Sleeping && !teleportingPlayer.PlayerNetworkManager.IsAttached
                    && !teleportingPlayer.RessurectComponent.IsCarrying && !teleportingPlayer.RessurectComponent.BeingCarried)
                {
                    // The player is detached from any parent and switched to the ground controller
                    // before the world position is written, so the new position is not relative to
                    // a moving parent.
                    teleportingPlayer.transform.SetParentSafe(null);
                    teleportingPlayer.PersonController.SwitchControllerType(ControllerType.Ground);
                    teleportingPlayer.transform.position = teleport.Position;
                }
                return true;
            #endregion
            #region BeeHive
            case Messages.BeeHiveCreate:
                Message_BeeHive_Create message_BeeHive_Create = msg as Message_BeeHive_Create;
                // Bee hives are restored onto the registered BeeHive array.
                message_BeeHive_Create.RestoreBeeHives(GetNetworkdIDs<BeeHive>());
                break;
            case Messages.BeeHiveHarvestOutput:
            case Messages.BeeHiveFillYield:
                // Harvest and yield updates share one BeeHive lookup.
                MonoBehaviour_ID_Network beeHive = GetNetworkIDFromObjectIndex<BeeHive>(netID.NetworkID_ObjectIndex);
                if (beeHive != null)
                {
                    return beeHive.Deserialize(msg, remoteID);
                }
                break;
            #endregion
            #region TreasurePoints
            case Messages.TreasurePoint_Excevate:
            case Messages.TreasurePoint_Reveal:
            case Messages.TreasurePoint_Move:
                // Excavate, reveal and move go to individual treasure points, while spawn and
                // create go to the manager singleton.
                MonoBehaviour_ID_Network treasurePoint = GetNetworkIDFromObjectIndex<TreasurePoint>(netID.NetworkID_ObjectIndex);
                if (treasurePoint != null)
                {
                    return treasurePoint.Deserialize(msg, remoteID);
                }
                break;
            case Messages.TreasurePointManager_Spawn:
            case Messages.TreasurePointManager_Create:
                // No null check here, so the TreasurePointManager singleton must exist when these
                // messages arrive.
                return ComponentManager<TreasurePointManager>.Value.Deserialize(msg, remoteID);
            #endregion
            #region BatteryCharger
            case Messages.BatteryCharger_Create:
                Message_BatteryCharger_Create message_BatteryCharger_Create = msg as Message_BatteryCharger_Create;
                // Battery chargers are restored onto the registered array.
                message_BatteryCharger_Create.RestoreBatteryChargers(GetNetworkdIDs<BatteryCharger>());
                break;
            #endregion
            #region RotationComponent
            case Messages.RotationComponentRotate:
            case Messages.RotationComponentSetRotation:
            case Messages.RotationComponentRequestRotation:
                // Rotation messages are tried on a Challenge_Pipe first and then on a
                // PlaceableFirework with the same index; the first type that holds it wins.
                MonoBehaviour_ID_Network rotation = GetNetworkIDFromObjectIndex<Challenge_Pipe>(netID.NetworkID_ObjectIndex);
                if (rotation != null)
                {
                    return rotation.Deserialize(msg, remoteID);
                }
                rotation = GetNetworkIDFromObjectIndex<PlaceableFirework>(netID.NetworkID_ObjectIndex);
                if (rotation != null)
                {
                    return rotation.Deserialize(msg, remoteID);
                }
                break;
            #endregion
            case Messages.Tangaroa_CockpitLaunch:

                // The cockpit launch goes to a TangaroaCockpitLaunch by index.
                MonoBehaviour_ID_Network tangaroa_Cockpit_Launch = GetNetworkIDFromObjectIndex<TangaroaCockpitLaunch>(netID.NetworkID_ObjectIndex);
                if (tangaroa_Cockpit_Launch != null)
                {
                    return tangaroa_Cockpit_Launch.Deserialize(msg, remoteID);
                }

                break;
            #region Firework
            case Messages.FireworkBlock_LightFuse:
                // Lighting the fuse targets the placed firework block, while the explosion targets
                // the Firework component.
                MonoBehaviour_ID_Network fireworkBlock = GetNetworkIDFromObjectIndex<PlaceableFirework>(netID.NetworkID_ObjectIndex);
                if (fireworkBlock != null)
                {
                    return fireworkBlock.Deserialize(msg, remoteID);
                }
                break;
            case Messages.Firework_Explode:
                MonoBehaviour_ID_Network firework = GetNetworkIDFromObjectIndex<Firework>(netID.NetworkID_ObjectIndex);
                if (firework != null)
                {
                    return firework.Deserialize(msg, remoteID);
                }
                break;
            #endregion
            #region TikiPole
            case Messages.TikiPoleCompleted:

                var tikiPoleCompletedMessage = (msg as TikiPole_Head.Message_TikiPoleComplete);
                // The message lists block indexes, which are resolved through BlockCreator rather
                // than the registry.
                uint[] tikiBlockIndexes = tikiPoleCompletedMessage.pieceBlockIndexes;
                TikiPole_Head tikiPoleHead = null;
                List<TikiPole_Piece> tikiPoleBlocks = new List<TikiPole_Piece>();
                foreach(uint blockIndex in tikiBlockIndexes)
                {
                    Block block = BlockCreator.GetBlockByObjectIndex(blockIndex);
                    if (block != null)
                    {
                        TikiPole_Piece tikiPiece = block.GetComponent<TikiPole_Piece>();
                        if (tikiPiece != null)
                        {
                            // The head is itself a TikiPole_Piece, so it is also added to the
                            // pieces list and ends up inside its own polePieces.
                            if (tikiPiece is TikiPole_Head)
                                tikiPoleHead = tikiPiece as TikiPole_Head;
                            tikiPoleBlocks.Add(tikiPiece);
                        }
                    }
                    else
                        Debug.Log("Unable to find block at index" + blockIndex + "when trying to complete tikipole for client.");
                }
                // Without a head among the resolved blocks nothing spins; missing blocks were only
                // logged, so the head spins whatever pieces were found.
                if(tikiPoleHead != null)
                {
                    tikiPoleHead.polePieces = tikiPoleBlocks.ToArray();
                    tikiPoleHead.StartSpinningPieces();
                }
                break;
            #endregion
            #region DamageBox_Hit
            case Messages.DamageBox_Hit:

                // Damage box hits are routed to AI_NetworkBehaviour, the same type as the AI event
                // cases.
                MonoBehaviour_ID_Network damageBoxHit = GetNetworkIDFromObjectIndex<AI_NetworkBehaviour>(netID.NetworkID_ObjectIndex);
                if (damageBoxHit != null)
                {
                    return damageBoxHit.Deserialize(msg, remoteID);
                }
                break;
            #endregion
            #region SoundManager
            case Messages.SoundManager_Create:
                SoundManager soundManager = ComponentManager<SoundManager>.Value;
                if (soundManager != null)
                {
                    // Receives the index only the host could allocate in Start; the SoundManager
                    // was already registered, and lookups now find it by this value.
                    soundManager.ObjectIndex = netID.NetworkID_ObjectIndex;
                }
                return false;
            case Messages.SoundManager_PlayOneShot:
                // From here most cases return false directly instead of using break, which has the
                // same result as the final return.
                MonoBehaviour_ID_Network networkSoundManager = GetNetworkIDFromObjectIndex<SoundManager>(netID.NetworkID_ObjectIndex);
                if (networkSoundManager != null)
                {
                    return networkSoundManager.Deserialize(msg, remoteID);
                }
                return false;
            #endregion
            #region Piano
            case Messages.Instrument_KeyModified:
                // Instrument key changes are routed by index to an Instrument.
                MonoBehaviour_ID_Network pianoKey = GetNetworkIDFromObjectIndex<Instrument>(netID.NetworkID_ObjectIndex);
                if (pianoKey != null)
                {
                    return pianoKey.Deserialize(msg, remoteID);
                }
                return false;
            #endregion

            #region CarryNetworked
            case Messages.StartCarryItem:
            case Messages.StopCarryItem:
            case Messages.StopCarryItemInterest:
            case Messages.StopCarryStack:
                // All four carry messages go to a CarryNetworked component found by index.
                MonoBehaviour_ID_Network carryItem = GetNetworkIDFromObjectIndex<CarryNetworked>(netID.NetworkID_ObjectIndex);
                if (carryItem != null)
                {
                    return carryItem.Deserialize(msg, remoteID);
                }
                return false;
            #endregion

            #region Container
            case Messages.Container_SpawnObject:
            case Messages.Container_DestroyObject:
                // Spawn and destroy go to a Container found by index.
                MonoBehaviour_ID_Network container = GetNetworkIDFromObjectIndex<Container>(netID.NetworkID_ObjectIndex);
                if (container != null)
                {
                    return container.Deserialize(msg, remoteID);
                }
                return false;
            #endregion

            #region ComputerChallenge
            case Messages.ComputerChallenge_StartTimer:
            case Messages.ComputerChallenge_ResetTimer:
            case Messages.ComputerChallenge_Complete:
                // Timer and completion messages go to a ComputerChallenge found by index.
                MonoBehaviour_ID_Network computerChallenge = GetNetworkIDFromObjectIndex<ComputerChallenge>(netID.NetworkID_ObjectIndex);
                if (computerChallenge != null)
                {
                    return computerChallenge.Deserialize(msg, remoteID);
                }
                return false;
            #endregion 

            #region MeshPath

            case Messages.MeshPath_Create:
                Message_MeshPath message_MeshPath = msg as Message_MeshPath;
                // Short-circuit evaluation returns false for a wrong message class or a missing
                // payload before Restore runs; this single-path restore passes false, while the
                // bulk path passes true.
                return message_MeshPath != null && message_MeshPath.rgdMeshPath != null && message_MeshPath.rgdMeshPath.Restore(false);

            case Messages.MeshPath_Remove:

                Message_MeshPath messageRemove_MeshPath = msg as Message_MeshPath;
                if (messageRemove_MeshPath != null && messageRemove_MeshPath.rgdMeshPath != null)
                {
                    // The path to remove is found from the payload's connection, and removal's own
                    // result is returned.
                    MeshPathConnection meshPathConnection = messageRemove_MeshPath.rgdMeshPath.GetMeshPathConnection();
                    if (meshPathConnection != null && meshPathConnection.path != null) {
                        return MeshPath.RemovePath(meshPathConnection.path);
                    }
                }
                return false;
            case Messages.MeshPath_CreateAll:
                Message_MeshPath_CreateAll message_MeshPath_CreateAll = msg as Message_MeshPath_CreateAll;
                // Each non-null path record is restored with true, and the case reports false
                // regardless of the restore results.
                if (message_MeshPath_CreateAll != null && message_MeshPath_CreateAll.rgdMeshPaths.ContainsItems() == true)
                {
                    for (int i = 0; i < message_MeshPath_CreateAll.rgdMeshPaths.Length; ++i)
                    {
                        RGD_MeshPath rgd = message_MeshPath_CreateAll.rgdMeshPaths[i];
                        if (rgd != null)
                        {
                            rgd.Restore(true);
                        }
                    }
                }
                return false;
            #endregion

            #region Trading Post
            case Messages.TradingPost_Purchase:
            case Messages.TradingPost_Reputation:
                // Purchase and reputation updates go to a TradingPost found by index.
                MonoBehaviour_ID_Network tradingPost = GetNetworkIDFromObjectIndex<TradingPost>(netID.NetworkID_ObjectIndex);
                if (tradingPost != null)
                {
                    return tradingPost.Deserialize(msg, remoteID);
                }
                return false;
            #endregion 

            #region Snowmobile
            case Messages.Snowmobile_TakeSeat:
            case Messages.Snowmobile_LeaveSeat:
            case Messages.Snowmobile_Update:
            case Messages.Snowmobile_Impact:
                // Seat, update and impact messages go to a Snowmobile found by index.
                MonoBehaviour_ID_Network snowmobile = GetNetworkIDFromObjectIndex<Snowmobile>(netID.NetworkID_ObjectIndex);
                if (snowmobile != null)
                {
                    return snowmobile.Deserialize(msg, remoteID);
                }
                return false;
                #endregion

            #region Snowmobile Shed
            case Messages.SnowmobileShed_Spawn:
            case Messages.SnowmobileShed_Reset:
                // Spawn and reset go to the SnowmobileShed found by index.
                MonoBehaviour_ID_Network snowmobileSpawner = GetNetworkIDFromObjectIndex<SnowmobileShed>(netID.NetworkID_ObjectIndex);
                if (snowmobileSpawner != null)
                {
                    return snowmobileSpawner.Deserialize(msg, remoteID);
                }
                return false;
            #endregion

            #region Player Seats (General)
            case Messages.PlayerSeat_Take:
            case Messages.PlayerSeat_Leave:
                // Seats can live on several component types, so the untyped search is used.
                MonoBehaviour_ID_Network playerSeat = GetNetworkIDFromObjectIndex(netID.NetworkID_ObjectIndex);
                if (playerSeat != null)
                {
                    return playerSeat.Deserialize(msg, remoteID);
                }
                return false;
            #endregion

            #region World Events

            case Messages.WorldEventToggle_On:
            case Messages.WorldEventToggle_Off:

                MonoBehaviour_ID_Network worldEventManager = ComponentManager<WorldEventManager>.Value;
                // World event toggles go to the WorldEventManager singleton, and false is returned
                // when it is missing.
                return worldEventManager != null && worldEventManager.Deserialize(msg, remoteID);

            case Messages.WorldEvent_Create:
                Message_WorldEvent_Create message_WorldEvent_Create = msg as Message_WorldEvent_Create;
                // Restoring world events is handled by the message itself; the case always reports
                // false.
                message_WorldEvent_Create.RestoreWorldEvents();
                return false;
            #endregion

            #region IncrementerComponent
            case Messages.Increment:
                // Incrementer, held-toggle and dialogue messages all use the untyped search.
                MonoBehaviour_ID_Network incrementer = GetNetworkIDFromObjectIndex(netID.NetworkID_ObjectIndex);
                if (incrementer != null)
                {
                    return incrementer.Deserialize(msg, remoteID);
                }
                return false;
                #endregion

            #region ToggleHeldComponent
            case Messages.Toggle_Held:
                MonoBehaviour_ID_Network toggleHeld = GetNetworkIDFromObjectIndex(netID.NetworkID_ObjectIndex);
                if (toggleHeld != null)
                {
                    return toggleHeld.Deserialize(msg, remoteID);
                }
                return false;
            #endregion
            #region DialogueTrigger
            case Messages.Dialogue:
                MonoBehaviour_ID_Network dialogue = GetNetworkIDFromObjectIndex(netID.NetworkID_ObjectIndex);
                if (dialogue != null)
                {
                    return dialogue.Deserialize(msg, remoteID);
                }
                return false;
            #endregion

            #region BonusRoom
            case Messages.ThrowExplosive:
                // The explosive throw goes to an ExplosiveThrower by index.
                MonoBehaviour_ID_Network explosiveThrower = GetNetworkIDFromObjectIndex<ExplosiveThrower>(netID.NetworkID_ObjectIndex);
                if (explosiveThrower != null)
                {
                    return explosiveThrower.Deserialize(msg, remoteID);
                }
                return false;

            case Messages.OlofThrowMeat:
                // Meat throws go to a component registered as Boss_OlofPart2.
                MonoBehaviour_ID_Network bossOlof = GetNetworkIDFromObjectIndex<Boss_OlofPart2>(netID.NetworkID_ObjectIndex);
                if (bossOlof != null)
                {
                    return bossOlof.Deserialize(msg, remoteID);
                }
                return false;

            case Messages.FinalRoomOlofFall:
                // The final room fall uses the untyped search.
                MonoBehaviour_ID_Network finalRoom = GetNetworkIDFromObjectIndex(netID.NetworkID_ObjectIndex);
                if (finalRoom != null)
                {
                    return finalRoom.Deserialize(msg, remoteID);
                }
                return false;
            #endregion


            #region CookingStand

            case Messages.CookingStand_InsertItem:
            case Messages.CookingStand_CollectItem:
            case Messages.CookingStand_IncrementFuel:
            case Messages.CookingStand_SlotComplete:

                // All four cooking stand messages go to a CookingStand found by index.
                MonoBehaviour_ID_Network cookingStand = GetNetworkIDFromObjectIndex<CookingStand>(netID.NetworkID_ObjectIndex);
                if (cookingStand != null)
                {
                    return cookingStand.Deserialize(msg, remoteID);
                }
                return false;

            #endregion


            #region Placeable_Wardrobe

            case Messages.Wardrobe_Open:
            case Messages.Wardrobe_Close:

                // Open and close go to a Placeable_Wardrobe by index.
                MonoBehaviour_ID_Network wardrobe = GetNetworkIDFromObjectIndex<Placeable_Wardrobe>(netID.NetworkID_ObjectIndex);
                if (wardrobe != null)
                {
                    return wardrobe.Deserialize(msg, remoteID);
                }
                return false;

            #endregion

            #region CharacterUnlock
                case Messages.CharacterUnlock_Interact:
                // Interactions go to a CharacterUnlock found by index.
                MonoBehaviour_ID_Network characterUnlock = GetNetworkIDFromObjectIndex<CharacterUnlock>(netID.NetworkID_ObjectIndex);
                if(characterUnlock != null)
                {
                    return characterUnlock.Deserialize(msg, remoteID);
                }
                return false;
            #endregion
        }
        // Reached by unknown message types and by every case that ends in break, so unhandled or
        // unmatched messages report false.
        return false;
    }
}
