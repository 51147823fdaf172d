/*
 * Adds a battery to the cooking table: both cooking and starting require CanGiveElectricity, and
 * while the host is cooking it removes batteryUsesPerMin uses every 60 seconds. The active sound
 * is checked every 0.3 seconds rather than every frame, starting from a random offset of up to 0.2
 * seconds. The animator shows Stalling while a recipe waits on a battery that gives no power.
 * Battery state is saved and restored with the table, and battery messages are handled before the
 * base message switch.
 */
using System;
using FMODUnity;
using Steamworks;
using UnityEngine;

public class CookingTable_Juicer : CookingTable
{
	public void Start()
	{
		this.scuffedAntilaggSoundTimer = UnityEngine.Random.Range(0f, 0.2f);
	}

	protected override void Update()
	{
		base.Update();
		if (Raft_Network.IsHost && this.IsCooking())
		{
			this.timer += Time.deltaTime;
			// Example: at 60 fps the timer reaches 60 after about 3600 frames and then resets, so
			// uses are removed once per minute of cooking; time without power does not count
			// because IsCooking is false.
			if (this.timer >= 60f)
			{
				this.timer = 0f;
				this.battery.RemoveBatteryUsesNetworked(this.batteryUsesPerMin);
			}
		}
		this.scuffedAntilaggSoundTimer += Time.deltaTime;
		if (this.scuffedAntilaggSoundTimer >= 0.3f)
		{
			this.HandleSound();
			this.scuffedAntilaggSoundTimer = 0f;
		}
		this.HandleAnimations();
	}

	private void HandleSound()
	{
		if (this.IsCooking() && !this.eventEmitter_juicerActive.IsPlaying())
		{
			// Stopping before playing restarts the loop from its beginning.
			this.eventEmitter_juicerActive.StopSafe();
			this.eventEmitter_juicerActive.PlaySafe();
			return;
		}
		if (!this.IsCooking())
		{
			this.eventEmitter_juicerActive.StopSafe();
		}
	}

	private void HandleAnimations()
	{
		if (!this.battery.CanGiveElectricity && this.CurrentRecipe != null && this.Portions <= 0u)
		{
			this.anim.SetBool("Stalling", true);
			return;
		}
		if (this.battery.CanGiveElectricity)
		{
			this.anim.SetBool("Stalling", false);
		}
	}

	protected override bool IsCooking()
	{
		return base.IsCooking() && this.battery.CanGiveElectricity;
	}

	public override bool CanStartCooking()
	{
		return base.CanStartCooking() && this.battery.CanGiveElectricity;
	}

	protected override bool StartCooking(SO_CookingTable_Recipe recipe)
	{
		bool flag = base.StartCooking(recipe);
		if (flag && this.eventEmitter_juicerActive != null)
		{
			this.eventEmitter_juicerActive.Stop();
			this.eventEmitter_juicerActive.Play();
		}
		return flag;
	}

	protected override void FinishCooking()
	{
		if (this.eventEmitter_juicerActive != null)
		{
			this.eventEmitter_juicerActive.TriggerQue();
		}
		base.FinishCooking();
	}

	public override RGD Serialize_Save()
	{
		if (this.hasBeenPlaced)
		{
			return new RGD_Block_CookingPot(base.GetComponent<Block>(), new RGD_CookingTable_Juicer(this));
		}
		return base.Serialize_Save();
	}

	public override void RestoreCookingPot(RGD_CookingPot rgdCookingPot)
	{
		if (rgdCookingPot == null)
		{
			return;
		}
		base.RestoreCookingPot(rgdCookingPot);
		RGD_CookingTable_Juicer rgd_CookingTable_Juicer = rgdCookingPot as RGD_CookingTable_Juicer;
		if (rgd_CookingTable_Juicer != null && rgd_CookingTable_Juicer.rgdBattery != null)
		{
			rgd_CookingTable_Juicer.rgdBattery.RestoreBattery(this.battery);
		}
	}

	public override bool Deserialize(Message_NetworkBehaviour msg, CSteamID remoteID)
	{
		Messages type = msg.Type;
		// Matches Battery_Insert and the two message types after it in the enum.
		if (type >= Messages.Battery_Insert && type - Messages.Battery_Insert <= 2)
		{
			return this.battery.OnBatteryMessage(msg);
		}
		return base.Deserialize(msg, remoteID);
	}

	public Battery battery;

	[SerializeField]
	private int batteryUsesPerMin = 1;

	[SerializeField]
	private StudioEventEmitter eventEmitter_juicerActive;

	private float timer;

	private float scuffedAntilaggSoundTimer;
}
