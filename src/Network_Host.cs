/*
 * Synchronises world state from the host and routes entity damage. On the host, Update drives the
 * network tick. Serialize_Create queues a full world snapshot, and Serialize_Update queues water,
 * sky and raft state. Deserialize applies these messages on each receiving peer and returns false
 * for all of them, so NetworkUpdateManager never relays them from the host. DamageEntity applies
 * game-mode rules to a hit; the host then applies and broadcasts it, and a client sends it to the
 * host.
 */
using System;
using Steamworks;
using UnityEngine;
using UnityEngine.AzureSky;

public class Network_Host : MonoBehaviour_NetworkTick
{
	private void Awake()
	{
		ComponentManager<Network_Host>.Value = this;
	}

	private void Start()
	{
		// References set in the inspector are kept; missing ones are fetched from
		// ComponentManager.
		if (this.water == null)
		{
			this.water = ComponentManager<Network_Water>.Value;
		}
		this.skyController = ComponentManager<AzureSkyController>.Value;
		this.network = ComponentManager<Raft_Network>.Value;
		this.weatherManager = ComponentManager<WeatherManager>.Value;
		this.hostEntities = ComponentManager<Network_Host_Entities>.Value;
		if (this.waterRoughnessManager == null)
		{
			this.waterRoughnessManager = this.weatherManager.GetComponent<WaterRoughnessManager>();
		}
		this.network.hostNetwork = this;
		// Only a host in a new game gives this behaviour fresh indices and registers it.
		if (Raft_Network.IsHost && GameManager.IsInNewGame)
		{
			NetworkUpdateManager.SetIndexForBehaviour(this);
			NetworkUpdateManager.AddBehaviour(this);
		}
	}

	private void Update()
	{
		if (Raft_Network.IsHost)
		{
			this.UpdateNetworkTick();
		}
	}

	public void DamageEntity(Network_Entity entity, Transform hitTransform, float damage, Vector3 hitPoint, Vector3 hitNormal, EntityType damageInflictorEntityType, SO_Buff buffAsset = null)
	{
		// flag marks player-on-player damage; with friendly fire off, such hits are dropped before
		// any message is built.
		bool flag = entity.entityType == EntityType.Player && damageInflictorEntityType == EntityType.Player;
		if (!GameManager.FriendlyFire && flag)
		{
			return;
		}
		float num = damage;
		if (flag)
		{
			// Player-versus-player hits to the head are tripled and hits to the chest are doubled,
			// so 10 damage to the head becomes 30.
			float num2 = 3f;
			float num3 = 2f;
			if (hitTransform != null)
			{
				if (hitTransform.tag == "Entity_Head")
				{
					num *= num2;
				}
				else if (hitTransform.tag == "Entity_Chest")
				{
					num *= num3;
				}
			}
		}
		// The game mode can zero damage to enemies from any inflictor. After that, enemy-on-player
		// and player-on-enemy damage are scaled, so 30 with a damageTakenMultiplier of 0.5 becomes
		// 15.
		if (entity.entityType == EntityType.Enemy && GameModeValueManager.GetCurrentGameModeValue().playerSpecificVariables.negateOutgoingPlayerDamage)
		{
			num = 0f;
		}
		if (entity.entityType == EntityType.Player && damageInflictorEntityType == EntityType.Enemy)
		{
			num *= GameModeValueManager.GetCurrentGameModeValue().playerSpecificVariables.damageTakenMultiplier;
		}
		else if (entity.entityType == EntityType.Enemy && damageInflictorEntityType == EntityType.Player)
		{
			num *= GameModeValueManager.GetCurrentGameModeValue().playerSpecificVariables.outgoingDamageMultiplierPVE;
		}
		if (this.hostEntities == null)
		{
			this.hostEntities = ComponentManager<Network_Host_Entities>.Value;
		}
		// The message addresses the host entities behaviour by object index and carries the damage
		// after all multipliers.
		Message_NetworkEntity_Damage message_NetworkEntity_Damage = new Message_NetworkEntity_Damage(Messages.DamageEntity, this.network.NetworkIDManager, this.hostEntities.ObjectIndex, entity.ObjectIndex, num, hitPoint, hitNormal, damageInflictorEntityType, buffAsset);
		// The host applies the damage before broadcasting it. A client applies nothing locally and
		// only forwards the hit to the host. Negative amounts are applied on the host but are not
		// sent.
		if (Raft_Network.IsHost)
		{
			entity.Damage(num, hitPoint, hitNormal, damageInflictorEntityType, buffAsset);
			if (num >= 0f)
			{
				this.network.RPC(message_NetworkEntity_Damage, Target.Other, EP2PSend.k_EP2PSendReliable, NetworkChannel.Channel_Game);
				return;
			}
		}
		else if (num >= 0f)
		{
			this.network.SendP2P(this.network.HostID, message_NetworkEntity_Damage, EP2PSend.k_EP2PSendReliable, NetworkChannel.Channel_Game);
		}
	}

