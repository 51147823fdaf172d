/*
 * Runs a two-slot charger block that, on the host, converts fuel into battery uses on one timer
 * and, on every peer, switches animation, smoke and sound on a second timer depending on whether a
 * battery still needs charge. Nothing runs until OnBlockPlaced creates the timers and registers
 * the network id, and OnDestroy only undoes this when placement happened. Incoming network
 * messages go to the left or right Battery by slot index, or to the fuel tank.
 */
using UnityEngine;


public class BatteryCharger : MonoBehaviour_ID_Network
{
	public float chargeTriggerRate = 10;
	public float visualBatterChargerUpdateRate = 1f;
	/// <summary>
	/// Uses added to each battery per tick; each battery charged costs one unit of fuel.
	/// </summary>
	public int chargePerFuelTick = 4;

	public Battery batteryL;
	public Battery batteryR;
	public Tank fuelTank;
    [SerializeField] protected StudioEventEmitterSustain eventEmitter_charging;
	public Animator animator;
	public ParticleSystem smokeParticles;

	private Raft_Network network;
	private TimerEventer chargeTimer;
	private TimerEventer updateCanChargeTimer;
	private Network_Player localPlayer;
	private bool hasBeenPlaced;

    private void OnValidate()
    {
        if (animator == null)
        {
            animator = GetComponentInChildren<Animator>();
        }
    }

    /// <summary>
    /// Clearing the timer callbacks stops them from reaching this destroyed charger.
    /// </summary>
    protected override void OnDestroy()
	{
		if (hasBeenPlaced)
		{
			if(chargeTimer != null)
				chargeTimer.OnTimerReached = null;
			if (updateCanChargeTimer != null)
				updateCanChargeTimer.OnTimerReached = null;

			NetworkIDManager.RemoveNetworkID(this);
		}
	}

	public void OnBlockPlaced()
	{
		network = ComponentManager<Raft_Network>.Value;
		hasBeenPlaced = true;
		localPlayer = network.GetLocalPlayer();

		if (Raft_Network.IsHost)
		{
			// Jittered by up to 0.2 seconds each way, so the default of 10 gives a period between
			// 9.8 and 10.2.
			chargeTimer = new TimerEventer(chargeTriggerRate + UnityEngine.Random.Range(-0.2f, 0.2f), 0f);
			chargeTimer.OnTimerReached += OnTriggerBatteryCharge;
		}

		updateCanChargeTimer = new TimerEventer(visualBatterChargerUpdateRate, 0f);
		updateCanChargeTimer.OnTimerReached += OnDoRequireChargeCheck;

		NetworkIDManager.AddNetworkID(this);
	}

	private void Update()
	{
		if (!hasBeenPlaced)
			return;
		if (Raft_Network.IsHost)
        {
			chargeTimer.DoUpdate(Time.deltaTime, true);
        }
		updateCanChargeTimer.DoUpdate(Time.deltaTime, true);
    }

	/// <summary>
	/// With fuel left and both batteries below full, each gains 4 uses and the tank loses 2; with
	/// one battery full, the tank loses 1.
	/// </summary>
	private void OnTriggerBatteryCharge()
	{
		if (fuelTank.NormalizedTankAmount > 0)
		{
			int fuelUsed = 0;
			if (AttemptRechargeBattery(batteryL))
			{
				fuelUsed++;
			}
			if (AttemptRechargeBattery(batteryR))
			{
				fuelUsed++;
			}
			if(fuelUsed > 0)
            {
				fuelTank.ModifyTankRPC(-fuelUsed, null);
			}
		}
	}

	/// <summary>
	/// The visuals run while fuel remains and either battery reports that it lacks its maximum
	/// uses.
	/// </summary>
	private void OnDoRequireChargeCheck()
	{
		if (fuelTank.NormalizedTankAmount > 0)
		{
			bool isOn = false;
			if (DoesRequireCharge(batteryL))
			{
				isOn = true;
			}
			if (DoesRequireCharge(batteryR))
			{
				isOn = true;
			}
			animator.SetBool("IsOn", isOn);
			if(isOn)
            {
				smokeParticles.PlaySafe();
				eventEmitter_charging.Play();
			}else
            {
				smokeParticles.StopSafe();
				eventEmitter_charging.Stop();
			}
		}
        else
        {
			animator.SetBool("IsOn", false);
			smokeParticles.StopSafe();
			eventEmitter_charging.Stop();
		}
	}

	private bool AttemptRechargeBattery(Battery battery)
	{
		bool charged = false;
		// "Full" means a normalized charge of exactly 1; any lower charge, including zero, is
		// charged.
		if (battery != null && !battery.BatterySlotIsEmpty && battery.NormalizedBatteryLeft != 1)
		{
			RechargeBattery(battery);
			charged = true;
		}
		return charged;
	}

	/// <summary>
	/// Judges need by HasMaxUses on the held instance rather than by normalized charge.
	/// </summary>
	private bool DoesRequireCharge(Battery battery)
	{
		ItemInstance battInst = null;
		if (battery != null)
		{
			battInst = battery.GetIsBatteryValid();
		}
		if (battInst != null)
		{
			if (!battInst.HasMaxUses)
			{
				return true;
			}
		}
		return false;
	}

	private void RechargeBattery(Battery battery)
	{
		if (battery != null)
		{
			battery.AddBatteryUsesNetworked(chargePerFuelTick);
		}
	}

	public override RGD Serialize_Save()
	{
		return new RGD_Block_BatteryCharger(RGDType.Block_BatteryCharger, GetComponent<Block>(), this);
	}

	public override bool Deserialize(Message_NetworkBehaviour msg, Steamworks.CSteamID remoteID)
	{
		switch (msg.Type)
		{
			case Messages.Battery_Update:
			case Messages.Battery_Insert:
			case Messages.Battery_Take:
				{
					Message_Battery mBatt = msg as Message_Battery;
					if (msg != null)
					{
						// Any index other than the left slot's is sent to the right battery.
						if (mBatt.batteryIndex == batteryL.BatteryIndex)
						{
							return batteryL.OnBatteryMessage(msg);
						}
						else
						{
							return batteryR.OnBatteryMessage(msg);
						}
					}
				}
				break;
			case Messages.Tank:
                {
					return fuelTank.OnTankModifyMessage(msg as Message_Tank);
				}
			case Messages.Tank_SetValue:
                {
					fuelTank.OnTankSetValueMessage(msg as Message_Tank);
                }
				break;
		}
		// Messages not returned above also reach the base handler.
		return base.Deserialize(msg, remoteID);
	}
}
