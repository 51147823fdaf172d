/*
 * Keeps a registry of treasure points, grouped by parent transform, and creates new points. The
 * host picks a random treasure prefab from the loaded loot settings, instantiates it, records it
 * and sends a spawn message. Clients rebuild the same point from that message or from a bulk
 * create message. A parent is resolved from an index that names either a landmark or a network
 * object. Queries over the registry find points near a position, filtered by activity, burial,
 * detector reveal and distance.
 */
using System.Collections.Generic;
using UnityEngine;
using Steamworks;
public class TreasurePointManager : MonoBehaviour_ID_Network, SceneEventInterface
{
    public bool drawGizmoTreasurePoints = true;
    public SO_TreasureLootSettings[] treasureLootSettings;
    /// <summary>
    /// Maps each parent transform to the points created under it; AddTreasurePoint adds entries,
    /// and they are removed per parent or cleared when a player leaves the game.
    /// </summary>
    public Dictionary<Transform, List<TreasurePoint>> treasurePoints = new Dictionary<Transform, List<TreasurePoint>>();

    private Raft_Network network;

    private void Awake()
    {
        // Registers this instance as the shared TreasurePointManager through ComponentManager
        // during Awake.
        ComponentManager<TreasurePointManager>.Value = this;
    }
    void Start()
    {
        network = ComponentManager<Raft_Network>.Value;
        // Every SO_TreasureLootSettings asset under this Resources path joins the pool that both
        // random picks and index lookups search.
        treasureLootSettings = Resources.LoadAll<SO_TreasureLootSettings>("SO_TreasureLootSettings");
    }
    /// <summary>
    /// Calls RemoveSelf on every point under trans and then drops the entry; trans must not be
    /// null, because Dictionary lookups reject a null key.
    /// </summary>
    public void RemoveTreasurePointsViaTransformReference(Transform trans)
    {
        treasurePoints.TryGetValue(trans, out var points);
        if (points != null)
        {
            foreach (var tp in points)
            {
                if (tp != null)
                {
                    tp.RemoveSelf();
                }
            }
        }
        if (treasurePoints != null)
        {
            treasurePoints.Remove(trans);
        }
    }
    public Transform GetParentForTreasure(int parentObjectIndex)
    {
        // A negative index means no parent, and AddTreasurePoint then falls back to the manager's
        // own transform.
        if (parentObjectIndex < 0)
        {
            return null;
        }
        // Landmarks are searched first, by uniqueLandmarkIndex, and network objects second, by
        // object index; if index 5 names both a landmark and a network object, the landmark wins.
        Landmark landmark = WorldManager.AllLandmarks.Find((Landmark l) => l.uniqueLandmarkIndex == parentObjectIndex);
        if (landmark != null)
        {
            return landmark.transform;
        }
        MonoBehaviour_ID_Network networkMonobehaviour = NetworkIDManager.GetNetworkIDFromObjectIndex((uint)parentObjectIndex);
        if (networkMonobehaviour != null)
        {
            return networkMonobehaviour.transform;
        }
        return null;

    }
    /// <summary>
    /// Collects every point whose parent is active and that is itself active, buried unless
    /// includeUnBuried is set, revealed by a detector unless includeUnrevealed is set, and within
    /// maxDistanceFromPoint inclusive; a point exactly 10 units away passes a limit of 10.
    /// </summary>
    public List<TreasurePoint> GetTreasurePointsInAreaTo(Vector3 point, float maxDistanceFromPoint, bool includeUnBuried, bool includeUnrevealed)
    {
        List<TreasurePoint> potentialTreasurePoints = new List<TreasurePoint>();
        foreach (var transform in treasurePoints.Keys)
        {
            if (!transform.gameObject.activeInHierarchy)
            {
                continue;
            }
            treasurePoints.TryGetValue(transform, out var points);
            if (points != null)
            {
                if (points.Count > 0)
                {
                    foreach (var point2 in points)
                    {
                        if (point2 == null)
                        {
                            continue;
                        }
                        if (!point2.gameObject.activeInHierarchy)
                        {
                            continue;
                        }
                        if (!includeUnBuried)
                        {
                            if (!point2.IsBuried)
                            {
                                continue;
                            }
                        }
                        if (!includeUnrevealed)
                        {
                            if (!point2.isRevealedViaDetector)
                            {
                                continue;
                            }
                        }
                        float distance = Vector3.Distance(point, point2.transform.position);
                        if (distance > maxDistanceFromPoint)
                        {
                            continue;
                        }
                        potentialTreasurePoints.Add(point2);
                    }
                }
            }
        }
        return potentialTreasurePoints;
    }
    /// <summary>
    /// Applies the same filters as GetTreasurePointsInAreaTo but keeps only the nearest match.
    /// </summary>
    public TreasurePoint GetClosestTreasurePointTo(Vector3 point, float maxDistanceFromPoint, bool includeUnBuried, bool includeUnrevealed, out float distanceToPoint)
    {
        TreasurePoint closest = null;
        float currentDistance = float.MaxValue;
        foreach (var transform in treasurePoints.Keys)
        {
            if (!transform.gameObject.activeInHierarchy)
            {
                continue;
            }
            treasurePoints.TryGetValue(transform, out var points);
            if (points != null)
            {
                if (points.Count > 0)
                {
                    foreach (var point2 in points)
                    {
                        if (point2 == null)
                        {
                            continue;
                        }
                        if (!point2.gameObject.activeInHierarchy)
                        {
                            continue;
                        }
                        if (!includeUnBuried)
                        {
                            if (!point2.IsBuried)
                            {
                                continue;
                            }
                        }
                        if (!includeUnrevealed)
                        {
                            if (!point2.isRevealedViaDetector)
                            {
                                continue;
                            }
                        }
                        float distance = Vector3.Distance(point, point2.transform.position);
                        // An equal distance is not skipped, so among points tied at the same
                        // distance the one visited last is returned.
                        if (distance > currentDistance)
                        {
                            continue;
                        }
                        if (distance > maxDistanceFromPoint)
                        {
                            continue;
                        }
                        closest = point2;
                        currentDistance = distance;
                    }
                }
            }
        }
        // With no match, closest stays null and distanceToPoint is float.MaxValue.
        distanceToPoint = currentDistance;
        return closest;
    }
    /// <summary>
    /// Host only: creates the point with two fresh unique object indices, one for the point and one
    /// for its pickup, and on success sends a reliable spawn message to the other peers. On a
    /// client it only logs and returns null.
    /// </summary>
    public TreasurePoint AddTreasurePointNetworked(Transform treasureParent, Vector3 pos, int uniqueTreasureIndex)
    {
        TreasurePoint result = null;
        if (Raft_Network.IsHost)
        {
            result = this.AddTreasurePoint(SaveAndLoad.GetUniqueObjectIndex(), SaveAndLoad.GetUniqueObjectIndex(), treasureParent, pos, uniqueTreasureIndex);
            if (result != null)
            {
                Message_TreasurePointManager_Spawn msg = new Message_TreasurePointManager_Spawn(Messages.TreasurePointManager_Spawn, this.network.NetworkIDManager, base.ObjectIndex, result);
                this.network.RPC(msg, Target.Other, EP2PSend.k_EP2PSendReliable, NetworkChannel.Channel_Game);
            }
        }
        else if (!Raft_Network.IsHost)
        {
            Debug.Log("Client should not reach here.");
        }
        return result;
    }
    public TreasurePoint AddTreasurePoint(uint objectIndex, uint objectIndexPickup, Transform treasureParent, Vector3 pos, int uniqueTreasureIndex)
    {
        if (treasureParent == null)
        {
            treasureParent = this.transform;
        }
        TreasurePoint randomTreasurePoint = null;
        // When the host passes a negative index, it picks a random prefab and adopts that prefab's
        // uniqueTreasureIndex. Every other case looks the prefab up by the given index, so a
        // client gets the same prefab the host chose.
        if (Raft_Network.IsHost && uniqueTreasureIndex < 0)
        {
            randomTreasurePoint = GetRandomTresurePrefab();
            if (randomTreasurePoint != null)
            {
                uniqueTreasureIndex = randomTreasurePoint.uniqueTreasureIndex;
            }
        }
        else
        {
            randomTreasurePoint = GetTreasurePrefabFromUniqueIndex(uniqueTreasureIndex);
        }
        if (randomTreasurePoint == null)
        {
            Debug.Log("Randomized Treasure Point is null :(, not adding point");
            return null;
        }
        // Instantiate places the point at pos in world space; the next line resets it to pos
        // relative to the parent, which matches the localPosition sent in the spawn message.
        TreasurePoint result = UnityEngine.Object.Instantiate<TreasurePoint>(randomTreasurePoint, pos, Quaternion.identity, treasureParent);
        result.transform.localPosition = pos;
        result.Initialize(objectIndex, objectIndexPickup, treasureParent);
        // A new parent gets a fresh one-item list, and an existing parent has the point appended
        // to its list.
        if (treasurePoints.ContainsKey(treasureParent))
        {
            treasurePoints.TryGetValue(treasureParent, out var list);
            if (list != null)
            {
                list.Add(result);
            }
            else
            {
                Debug.LogError($"List is null in dictionary for transform {treasureParent.name} in treasurepointdictionairy");
            }
        }
        else
        {
            treasurePoints.Add(treasureParent, new List<TreasurePoint> { result });
        }
        return result;
    }
    private TreasurePoint GetRandomTresurePrefab()
    {
        if (!ExtensionMethods.ContainsItems(treasureLootSettings))
        {
            return null;
        }
        // Random.Range with integers excludes the upper bound, so with three settings the index is
        // 0, 1 or 2.
        var settings = treasureLootSettings[UnityEngine.Random.Range(0, treasureLootSettings.Length)];
        if (settings == null)
        {
            return null;
        }
        TreasurePoint treasurePoint = settings.lootTable.GetRandomItem<TreasurePoint>();
        return treasurePoint;
    }
    private TreasurePoint GetTreasurePrefabFromUniqueIndex(int uniqueTreasureIndex)
    {
        if (!ExtensionMethods.ContainsItems(treasureLootSettings))
        {
            return null;
        }
        // Returns the first prefab, across all settings in order, whose uniqueTreasureIndex
        // matches, or null when none does.
        foreach (var settings in treasureLootSettings)
        {
            if (settings == null)
            {
                continue;
            }
            TreasurePoint[] allTreasurePoints = settings.lootTable.GetAllItems<TreasurePoint>();
            if (ExtensionMethods.ContainsItems(treasureLootSettings))
            {
                foreach (TreasurePoint treasurePoint in allTreasurePoints)
                {
                    if (treasurePoint.uniqueTreasureIndex == uniqueTreasureIndex)
                    {
                        return treasurePoint;
                    }
                }
            }
        }
        return null;
    }
    private void ClearTreasurePoints()
    {
        treasurePoints.Clear();
    }
    public void OnSceneEvent(SceneEvent sceneEvent)
    {
        if (sceneEvent == SceneEvent.PlayerLeftGame)
        {
            // Clears only the registry; the point objects themselves are not destroyed here.
            treasurePoints.Clear();
        }
    }
    public override bool Deserialize(Message_NetworkBehaviour msg, CSteamID remoteID)
    {
        Messages type = msg.Type;
        if (type == Messages.TreasurePointManager_Spawn)
        {
            Message_TreasurePointManager_Spawn msg_TreasurePointManager_Spawn = msg as Message_TreasurePointManager_Spawn;
            if (msg_TreasurePointManager_Spawn != null)
            {
                // Only clients apply a spawn message, since the host has already created the
                // point; the parent is resolved from the sent index.
                if (!Raft_Network.IsHost)
                {
                    this.AddTreasurePoint(msg_TreasurePointManager_Spawn.tpObjectIndex, msg_TreasurePointManager_Spawn.tpPickupObjectIndex, this.GetParentForTreasure(msg_TreasurePointManager_Spawn.tpParentObjectIndex), msg_TreasurePointManager_Spawn.position, msg_TreasurePointManager_Spawn.uniqueTreasureIndex);
                }
                return false;
            }
        }
        else if (type == Messages.TreasurePointManager_Create)
        {
            Message_TreasurePoint_Create msg_TreasurePointManager_Create = msg as Message_TreasurePoint_Create;
            if (msg_TreasurePointManager_Create != null)
            {
                if (msg_TreasurePointManager_Create.rgd_treasurePoints.ContainsItems())
                {
                    foreach (var savedTP in msg_TreasurePointManager_Create.rgd_treasurePoints)
                    {
                        if (savedTP != null)
                        {
                            // Each saved record rebuilds its own point through this manager.
                            savedTP.RestoreTreasurePoint(this);
                        }
                    }
                }
            }
            else
            {
                Debug.Log("msg create for treasurepoints resulted in null");
            }
            // Both handled message types return false; any other type, or a spawn message that
            // fails the cast, goes to the base class.
            return false;
        }
        return base.Deserialize(msg, remoteID);
    }
}
