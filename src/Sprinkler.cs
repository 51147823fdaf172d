/*
 * On the host, a per-frame timer starts a watering pass that finds crop plots inside a sphere,
 * waters those that need it, and spends water and battery uses for each plot. The host also tells
 * other peers, so they play the spray effects. Clients only react through Deserialize: they play
 * water effects and pass tank and battery messages to those components. The sprinkler registers
 * with NetworkIDManager when its block is placed and unregisters on destroy.
 */
using System;
using System.Collections;
using FMODUnity;
using Steamworks;
using UnityEngine;

public class Sprinkler : MonoBehaviour_ID_Network
{
	public bool CanWater
	{
		get
		{
			// Requires both water in the tank and a battery able to give electricity.
			return this.waterTank.CurrentTankAmount > 0f && this.battery.CanGiveElectricity;
		}
	}

	private void Start()
	{
		this.network = ComponentManager<Raft_Network>.Value;
		this.plantManager = ComponentManager<Network_Player>.Value.PlantManager;
		// Adds a one-time random 1 to 3 seconds, so an inspector interval of 10 becomes something
		// between 11 and 13.
		this.waterInterval += UnityEngine.Random.Range(1f, 3f);
	}

	protected override void OnDestroy()
	{
		base.OnDestroy();
		NetworkIDManager.RemoveNetworkID(this);
	}

	private void Update()
	{
		// Only the host runs the timer; clients get effects through Sprinkler_Water messages.
		if (Raft_Network.IsHost)
		{
			this.HandleWaterTimer();
		}
	}

	private void HandleWaterTimer()
	{
		// The timer advances only while CanWater holds, so it pauses, rather than resets, when
		// water or power runs out.
		if (this.CanWater)
		{
			this.waterTimer += Time.deltaTime;
			if (this.waterTimer >= this.waterInterval)
			{
				// Reset to 0 rather than reduced by the interval, so any time past the interval is
				// dropped.
				this.waterTimer = 0f;
				this.WaterNearbyPlots();
			}
		}
	}

	private void Button_PlayWaterEffect()
	{
		// Coroutines can only run in play mode.
		if (!Application.isPlaying)
		{
			Debug.Log("Can't play water effect in editor mode. Hit play button first");
			return;
		}
		base.StartCoroutine(this.PlayWaterEffects());
	}

	public void OnBlockPlaced()
	{
		NetworkIDManager.AddNetworkID(this);
	}

	private void WaterNearbyPlots()
	{
		if (!Raft_Network.IsHost)
		{
			return;
		}
		bool flag = false;
		// Collects colliders on waterableLayer within radius 2.1 of the search center point.
		Collider[] array = Physics.OverlapSphere(this.findGrassPlotCenterPoint.position, 2.1f, this.waterableLayer);
		for (int i = 0; i < array.Length; i++)
		{
			// CanWater is checked again for each collider because every watering drains tank and
			// battery; plots whose height differs from the sprinkler's by more than 1.21 are
			// ignored.
			if (this.CanWater && Mathf.Abs(array[i].transform.position.y - base.transform.position.y) <= 1.21f)
			{
				Cropplot componentInChildren = array[i].GetComponentInChildren<Cropplot>();
				if (componentInChildren != null && componentInChildren.SlotsNeedWater())
				{
					this.WaterCropplot(componentInChildren);
					flag = true;
				}
			}
		}
		// Effects and a single Sprinkler_Water message are sent once per pass, and only if at
		// least one plot was watered.
		if (flag)
		{
			base.StartCoroutine(this.PlayWaterEffects());
			this.network.RPC(new Message_NetworkBehaviour_ID(Messages.Sprinkler_Water, this.network.NetworkIDManager, ObjectIndex), Target.Other, EP2PSend.k_EP2PSendReliable, NetworkChannel.Channel_Game);
		}
	}

	private IEnumerator PlayWaterEffects()
	{
		// Plays numberOfSprays bursts, each followed by a random wait from sprayInterval; the
		// sound uses the sprinkler position when there are no particles.
		for (int i = 0; i < this.numberOfSprays; i++)
		{
			if (this.waterParticles != null)
			{
				this.waterParticles.Play();
			}
			RuntimeManager.PlayOneShotSafe(this.eventRef_sprinkler, (this.waterParticles != null) ? this.waterParticles.transform.position : base.transform.position);
			yield return new WaitForSeconds(this.sprayInterval.GetRandomValue());
		}
	}

	private void WaterCropplot(Cropplot cropplot)
	{
		// Waters locally, mirrors the watering to other peers, then takes waterUsesPerPlot from
		// the tank and batteryUsesPerPlot from the battery through their networked methods.
		this.plantManager.WaterCropplot(cropplot, false);
		Message_WaterCrop msg = new Message_WaterCrop(Messages.PlantManager_WaterPlant, this.plantManager, cropplot, false);
		this.network.RPC(msg, Target.Other, EP2PSend.k_EP2PSendReliable, NetworkChannel.Channel_Game);
		this.waterTank.ModifyTankRPC(-this.waterUsesPerPlot, null);
		this.battery.RemoveBatteryUsesNetworked(this.batteryUsesPerPlot);
	}

	public override RGD Serialize_Save()
	{
		return new RGD_Block_Sprinkler(RGDType.Block_Sprinkler, base.GetComponent<Block>(), this);
	}

	public override bool Deserialize(Message_NetworkBehaviour msg, CSteamID remoteID)
	{
		// Tank and battery messages return their component's result; Tank_SetValue breaks out of
		// the switch and so also reaches base.Deserialize.
		switch (msg.Type)
		{
		case Messages.Sprinkler_Water:
			base.StartCoroutine(this.PlayWaterEffects());
			return false;
		case Messages.Tank:
			return this.waterTank.OnTankModifyMessage(msg as Message_Tank);
		case Messages.Tank_SetValue:
			this.waterTank.OnTankSetValueMessage(msg as Message_Tank);
			break;
		case Messages.Battery_Insert:
		case Messages.Battery_Take:
		case Messages.Battery_Update:
			return this.battery.OnBatteryMessage(msg);
		}
		return base.Deserialize(msg, remoteID);
	}

	public Battery battery;

	public Tank waterTank;

	[SerializeField]
	private Transform findGrassPlotCenterPoint;

	[SerializeField]
	private ParticleSystem waterParticles;

	[SerializeField]
	private float waterInterval;

	[SerializeField]
	private int batteryUsesPerPlot;

	[SerializeField]
	private int waterUsesPerPlot;

	[SerializeField]
	private LayerMask waterableLayer;

	[EventRef]
	[SerializeField]
	private string eventRef_sprinkler;

	[SerializeField]
	private int numberOfSprays = 1;

	[SerializeField]
	private Interval_Float sprayInterval;

	private Raft_Network network;

	private PlantManager plantManager;

	private float waterTimer;
}
