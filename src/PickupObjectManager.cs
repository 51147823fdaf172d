/*
 * Manages pickup items across the network: removing picked-up items, dropping items into the world
 * and rebuilding dropped items from a create message. Its static methods rely on static references
 * cached in Start and cleared on return to the main menu, so callers need no instance. Clients
 * send removal requests to the host. When the host calls the network removal itself, it checks the
 * item, removes it locally and relays the removal to the other peers. Incoming create, remove and
 * drop messages all arrive in Deserialize, which dispatches to the same static helpers used for
 * local actions.
 */
using System;
using System.Collections.Generic;
using Steamworks;
using UnityEngine;

public class PickupObjectManager : MonoBehaviour_Network, SceneEventInterface
{
    /// <summary>
    /// Static caches let the static entry points reach managers without an instance; they are
    /// filled in Start and nulled on leaving to the main menu.
    /// </summary>
    static PoolManager poolManager = null;
    static Raft_Network network = null;
    static PickupObjectManager self = null;
    static SoundManager soundManager = null;

    [SerializeField] GameObject dropboxPrefab = default;
    static GameObject dropboxPrefabStatic = default;

    static QuestItemManager questItemManager = null;
    
    void Awake()
    {
        // The prefab is copied to a static in Awake so the static DropItem and SpawnDropItem can
        // instantiate it.
        dropboxPrefabStatic = dropboxPrefab;

        ComponentManager<PickupObjectManager>.Value = this;
    }

    void Start()
    {
        self = this;

        poolManager = ComponentManager<PoolManager>.Value;
        network = ComponentManager<Raft_Network>.Value;
        soundManager = ComponentManager<SoundManager>.Value;
        questItemManager = ComponentManager<QuestItemManager>.Value;

        // The manager is registered for network updates only on the host and only when starting a
        // new game.
        if (Raft_Network.IsHost && GameManager.IsInNewGame)
        {
            NetworkUpdateManager.SetIndexForBehaviour(this);
            NetworkUpdateManager.AddBehaviour(this);
        }
    }

    void SceneEventInterface.OnSceneEvent(SceneEvent sceneEvent)
    {
        // Statics outlive the scene, so they are cleared here; the lazy lookups in the static
        // methods then refetch fresh instances on the next island.
        if (sceneEvent == SceneEvent.FromIslandToMainMenu)
        {
            poolManager = null;
            network = null;
            self = null;
            soundManager = null;
            questItemManager = null;
        }
    }

    /// <summary>
    /// Removes an item without naming who picked it up, so no inventory is credited on any peer.
    /// </summary>
    public static void RemovePickupItemNetwork(PickupItem_Networked pickupNetwork)
    {
        if (self == null)
            self = ComponentManager<PickupObjectManager>.Value;
        
        if (self == null)
        {
            Debug.LogError("Could not find self in PickupObjectManager");
            return;
        }
        
        if (network == null)
        {
            network = ComponentManager<Raft_Network>.Value;
        }

        Message_PickupObjectManager_RemoveItem message = new Message_PickupObjectManager_RemoveItem(Messages.RemoveItem, self, pickupNetwork.ObjectIndex);
        // The host removes the item itself and broadcasts the removal only if that succeeded, for
        // example when CanBePickedUp passed.
        if (Raft_Network.IsHost)
        {
            if (RemovePickupItem(pickupNetwork))
            {
                network.RPC(message, Target.Other, EP2PSend.k_EP2PSendReliable, NetworkChannel.Channel_Game);
            }
        }
        else
        {
            // A client does not remove anything itself; it asks the host, whose Deserialize
            // performs the removal.
            network.SendP2P(network.HostID, message, EP2PSend.k_EP2PSendReliable, NetworkChannel.Channel_Game);
        }
    }

