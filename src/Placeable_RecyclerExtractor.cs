/*
 * Extends the extractor with a battery. A step runs only when the battery can give electricity,
 * the output tank is not full and the base drain threshold is met, and each step uses up battery
 * charge as well as tank contents. The same condition drives the crusher animation. Animator
 * events play the crusher sounds, battery messages are routed to the battery, and the class
 * supplies its own save records.
 */
using FMODUnity;
using UnityEngine;

public class Placeable_RecyclerExtractor : Placeable_Extractor {

	public int batteryDrainPerMerge = 1;

	// Logical components
	public Battery battery;
	// Visual components
	public Animator animator;
	public AnimatorMessageForwarder animForwarder;

	// Sound
	[EventRef, SerializeField] private string crusherDown;
	[EventRef, SerializeField] private string crusherReset;

	public void Start() {
		animForwarder.OnAnimatorMessage += OnAnimatorMessage;
	}

	protected override void Update() {

		base.Update();

		animator.SetBool("IsActive", CanProcessTanks());
	}

	protected override bool CanProcessTanks() {
		
		return (battery.CanGiveElectricity 
			&& (outputTank.IsFull == false) 
			&& base.CanProcessTanks());
	}

	protected override void ProcessTanks() {
		// Battery drain is sent over the network before the base tank step runs.
		this.battery.RemoveBatteryUsesNetworked(batteryDrainPerMerge);
		base.ProcessTanks();
	}

	protected override int HarvestAmount() {
		if (Raft_Network.IsHost) {
			// Items are the whole part of the tank amount; for example, 3.7 gives 3. Clients read
			// previousTankAmount, the host reads the current amount.
			return Mathf.FloorToInt(this.outputTank.CurrentTankAmount);
		} else {
			return Mathf.FloorToInt(this.outputTank.previousTankAmount);
		}
	}

	/// <summary>
	/// Here a partial harvest empties the whole tank, the same as FULL.
	/// </summary>
	protected override void HandlePartialHarvest(Network_Player player) {
		// Networked
		outputTank.ModifyTankRPC(-this.outputTank.CurrentTankAmount, player);
	}


	public override RGD Serialize_Save() {
		return new RGD_Block_Recycler(this);
	}

	public override RGD_Extractor GetSave() {
		return new RGD_Recycler(this);
	}

	public override bool Deserialize(Message_NetworkBehaviour msg, Steamworks.CSteamID remoteID) {
		switch (msg.Type) {
			case Messages.Battery_Insert:
			case Messages.Battery_Take:
			case Messages.Battery_Update:
				Message_Battery msg_Battery = (Message_Battery)msg;
				// Only messages for this battery's index are handled here; the rest fall through
				// to the base extractor.
				if (msg != null && msg_Battery.batteryIndex == battery.BatteryIndex) {
					return battery.OnBatteryMessage(msg);
				}
				break;
		}
		return base.Deserialize(msg, remoteID);
	}

	/// <summary>
	/// "Up" and "Down" are the animator event names; any other name is ignored.
	/// </summary>
	void OnAnimatorMessage(string msg) {
		switch(msg) {
			case "Up":
				RuntimeManager.PlayOneShotAttachedSafe(crusherReset, gameObject);
				break;
			case "Down":
				RuntimeManager.PlayOneShotAttachedSafe(crusherDown, gameObject);
				break;
		}
	}

}
