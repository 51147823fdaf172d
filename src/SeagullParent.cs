/*
 * Spawns seagulls around the raft, but only on the host and only while the entities component
 * allows it. Start draws a random interval and spawns one seagull at once in a new or quick-start
 * game. After that, Update counts seconds up to the interval, draws a new interval and rolls
 * spawnChance before calling SpawnSeagull. AddSeagullPoint places circling target points around a
 * hover center above the raft.
 */
using System;
using TMPro;
using UnityEngine;

public class SeagullParent : MonoBehaviour
{
    [SerializeField] private int maxSeagullCount = 2;
    [SerializeField] private float hoverHeightCenter;
    [SerializeField] private Interval_Float hoverHeightAboveTop;
    [SerializeField] private Interval_Float hoverCircleRadius;
    [TooltipAttribute("In minutes")][SerializeField] private Interval_Float spawnSeagullInterval;
    [RangeAttribute(1, 100)][SerializeField] private float spawnChance = 50;
    [SerializeField] private Network_Host_Entities networkEntities;
    [SerializeField] private SeagullPoint seagullPointPrefab;

    /// <summary>
    /// The raft position raised by BlockCreator.MaxHeight plus hoverHeightCenter, while x and z
    /// follow the raft.
    /// </summary>
    public Vector3 HoverCenterPoint {get {return new Vector3(this.raftTransform.position.x, this.raftTransform.position.y + BlockCreator.MaxHeight + hoverHeightCenter, this.raftTransform.position.z);}}
    public int currentSeagullCount;

    private Raft_Network network;
    private Transform raftTransform;

    /// <summary>
    /// Seconds since the last roll, compared with spawnInterval, which is in minutes.
    /// </summary>
    private float spawnTimer;
    private float spawnInterval;
    
    private ChatManager chatManager;
    private Network_Player localPlayer;

    /// <summary>
    /// Resets the timer, so the next automatic roll comes a full interval later with the current
    /// interval kept.
    /// </summary>
    private void SpawnSeagullButton()
    {
        this.spawnTimer = 0;
        this.SpawnSeagull();
    }

    private void Awake()
    {
        ComponentManager<SeagullParent>.Value = this;
    }

    private void Start()
    {
        this.network = ComponentManager<Raft_Network>.Value;
        this.raftTransform = ComponentManager<Raft>.Value.transform;

        this.chatManager = ComponentManager<ChatManager>.Value;
        this.localPlayer = ComponentManager<Network_Player>.Value;
        
        if(Raft_Network.IsHost && this.networkEntities.spawnSeagulls)
        {
            this.spawnTimer = 0;
            this.spawnInterval = this.spawnSeagullInterval.GetRandomValue();
    
            // spawn in the beginning
            if(GameManager.IsInNewGame || GameManager.QuickStartGame)
            {
                this.SpawnSeagull();
            }
        }
    }

    private void Update()
    {
        if(Raft_Network.IsHost && this.networkEntities.spawnSeagulls)
        {
            this.spawnTimer += Time.deltaTime;
        
            // An interval of 2.5 fires after 150 seconds, and a new interval is drawn whether or
            // not a seagull spawns.
            if(spawnTimer >= spawnInterval * 60)
            {
                spawnTimer = 0;
                spawnInterval = spawnSeagullInterval.GetRandomValue();

                // With spawnChance 50 about half of the rolls spawn; at 100 every roll does.
                if(UnityEngine.Random.Range(0f, 100f) <= spawnChance)
                {
                    this.SpawnSeagull();
                }
            }
        }
    }
    
    private void OnDrawGizmosSelected()
    {
    }

    public Transform AddSeagullPoint()
    {
        // The random direction is flattened onto the horizontal plane, then scaled to a random
        // radius and given a random extra height.
        Vector3 randomDirection = UnityEngine.Random.insideUnitSphere;
        randomDirection.y = 0;
        Vector3 randomPosition = this.HoverCenterPoint + randomDirection.normalized * this.hoverCircleRadius.GetRandomValue();
        randomPosition.y += this.hoverHeightAboveTop.GetRandomValue();

        return Instantiate(this.seagullPointPrefab, randomPosition, Quaternion.identity, transform).transform;
    }
    
    private void SpawnSeagull()
    {
        if(Raft_Network.IsHost)
        {
			if (this.raftTransform == null)
			{
				this.raftTransform = ComponentManager<Raft>.Value.transform;
			}

            // Picks one of four diagonal corners 50 units out on both x and z, each sign chosen at
            // random, and 10 units above BlockCreator.MaxHeight over the raft.
            int xPositionDirection = UnityEngine.Random.Range(0, 2) == 0 ? -1 : 1;
            int zPositionDirection = UnityEngine.Random.Range(0, 2) == 0 ? -1 : 1;

            Vector3 spawnPosition = raftTransform.position;
            spawnPosition += Vector3.right * 50 * xPositionDirection;
            spawnPosition += Vector3.forward * 50 * zPositionDirection;
            spawnPosition += Vector3.up * 10;
            spawnPosition += Vector3.up * BlockCreator.MaxHeight;

            // Two fresh object indices and one fresh behaviour index are passed to the entities
            // component for the new seagull.
            this.networkEntities.CreateSeagull(spawnPosition, SaveAndLoad.GetUniqueObjectIndex(), SaveAndLoad.GetUniqueObjectIndex(), NetworkUpdateManager.GetUniqueBehaviourIndex());
            this.currentSeagullCount++;
        }
    }
}