    /// <summary>
    /// Same flow as the overload above, but the picking player's ID travels in the message so each
    /// receiver can tell whether it is that player.
    /// </summary>
    public static void RemovePickupItemNetwork(PickupItem_Networked pickupNetwork, CSteamID pickupPlayerID)
    {
        if (self == null)
            self = ComponentManager<PickupObjectManager>.Value;

        Message_PickupObjectManager_RemoveItem message = new Message_PickupObjectManager_RemoveItem(Messages.RemoveItem, self, pickupPlayerID, pickupNetwork.ObjectIndex);
        if (Raft_Network.IsHost)
        {
            if (RemovePickupItem(pickupNetwork, pickupPlayerID))
            {
                network.RPC(message, Target.Other, EP2PSend.k_EP2PSendReliable, NetworkChannel.Channel_Game);
            }
        }
        else
        {
            network.SendP2P(network.HostID, message, EP2PSend.k_EP2PSendReliable, NetworkChannel.Channel_Game);
        }
    }

    /// <summary>
    /// Each peer that runs this credits the item only if the picker is its own local player, so the
    /// item lands in exactly one inventory.
    /// </summary>
    public static bool RemovePickupItem(PickupItem_Networked pickupNetwork, CSteamID pickupPlayerID)
    {
        if (pickupNetwork == null)
            return false;

        // Only the host enforces CanBePickedUp; clients follow the host's decision.
        if (Raft_Network.IsHost && !pickupNetwork.CanBePickedUp())
        {
            return false;
        }

        if (pickupPlayerID.IsValid())
        {
            Network_Player player = network.GetPlayerFromID(pickupPlayerID);
            if (player != null && player.IsLocalPlayer)
            {
                player.PickupScript.AddItemToInventory(pickupNetwork.PickupItem);
            }
        }

        // The overload repeats the null and CanBePickedUp checks before doing the actual removal.
        bool success = RemovePickupItem(pickupNetwork);
        
        return success;
    }

    /// <summary>
    /// Tears down a picked-up item: it stops network tracking if requested, detaches it from its
    /// spawner, marks its network behaviour dead, resets random yield, credits quest items on the
    /// host, then runs the pickup callbacks. It returns false only on a null item or a host-side
    /// refusal.
    /// </summary>
    public static bool RemovePickupItem(PickupItem_Networked pickupNetwork)
    {
        if (pickupNetwork == null)
            return false;

        if (Raft_Network.IsHost && !pickupNetwork.CanBePickedUp())
        {
            return false;
        }

        if (pickupNetwork.stopTrackingOnPickup)
        {
            NetworkIDManager.RemoveNetworkID(pickupNetwork, typeof(PickupItem_Networked));
        }

        // The spawner's removal callback runs before the object is taken out of the spawner's
        // list.
        if (pickupNetwork.spawner != null)
        {
            pickupNetwork.spawner.OnRemoveSpawn?.Invoke(pickupNetwork.gameObject);

            if (pickupNetwork.spawner.spawnedObjects.Contains(pickupNetwork))
            {
                pickupNetwork.spawner.spawnedObjects.Remove(pickupNetwork);
            }
        }

        if (pickupNetwork.networkBehaviour != null)
            NetworkUpdateManager.SetBehaviourDead(pickupNetwork.networkBehaviour);

        // The stored yield is cleared only when the yield asset has more than one option, so the
        // next yield is rolled again. With a count of 1 the stored yield is kept.
        if (pickupNetwork.PickupItem != null && pickupNetwork.PickupItem.yieldHandler != null)
        {
            SO_ItemYield yieldAsset = pickupNetwork.PickupItem.yieldHandler.yieldAsset;
            bool needs_new_roll = yieldAsset != null && yieldAsset.yieldAssets.Count > 1;
            if (needs_new_roll)
                pickupNetwork.PickupItem.yieldHandler.Yield.Clear();
        }

        // Quest items are credited only on the host, through the networked call, so peers receive
        // the quest items once rather than once per peer.
        if (Raft_Network.IsHost && pickupNetwork != null && pickupNetwork.PickupItem != null &&
            pickupNetwork.PickupItem.pickupItemType == PickupItemType.QuestItem)
        {
            QuestItemPickup questItem = pickupNetwork.PickupItem as QuestItemPickup;
            if (questItem != null)
            {
                if (questItemManager == null)
                    questItemManager = ComponentManager<QuestItemManager>.Value;

                if (questItemManager != null)
                    questItemManager.AddQuestItemsNetworked(true, questItem.questYield);
            }
        }

        pickupNetwork.HandleOnPickedUp();

        pickupNetwork.OnPickedUp?.Invoke();

        return true;
    }

