/*
 * Base for networked creatures. Each frame the host runs UpdateHost, which advances the network
 * tick, while other players run UpdateRemoteclient, which is empty here and filled in by
 * subclasses. It keeps the spawn scale, the optional spawner link and the pickup component, and on
 * destroy it drops its own network IDs and its entity's.
 */
using UnityEngine;
using Steamworks;
using System;

public class AI_NetworkBehaviour : MonoBehaviour_NetworkTick
{
	[SerializeField] public Interval_Float localScaleInterval = new Interval_Float(1f);

	public AI_NetworkBehaviourType behaviourType;
	public Network_Entity networkEntity;
	[HideInInspector] public Raft_Network network;

	public LandmarkEntitySpawner connectedSpawner;
	public bool ConnectedToSpawner { get { return connectedSpawner != null; } }

	public float scaledSize = 1f;
	public bool hasBeenLoaded = false;

	public PickupChanneling pickupItemChanneling;
	
	/// <summary>
	/// Finds the network lazily, first through ComponentManager and then by a scene search, and
	/// caches the result.
	/// </summary>
	[HideInInspector] public Raft_Network Network
	{
		get
		{
			if (network == null)
			{
				network = ComponentManager<Raft_Network>.Value;
				if (network == null)
					network = FindObjectOfType<Raft_Network>();
			}
			return network;
		}
	}

	public System.Action OnTransformScaleModified;

	protected virtual void Awake()
	{
		if (pickupItemChanneling == null)
		{
			pickupItemChanneling = GetComponent<PickupChanneling>();
		}
	}

	protected virtual void Start ()
	{
		network = ComponentManager<Raft_Network>.Value;
	}

	protected override void OnDestroy()
	{
		NetworkIDManager.RemoveNetworkTickID(this);
		NetworkIDManager.RemoveNetworkID(this, typeof(AI_NetworkBehaviour));
		NetworkIDManager.RemoveNetworkID(networkEntity);
	}

	protected virtual void Update()
	{
		if (Raft_Network.IsHost)
		{
			UpdateHost();
		}
		else
		{
			UpdateRemoteclient();
		}
	}

	public virtual void OnRestoreStart(RGD_AI_NetworkBehaviour rgdNetworkBehaviour){}
	public virtual void OnRestoreFinished(RGD_AI_NetworkBehaviour rgdNetworkBehaviour)
	{
		// A creature restored with no health gets its pickup collider turned on directly.
		if(rgdNetworkBehaviour.health <= 0 && pickupItemChanneling != null)	//Death, without having to call a bunch of messy RPC events
			pickupItemChanneling.SetPickupColliderState(true);
	}
	public virtual RGD_AI_NetworkBehaviour Create_SaveData()
	{
		// Returning null means no data is saved through this path unless a subclass overrides it.
		return null;
	}

	public virtual void SetNetworkIndexes(uint objectIndex, uint entityObjectIndex)
	{
		this.ObjectIndex = objectIndex;
		this.networkEntity.ObjectIndex = entityObjectIndex;
	}

	public virtual void Initialize(Vector3 spawnPosition, float scaleSize)
	{
		scaledSize = scaleSize;
		// The scale is uniform, and subscribers to OnTransformScaleModified are told only after it
		// has been applied.
		transform.localScale = new Vector3(scaleSize, scaleSize, scaleSize);
		this.OnTransformScaleModified?.Invoke();
	}

	protected virtual void UpdateHost()
	{
		UpdateNetworkTick();
	}

	protected virtual void UpdateRemoteclient()
	{
	}
	
}
