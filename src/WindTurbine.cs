/*
 * Charges batteries from a placed turbine at a rate set by its height. OnBlockPlaced computes an
 * efficiency, sets the gauge and spin sound, and on the host hooks the recharge timer. Update then
 * spins the blades on every machine, and on the host advances that timer scaled by efficiency.
 * Each tick adds charges to every battery that is present and not full. Battery network messages
 * go to the battery with a matching index.
 */
using System.Collections.Generic;
using UnityEngine;

public class WindTurbine : MonoBehaviour_ID_Network
{
	// SerializeFields
	public List<Battery> batteries = new List<Battery>();
	[SerializeField] private TimerEventer rechargeTimer;
	[SerializeField] private Transform propellerBlades;
	[SerializeField] private Gauge gauge;
	[SerializeField] private Interval_Int gaugeMinMaxAngle;
	[SerializeField]
	private FMODUnity.StudioEventEmitter emitter_charge;
	[SerializeField]
	private FMODUnity.StudioEventEmitter emitter_spin;
	[SerializeField] private int batteryChargesPerTick = 1;
	[SerializeField, Range(0,1)] private float minEfficiancyValue = 0.33f;
	[SerializeField] private float maxEfficianyBlockHeight = 1;
	[SerializeField] private float rotationSpeed = 1.5f;

	// Fields
	private bool hasBeenPlaced = false;
	private float efficiancy = 0;

	public void OnBlockPlaced()
	{
		// Add timer event if host
		if (Raft_Network.IsHost)
			rechargeTimer.OnTimerReached += ChargeBatteries;

		// Get efficancy based on height of block
		Vector3 buildPos = transform.position;
		BlockCreator.SnapBuildPositionWorldToLocalLockedPivot(ref buildPos);
		// Uses the snapped build height: with maxEfficianyBlockHeight 1, y 0.2 gives 0.2, raised
		// to 0.33, and y 2 gives 2, capped at 1.
		efficiancy = Mathf.Clamp(buildPos.y / maxEfficianyBlockHeight, minEfficiancyValue, 1f);

		// Set gauge targetting angle depending on efficiancy
		gauge.SetTargetAngle(Mathf.Lerp(gaugeMinMaxAngle.minValue, gaugeMinMaxAngle.maxValue, efficiancy));

		NetworkIDManager.AddNetworkID(this);
		hasBeenPlaced = true;

		// Start fan spin
		emitter_spin.SetParameter("speed", efficiancy);
		emitter_spin.PlaySafe();
	}

	protected override void OnDestroy()
	{
		base.OnDestroy();
		NetworkIDManager.RemoveNetworkID(this);
	}

	public void Update()
	{
		// Nothing runs before placement, which is when efficiency and the timer hook are set.
		if (hasBeenPlaced == false)
			return;

		// Rotate propeller blades
		if (propellerBlades != null)
			propellerBlades.Rotate(Vector3.forward, efficiancy * rotationSpeed * -Time.deltaTime);

		// Only do the below server side
		if (Raft_Network.IsHost == false)
			return;

		// Scaling elapsed time by efficiency spaces out the ticks; at 0.33 a tick takes about
		// three times as long as at 1.
		rechargeTimer.DoUpdate(Time.deltaTime * efficiancy, true);

		HandleChargeSound();
	}

	private void HandleChargeSound()
	{
		if (emitter_charge == null)
			return;

		if (batteries != null)
		{
			bool batteryInSlot = false;
			foreach (Battery battery in batteries)
			{
				if (battery == null)
					continue;
				// The charge sound plays while at least one present battery is not full.
				if (!battery.BatterySlotIsEmpty && battery.NormalizedBatteryLeft != 1)
				{
					batteryInSlot = true;
					break;
				}
			}

			if (batteryInSlot)
				emitter_charge.PlaySafe();
			else
				emitter_charge.StopSafe();
		}
		else
			emitter_charge.StopSafe();
	}

	private void ChargeBatteries()
	{
		foreach (Battery battery in batteries)
			RechargeBattery(battery);
	}

	private void RechargeBattery(Battery battery)
	{
		// Empty slots and full batteries are skipped.
		if (battery != null && !battery.BatterySlotIsEmpty && battery.NormalizedBatteryLeft != 1)
			battery.AddBatteryUsesNetworked(batteryChargesPerTick);
	}

	public override bool Deserialize(Message_NetworkBehaviour msg, Steamworks.CSteamID remoteID)
	{
		switch (msg.Type)
		{
			case Messages.Battery_Insert:
			case Messages.Battery_Take:
			case Messages.Battery_Update:
				Message_Battery battMsg = msg as Message_Battery;
				if (msg != null)
				{
					foreach (Battery batt in batteries)
					{
						// The first battery with the matching index handles the message; if none
						// matches, the base class gets it.
						if (batt.BatteryIndex == battMsg.batteryIndex)
							return batt.OnBatteryMessage(msg);
					}
				}
				break;
		}
		return base.Deserialize(msg, remoteID);
	}
}