    /// <summary>
    /// Creates a dropped item at a world position, optionally parented to the game's locked pivot,
    /// with a random rotation and a toss along dropDirection. A null item is ignored, and the drop
    /// sound plays whether or not the prefab has a PickupItem.
    /// </summary>
    public static void DropItem(ItemInstance item, Vector3 position, Vector3 dropDirection, uint dropObjectIndex, bool parentedToRaft)
    {
        if (item == null)
            return;

        GameObject newDroppedItemObject = GameObject.Instantiate(dropboxPrefabStatic, position, Quaternion.identity,
            (parentedToRaft ? SingletonGeneric<GameManager>.Singleton.lockedPivot : null));

        soundManager.PlayUI_Drop();

        if (newDroppedItemObject != null)
        {
            PickupItem newDroppedItem = newDroppedItemObject.GetComponent<PickupItem>();
            if (newDroppedItem != null)
            {
                newDroppedItem.transform.SetParentSafe(parentedToRaft ? SingletonGeneric<GameManager>.Singleton.lockedPivot : null);
                newDroppedItem.transform.position = position;
                // Each axis gets an independent random angle between 0 and 360 degrees.
                newDroppedItem.transform.rotation = Quaternion.Euler(new Vector3(UnityEngine.Random.Range(0f, 360f), UnityEngine.Random.Range(0f, 360f), UnityEngine.Random.Range(0f, 360f)));
                newDroppedItem.itemInstance = item;
                newDroppedItem.isDropped = true;
                // The index is set before AddNetworkID so the item is registered under the index
                // every peer shares.
                newDroppedItem.networkID.ObjectIndex = dropObjectIndex;
                newDroppedItem.gameObject.SetActive(true);
                NetworkIDManager.AddNetworkID(newDroppedItem.networkID);

                Rigidbody itemRigidbody = newDroppedItem.GetComponent<Rigidbody>();
                if (itemRigidbody != null)
                {
                    // Velocity is zeroed first so the toss does not depend on prior motion. A
                    // dropDirection of (1,0,0) gives a force of (100,200,0).
                    itemRigidbody.velocity = Vector3.zero;
                    itemRigidbody.AddForce((dropDirection * 100f) + Vector3.up * 200f);
                }
            }
        }
    }

    /// <summary>
    /// Rebuilds a dropped item from saved data. Unlike DropItem it is always parented to the locked
    /// pivot, sets requiresHands, uses the given rotation, and plays no sound and applies no force.
    /// </summary>
    static void SpawnDropItem(ItemInstance itemInstance, Vector3 position, Vector3 rotation, uint itemObjectIndex)
    {
        GameObject droppedItemObject = GameObject.Instantiate(dropboxPrefabStatic, position, Quaternion.identity, SingletonGeneric<GameManager>.Singleton.lockedPivot);
        PickupItem pickupItem = droppedItemObject.GetComponent<PickupItem>();

        pickupItem.transform.SetParentSafe(SingletonGeneric<GameManager>.Singleton.lockedPivot);
        pickupItem.transform.position = position;
        pickupItem.transform.eulerAngles = rotation;
        pickupItem.itemInstance = itemInstance;
        pickupItem.requiresHands = true;
        pickupItem.isDropped = true;
        pickupItem.networkID.ObjectIndex = itemObjectIndex;
        pickupItem.gameObject.SetActive(true);
        NetworkIDManager.AddNetworkID(pickupItem.networkID);
    }

    public override RGD Serialize_Save()
    {
        // The save record only tags this behaviour by type.
        return new RGD_NetworkBehaviour(RGDType.NetworkBehaviour_PickupObjectManager, this);
    }

    public override void Serialize_Create()
    {
        // The create message starts with an empty list; Deserialize spawns one dropped item per
        // entry in it.
        AddMessage(new Message_PickupManager_Create(Messages.CreateNetworkPickupManager, this));
    }