	public override RGD Serialize_Save()
	{
		return new RGD_NetworkBehaviour(RGDType.NetworkBehaviour_NetworkHost, this);
	}

	public override void Serialize_Create()
	{
		// Creation queues, in order, host creation, world info, raft placement, landmarks and the
		// current weather.
		base.AddMessage(new Message_NetworkBehaviour(Messages.CreateHostNetwork, this));
		base.AddMessage(new Message_WorldInfo_Create(Messages.WorldInfo_Create, this, this.water, this.skyController, this.worldShiftManager.shiftCounter));
		base.AddMessage(new Message_Raft(Messages.Raft_Create, this, this.raft, this.raftCollisionManager));
		base.AddMessage(new Message_WorldManager_CreateLandmarks(Messages.WorldManager_CreateLandmarks, this));
		base.AddMessage(new Message_WeatherManager_SetWeather(Messages.WeatherManager_SetWeather, this, this.weatherManager.GetCurrentWeather(), true));
	}

	public override void Serialize_Update()
	{
		// Updates carry only water, sky and raft state, not landmarks or research.
		base.AddMessage(new Message_WorldInfo_Update(Messages.WorldInfo_Update, this, this.water, this.skyController, this.waterRoughnessManager));
		base.AddMessage(new Message_Raft(Messages.Raft_Update, this, this.raft, this.raftCollisionManager));
	}

