/*
 * Collects floating pickups that touch a trigger collider, parks them under the collector, and
 * later hands them to a player or puts them back in the water. A pickup is collected only on the
 * host; a client that detects one, or wants the contents, sends a request to the host, and the
 * host acts locally and sends an RPC so the others repeat the same step through Deserialize.
 * CollectItem and ClearCollectedItems are the only places that change collectedItems, and they
 * toggle each pickup's colliders and WaterFloatDravelin2 as a pair. Collectors that are not
 * player-controlled also register a network ID when placed and restore their contents from save
 * data.
 */
using FMODUnity;
using Steamworks;
using System;
using System.Collections.Generic;
using UnityEngine;

public class ItemCollector : MonoBehaviour_ID_Network, IBlockPlaced
{
    /// <summary>
    /// Cached here, but Deserialize fetches it again if a message arrives before Start has run.
    /// </summary>
    private void Start()
    {
        this.network = ComponentManager<Raft_Network>.Value;
    }

    /// <summary>
    /// Three conditions gate collection: the collector collider must be enabled, the collector must
    /// have room, and the object must be on collectMask. Pickups that require hands are never
    /// taken.
    /// </summary>
    private void OnTriggerEnter(Collider other)
    {
        if (!this.collectorCollider.enabled)
        {
            return;
        }
        // A maxNumberOfItems of 0 means no limit; with a limit of 5 and 5 items held, the check
        // fails and nothing is collected.
        bool flag = this.maxNumberOfItems == 0 || this.collectedItems.Count < this.maxNumberOfItems;
        if (flag && other.transform.gameObject.ObjectIsOnLayer(this.collectMask))
        {
            bool flag2 = other.transform.GetComponentInParent<PickupItem_Networked>() != null;
            if (flag2)
            {
                PickupItem_Networked componentInParent = other.transform.GetComponentInParent<PickupItem_Networked>();
                bool flag3 = componentInParent.PickupItem.requiresHands;
                if (flag3)
                {
                    return;
                }
                // Carries both the pickup's object index and this collector's object index, so the
                // receiver can resolve each side.
                Message_ItemCollectorCollect msg_ItemCollectorCollect = new Message_ItemCollectorCollect(Messages.ItemCollectorCollect, this.network.NetworkIDManager, componentInParent, this.ObjectIndex);
                bool flag4 = this.playerControlled;
                // Player-controlled collectors react on any machine: the host collects and
                // broadcasts, while a client only asks the host and does not collect locally until
                // a message comes back.
                if (flag4)
                {
                    bool flag5 = Raft_Network.IsHost;
                    if (flag5)
                    {
                        this.network.RPC(msg_ItemCollectorCollect, Target.Other, EP2PSend.k_EP2PSendReliable, NetworkChannel.Channel_Game);
                        this.CollectItem(componentInParent, true);
                    }
                    else
                    {
                        this.network.SendP2P(this.network.HostID, msg_ItemCollectorCollect, EP2PSend.k_EP2PSendReliable, NetworkChannel.Channel_Game);
                    }
                }
                else
                {
                    // Other collectors ignore triggers on clients entirely, so a pickup can only
                    // be taken once, on the host.
                    bool isHost = Raft_Network.IsHost;
                    if (isHost)
                    {
                        this.network.RPC(msg_ItemCollectorCollect, Target.Other, EP2PSend.k_EP2PSendReliable, NetworkChannel.Channel_Game);
                        this.CollectItem(componentInParent, true);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Only collectors that are not player-controlled get a network ID at placement; OnDestroy
    /// removes it under the same condition.
    /// </summary>
    void IBlockPlaced.OnBlockPlacedInterface()
    {
        bool flag = !this.playerControlled;
        if (flag)
        {
            NetworkIDManager.AddNetworkID(this);
        }
    }

    /// <summary>
    /// Any held items are released before removal with no collecting player, so they go through the
    /// manager's removal path instead of staying parented to a destroyed object.
    /// </summary>
    protected override void OnDestroy()
    {
        base.OnDestroy();
        bool flag = this.collectedItems.Count > 0;
        if (flag)
        {
            this.ClearCollectedItems(null);
        }
        bool flag2 = !this.playerControlled;
        if (flag2)
        {
            NetworkIDManager.RemoveNetworkID(this);
        }
    }

    /// <summary>
    /// Empty collectors do nothing and send nothing. The achievement count is added only on the
    /// local player's machine, for player-controlled collectors, before the host has confirmed the
    /// clear.
    /// </summary>
    public void AddCollectedItemsToPlayer(Network_Player collectingPlayer)
    {
        bool flag = this.collectedItems.Count == 0;
        if (!flag)
        {
            bool flag2 = collectingPlayer.IsLocalPlayer && this.playerControlled;
            if (flag2)
            {
                AchievementHandler.AddPlayerHookCount(this.collectedItems.Count);
            }
            Message_NetworkBehaviour_ID_SteamID msg_NetworkBehaviour_ID_SteamID = new Message_NetworkBehaviour_ID_SteamID(Messages.ItemCollectorClear, this.network.NetworkIDManager, this.ObjectIndex, collectingPlayer.steamID);
            bool isHost = Raft_Network.IsHost;
            // On the host the clear is broadcast and then done locally; a client only sends the
            // request and leaves its list unchanged here.
            if (isHost)
            {
                this.network.RPC(msg_NetworkBehaviour_ID_SteamID, Target.Other, EP2PSend.k_EP2PSendReliable, NetworkChannel.Channel_Game);
                this.ClearCollectedItems(collectingPlayer);
            }
            else
            {
                this.network.SendP2P(this.network.HostID, msg_NetworkBehaviour_ID_SteamID, EP2PSend.k_EP2PSendReliable, NetworkChannel.Channel_Game);
            }
        }
    }

    /// <summary>
    /// Returns false for a null item or for one whose WaterFloatDravelin2 is missing or already
    /// disabled. Because a successful collect disables that component, a repeated trigger or a
    /// duplicate message for the same pickup is refused.
    /// </summary>
    public bool CollectItem(PickupItem_Networked item, bool playSound = true)
    {
        bool flag = item == null;
        bool result;
        if (flag)
        {
            result = false;
        }
        else
        {
            WaterFloatDravelin2 component = item.GetComponent<WaterFloatDravelin2>();
            bool flag2 = component == null || !component.enabled;
            if (flag2)
            {
                result = false;
            }
            else
            {
                component.enabled = false;
                // Detaches the pickup from its spawner, firing OnRemoveSpawn first, so the spawner
                // no longer counts it as one of its floating objects.
                bool flag3 = item.spawner != null && item.spawner.spawnedObjects.Contains(item);
                if (flag3)
                {
                    bool flag4 = item.spawner.OnRemoveSpawn != null;
                    if (flag4)
                    {
                        item.spawner.OnRemoveSpawn(item.gameObject);
                    }
                    item.spawner.spawnedObjects.Remove(item);
                }
                // Disabling every child collider stops the pickup from firing this trigger again
                // or being hit by other collectors while it is held.
                foreach (Collider collider in item.GetComponentsInChildren<Collider>())
                {
                    collider.enabled = false;
                }
                // The pickup becomes a child of the collector at its origin, so it moves with the
                // collector.
                item.transform.SetParent(base.transform);
                item.transform.localPosition = Vector3.zero;
                this.collectedItems.Add(item);
                bool flag5 = playSound && !string.IsNullOrEmpty(this.eventRef_collect);
                if (flag5)
                {
                    RuntimeManager.PlayOneShot(this.eventRef_collect, base.transform.position);
                }
                bool flag6 = this.OnItemCollect != null;
                if (flag6)
                {
                    this.OnItemCollect();
                }
                result = true;
            }
        }
        return result;
    }

    /// <summary>
    /// A null collectingPlayer means the items are removed without a recipient, as OnDestroy does;
    /// otherwise the player's steamID is passed to the manager. Returns false, changing nothing,
    /// when ContainsItems reports no items.
    /// </summary>
    private bool ClearCollectedItems(Network_Player collectingPlayer)
    {
        bool flag = !this.collectedItems.ContainsItems<PickupItem_Networked>();
        bool result;
        if (flag)
        {
            result = false;
        }
        else
        {
            foreach (PickupItem_Networked pickupItem_Networked in this.collectedItems)
            {
                // Entries that are already destroyed are skipped, but the list is still emptied
                // afterwards.
                bool flag2 = pickupItem_Networked == null;
                if (!flag2)
                {
                    // Colliders and the float component are re-enabled first, reversing what
                    // CollectItem turned off, before the item is passed to PickupObjectManager.
                    Collider[] componentsInChildren = pickupItem_Networked.GetComponentsInChildren<Collider>();
                    bool flag3 = componentsInChildren != null;
                    if (flag3)
                    {
                        foreach (Collider collider in componentsInChildren)
                        {
                            bool flag4 = collider == null;
                            if (!flag4)
                            {
                                collider.enabled = true;
                            }
                        }
                    }
                    WaterFloatDravelin2 component = pickupItem_Networked.GetComponent<WaterFloatDravelin2>();
                    bool flag5 = component != null;
                    if (flag5)
                    {
                        component.enabled = true;
                    }
                    bool flag6 = collectingPlayer == null;
                    if (flag6)
                    {
                        PickupObjectManager.RemovePickupItem(pickupItem_Networked);
                    }
                    else
                    {
                        PickupObjectManager.RemovePickupItem(pickupItem_Networked, collectingPlayer.steamID);
                    }
                }
            }
            bool flag7 = this.collectedItems != null;
            if (flag7)
            {
                this.collectedItems.Clear();
            }
            result = true;
        }
        return result;
    }

    /// <summary>
    /// Player-controlled collectors never restore contents. For each saved item, the spawner is
    /// looked up by UniqueIndex, and the item is respawned with its saved position, rotation and
    /// indices. It is then collected without sound; items whose spawner no longer exists are
    /// dropped.
    /// </summary>
    public void RestoreFloatingItemsInCollector(RGD_FloatingItem[] collectedItems)
    {
        bool playerControlled = this.playerControlled;
        if (!playerControlled)
        {
            ObjectSpawnerManager objectSpawnerManager = ComponentManager<ObjectSpawnerManager>.Value;
            foreach (RGD_FloatingItem rgd_FloatingItem in collectedItems)
            {
                // The spawner's UniqueIndex is widened to long before it is compared with the
                // saved spawnerIndex.
                ObjectSpawner objectSpawner = objectSpawnerManager.spawners.Find((ObjectSpawner s) => (long)s.UniqueIndex == rgd_FloatingItem.spawnerIndex);
                bool flag = objectSpawner == null;
                if (!flag)
                {
                    SpawnableFloatingObject spawnableFromIndex = objectSpawner.GetSpawnableFromIndex(rgd_FloatingItem.uniqueSpawnableIndex);
                    PickupItem_Networked pickupItem_Networked = objectSpawner.SpawnItem(rgd_FloatingItem.Position.Value, rgd_FloatingItem.Rotation.Value, spawnableFromIndex, rgd_FloatingItem.floatingObjectIndex, rgd_FloatingItem.behaviourIndex, rgd_FloatingItem.poolDuplicateIndex);
                    bool flag2 = pickupItem_Networked != null;
                    if (flag2)
                    {
                        this.CollectItem(pickupItem_Networked, false);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Returns false for any other message type. ItemCollectorCollect resolves the pickup by its
    /// network object index and runs CollectItem, and ItemCollectorClear resolves the player from
    /// the sent SteamID and runs ClearCollectedItems.
    /// </summary>
    public override bool Deserialize(Message_NetworkBehaviour msg, CSteamID remoteID)
    {
        bool flag = this.network == null;
        if (flag)
        {
            this.network = ComponentManager<Raft_Network>.Value;
        }
        Messages type = msg.Type;
        bool result;
        if (type != Messages.ItemCollectorCollect)
        {
            if (type != Messages.ItemCollectorClear)
            {
                result = false;
            }
            else
            {
                Message_NetworkBehaviour_ID_SteamID message_NetworkBehaviour_ID_SteamID = msg as Message_NetworkBehaviour_ID_SteamID;
                bool flag2 = this.network != null;
                if (flag2)
                {
                    // A player that cannot be resolved from the SteamID falls through to the path
                    // with no collecting player.
                    Network_Player playerFromID = this.network.GetPlayerFromID(message_NetworkBehaviour_ID_SteamID.SteamID);
                    result = this.ClearCollectedItems(playerFromID);
                }
                else
                {
                    result = false;
                }
            }
        }
        else
        {
            PickupItem_Networked networkIDFromObjectIndex = NetworkIDManager.GetNetworkIDFromObjectIndex<PickupItem_Networked>((msg as Message_ItemCollectorCollect).pickupNetworkObjectIndex);
            result = (networkIDFromObjectIndex != null && this.CollectItem(networkIDFromObjectIndex, true));
        }
        return result;
    }

    /// <summary>
    /// Held pickups, in collection order; their count is checked against maxNumberOfItems.
    /// </summary>
    public List<PickupItem_Networked> collectedItems = new List<PickupItem_Networked>();

    /// <summary>
    /// Decides the network path in OnTriggerEnter and whether the collector takes part in network
    /// IDs, saving and restoring.
    /// </summary>
    public bool playerControlled = true;

    /// <summary>
    /// Invoked after every successful CollectItem, including silent ones during restore.
    /// </summary>
    public Action OnItemCollect;

    /// <summary>
    /// While this collider is disabled, OnTriggerEnter collects nothing.
    /// </summary>
    [SerializeField]
    private Collider collectorCollider;

    public LayerMask collectMask;

    /// <summary>
    /// 0 means unlimited.
    /// </summary>
    [SerializeField]
    private int maxNumberOfItems;

    /// <summary>
    /// FMOD event played at the collector on collect; when it is empty, no sound is played.
    /// </summary>
    [EventRef]
    [SerializeField]
    private string eventRef_collect;

    private Raft_Network network;
}