    public override bool Deserialize(Message_NetworkBehaviour msg, CSteamID remoteID)
    {
        switch (msg.Type)
        {
            // Spawns each listed item; this case then reaches the final return false.
            case Messages.CreateNetworkPickupManager:
                Message_PickupManager_Create createMessage = msg as Message_PickupManager_Create;
                foreach (RGD_PickupItem pickupItem in createMessage.pickupItems)
                {
                    SpawnDropItem(pickupItem.rgdInstance.GetRealInstance(), pickupItem.Position, pickupItem.Rotation, pickupItem.itemObjectIndex);
                }
                break;

            case Messages.RemoveItem:
                Message_PickupObjectManager_RemoveItem removeItemMessage = msg as Message_PickupObjectManager_RemoveItem;
                // The lookup may find nothing, in which case RemovePickupItem returns false.
                PickupItem_Networked pickup = NetworkIDManager.GetNetworkIDFromObjectIndex<PickupItem_Networked>(removeItemMessage.itemObjectIndex);
                return RemovePickupItem(pickup, removeItemMessage.SteamID);

            case Messages.DropItem:
                Message_DropItem dropItemMessage = msg as Message_DropItem;

                // The host replaces the index in the message with a fresh unique one. A client
                // uses the index as received, so on clients the index is expected to be one the
                // host assigned.
                if (Raft_Network.IsHost)
                    dropItemMessage.dropObjectIndex = SaveAndLoad.GetUniqueObjectIndex();

                DropItem(dropItemMessage.rgdInstance.GetRealInstance(), dropItemMessage.DropPosition, dropItemMessage.DropDirection, dropItemMessage.dropObjectIndex,
                    dropItemMessage.parentedToRaft);               
                return true;

            default:
                return false;
        }

        return false;
    }
}

[Serializable]
public class Message_PickupManager_Create : Message_NetworkBehaviour
{
    public List<RGD_PickupItem> pickupItems = new List<RGD_PickupItem>();

    public Message_PickupManager_Create(Messages type, PickupObjectManager pickupObjectManager) : base(type, pickupObjectManager)
    {

    }
}

[Serializable]
public class Message_DropItem : Message_NetworkBehaviour
{
    public uint dropObjectIndex;
    /// <summary>
    /// The position is held as three float fields; DropPosition rebuilds a Vector3 on each read.
    /// </summary>
    [SerializeField] float xPos = 0, yPos = 0, zPos = 0;
    public Vector3 DropPosition { get => new Vector3(xPos, yPos, zPos); set { xPos = value.x; yPos = value.y; zPos = value.z; } }
    [SerializeField] float xDir = 0, yDir = 0, zDir = 0;
    public Vector3 DropDirection { get => new Vector3(xDir, yDir, zDir); set { xDir = value.x; yDir = value.y; zDir = value.z; } }

    /// <summary>
    /// The item is carried in its serializable form and turned back into an ItemInstance with
    /// GetRealInstance on receipt.
    /// </summary>
    public RGD_ItemInstance rgdInstance = default;
    public bool parentedToRaft = false;

    public Message_DropItem(Messages type, MonoBehaviour_Network behaviour, ItemInstance droppedItem, Vector3 dropPosition, Vector3 dropDirection, uint dropObjectIndex, bool parentedToRaft) : base(type, behaviour)
    {
        rgdInstance = new RGD_ItemInstance(droppedItem);
        DropPosition = dropPosition;
        DropDirection = dropDirection;
        this.parentedToRaft = parentedToRaft;
        this.dropObjectIndex = dropObjectIndex;
    }
}

[Serializable]
public class Message_PickupObjectManager_RemoveItem : Message_NetworkBehaviour_SteamID
{
    public uint itemObjectIndex;

    /// <summary>
    /// No picking player is given, so 0 is passed to the base as the player ID.
    /// </summary>
    public Message_PickupObjectManager_RemoveItem(Messages type, MonoBehaviour_Network behaviour, uint itemObjectIndex) : base(type, behaviour, 0)
    {
        this.itemObjectIndex = itemObjectIndex;
    }

    public Message_PickupObjectManager_RemoveItem(Messages type, MonoBehaviour_Network behaviour, CSteamID pickupPlayerID, uint itemObjectIndex) : base(type, behaviour, pickupPlayerID)
    {
        this.itemObjectIndex = itemObjectIndex;
    }
}