	public override bool Deserialize(Message_NetworkBehaviour msg, CSteamID remoteID)
	{
		switch (msg.Type)
		{
		case Messages.WorldInfo_Create:
		{
			Message_WorldInfo_Create message_WorldInfo_Create = msg as Message_WorldInfo_Create;
			this.water.transform.position = new Vector3(message_WorldInfo_Create.waterXpos, 0f, message_WorldInfo_Create.waterZpos);
			this.water.SetWaterTime(message_WorldInfo_Create.waterTime);
			this.skyController.timeOfDay.GotoTime(message_WorldInfo_Create.timeOfDay);
			WorldManager.DayCounter = message_WorldInfo_Create.dayCounter;
			GameManager.TimePlayed = message_WorldInfo_Create.timePlayedSeconds;
			message_WorldInfo_Create.rgdResearchInfo.RestoreResearchTableWorld(ComponentManager<Inventory_ResearchTable>.Value);
			if (message_WorldInfo_Create.rgdRecieverFrequencies != null)
			{
				message_WorldInfo_Create.rgdRecieverFrequencies.RestoreFrequencies();
			}
			// Only clients store the host's shift count.
			if (!Raft_Network.IsHost)
			{
				this.worldShiftManager.recievedShiftCount = message_WorldInfo_Create.shiftCount;
			}
			return false;
		}
		case Messages.WorldInfo_Update:
		{
			Message_WorldInfo_Update message_WorldInfo_Update = msg as Message_WorldInfo_Update;
			this.water.SetNetworkWaterTime(message_WorldInfo_Update.WaterTime);
			this.waterRoughnessManager.SetWeightMessage(message_WorldInfo_Update.GetWaterWeightList());
			// A sky hour more than one hour off jumps straight to the host's time. Smaller gaps
			// are lerped with factor deltaTime × lerpSkySpeed: at 0.02 s and speed 4, the gap
			// closes by 8% per message.
			if (Mathf.Abs(this.skyController.timeOfDay.hour - message_WorldInfo_Update.TimeOfDay) > 1f)
			{
				this.skyController.timeOfDay.GotoTime(message_WorldInfo_Update.TimeOfDay);
			}
			else
			{
				this.skyController.timeOfDay.GotoTime(Mathf.Lerp(this.skyController.timeOfDay.hour, message_WorldInfo_Update.TimeOfDay, Time.deltaTime * this.lerpSkySpeed));
			}
			return false;
		}
		case Messages.Raft_Create:
		{
			Message_Raft message_Raft = msg as Message_Raft;
			Transform transform = this.raft.transform;
			Transform transform2 = this.raftCollisionManager.transform;
			// The raft and its collision manager share the received X and Z with Y set to 0, and
			// only the collision manager gets the yaw.
			Vector3 position = new Vector3(message_Raft.PositionX, 0f, message_Raft.PositionZ);
			transform2.position = position;
			transform.position = position;
			this.raftCollisionManager.transform.eulerAngles = new Vector3(0f, message_Raft.RotationY, 0f);
			return false;
		}
		case Messages.Raft_Update:
		{
			Message_Raft message_Raft2 = msg as Message_Raft;
			// Raft updates are ignored while no raft is assigned.
			if (this.raft != null)
			{
				this.raft.SetNetworkProperties(message_Raft2);
			}
			return false;
		}
		case Messages.WorldManager_ResetWorldToCenter:
		{
			Message_WorldShiftManager_WorldShift message_WorldShiftManager_WorldShift = msg as Message_WorldShiftManager_WorldShift;
			this.worldShiftManager.ResetToCenter(message_WorldShiftManager_WorldShift.offsetX, message_WorldShiftManager_WorldShift.offsetZ);
			// Only clients copy the new shift counter from the message.
			if (!Raft_Network.IsHost)
			{
				this.worldShiftManager.shiftCounter = message_WorldShiftManager_WorldShift.newShiftCount;
			}
			return false;
		}
		case Messages.WorldManager_CreateLandmarks:
		{
			Message_WorldManager_CreateLandmarks message_WorldManager_CreateLandmarks = msg as Message_WorldManager_CreateLandmarks;
			this.worldManager.RestoreLandmarks(message_WorldManager_CreateLandmarks);
			return false;
		}
		case Messages.WeatherManager_SetWeather:
		{
			Message_WeatherManager_SetWeather message_WeatherManager_SetWeather = msg as Message_WeatherManager_SetWeather;
			// weatherIndex is cast directly to UniqueWeatherType.
			this.weatherManager.SetWeather((UniqueWeatherType)message_WeatherManager_SetWeather.weatherIndex, message_WeatherManager_SetWeather.instant);
			return false;
		}
		default:
			// Unrecognised message types are ignored and are not relayed.
			return false;
		}
	}

	public Network_Water water;

	public Raft raft;

	public RaftCollisionManager raftCollisionManager;

	[HideInInspector]
	public AzureSkyController skyController;

	[Space(20f)]
	[Header("References")]
	public ObjectSpawnerManager spawnerManager;

	public WorldManager worldManager;

	public WorldShiftManager worldShiftManager;

	public TextWriterManager textWriterManager;

	public WaterRoughnessManager waterRoughnessManager;

	public WeatherManager weatherManager;

	private Raft_Network network;

	private Network_Host_Entities hostEntities;

	/// <summary>
	/// Lerp rate used to ease the sky hour toward the host's time when the gap is one hour or less.
	/// </summary>
	[SerializeField]
	private float lerpSkySpeed = 4f;
}
