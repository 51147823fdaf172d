using Steamworks;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.AzureSky;


public class BedManager : MonoBehaviour_Network, SceneEventInterface
{
	static Raft_Network network = null;

	public static Bed RespawnPointBed;
	public static bool RespawnAvailable => allBeds.Count > 0;
	public static bool Slumbering => slumbering;

	//What time (24h clock) can the players sleep
	[Range(00, 24)]
	public float canSleepAfterTime;
	 //What time (24h clock) do the players wake up
	[Range(00, 24)]
	public float wakeUpTime;

	static List<Bed> allBeds = new List<Bed>();

	static AzureSkyController skyController;
	static Raft raft;
	static float _canSleepAfterTime;
	static float _wakeUpTime;
	static bool slumbering;

	void Awake() {
		ComponentManager<BedManager>.Value = this;

		_canSleepAfterTime = canSleepAfterTime;
		_wakeUpTime = wakeUpTime;

		RespawnPointBed = GameObject.FindWithTag("RespawnPointBed").GetComponent<Bed>();
	}

	void Start() {
		raft = ComponentManager<Raft>.Value;

		skyController = ComponentManager<AzureSkyController>.Value;
		network = ComponentManager<Raft_Network>.Value;

		if (Raft_Network.IsHost && GameManager.IsInNewGame) {
			NetworkUpdateManager.SetIndexForBehaviour(this);
			NetworkUpdateManager.AddBehaviour(this);
		}
	}


	void SceneEventInterface.OnSceneEvent(SceneEvent sceneEvent) {
		if (sceneEvent == SceneEvent.ResetScene) {
			allBeds.Clear();
			slumbering = false;
		}
	}

	void Update() {
		if (!Raft_Network.IsHost) return;

		if (AllPlayersSleeping() && BedTime() && !slumbering) {
			network.RPC(new Message_BedManager_Slumber(Messages.SlumberTime, this, raft.IsAnchored), Target.Other, EP2PSend.k_EP2PSendReliable, NetworkChannel.Channel_Game);
			StartCoroutine(Slumber(raft.IsAnchored));
			return;
		}
	}


	void OnValidate() {
		if (wakeUpTime > 12) wakeUpTime = 12;
		if (canSleepAfterTime < 12) canSleepAfterTime = 12;
	}


	public void Button_Respawn() {
		Network_Player localPlayer = network.GetLocalPlayer();
		Message_NetworkBehaviour msg = new Message_NetworkBehaviour(Messages.Respawn_Start, localPlayer);
		if (Raft_Network.IsHost) {
			network.RPC(msg, Target.Other, EP2PSend.k_EP2PSendReliable, NetworkChannel.Channel_Game);

			if (localPlayer.RessurectComponent.BeingCarried) {
				localPlayer.RessurectComponent.CarriedByPlayer.RessurectComponent.StopCarryingPlayer(false);
			}

			localPlayer.PlayerScript.StartRespawn(FindClosestBedToPlayer(localPlayer), true, true);

		} else {
			localPlayer.SendP2P(msg, EP2PSend.k_EP2PSendReliable, NetworkChannel.Channel_Game);
		}

	}


	//Beds must be added when they Start, we don't want to add the beds to the list if they're prefabs.
	public static void AddBed(Bed bed) {
		allBeds.Add(bed);
	}

	public static void RemoveBed(Bed bed) {
		allBeds.Remove(bed);
	}

	public static Bed FindClosestBedToPlayer(Network_Player player) {
		if (allBeds.Count <= 0) {
			return RespawnPointBed;
		}

		float shortestDistance = float.MaxValue;
		Bed closestBed = RespawnPointBed;

		for (int i = 0; i < allBeds.Count; i++) {
			Bed bed = allBeds[i];

			if (bed.Busy) continue;
			float distance = Vector3.Distance(bed.transform.position, player.transform.position);

			if (distance < shortestDistance) {
				shortestDistance = distance;
				closestBed = bed;
			}
		}

		return closestBed;
	}

	public static Bed GetBedFromIndex(uint objectIndex) {
		return allBeds.Find(b => b.ObjectIndex == objectIndex);
	}

	public static bool BedTime() {
		if (skyController == null) return false; //The player is not in the scene with a AzureSkyController, they haven't loaded into a map yet so just return false;

		float hour = skyController.timeOfDay.hour;

		//Since we want the night cycle to go over the 00 border, because of no one sleeping between hours 00 and x, we need to add extra logic.
		//The bed night can start during the hours 12-00 and and also carry over to 00-12.

		if (hour < 12f && hour < _wakeUpTime) {
			return true;
		}

		if (hour > 12f && hour >= _canSleepAfterTime) {
			return true;
		}

		return false;
	}

	public static float GetNormalizedNightTime() {
		float maxNightCylce = (24f - (_canSleepAfterTime));
		float earlyMorningCycle = (24f - (24f - (_wakeUpTime)));
		float maxTimeFullCycle = maxNightCylce + earlyMorningCycle;
		float timeToTravel = 0;

		float hour = skyController.timeOfDay.hour;
		//Since we want the night cycle to go over the 00 border, because of no one sleeping between hours 00 and x, we need to add extra logic.
		//The bed night can start during the hours 12-00 and and also carry over to 00-12.

		if (hour < 12f && hour < _wakeUpTime) { //Time is past midnight
			timeToTravel = _wakeUpTime - hour;
		} else if (hour > 12f && hour >= _canSleepAfterTime) { //Time is before midnight
			timeToTravel = earlyMorningCycle + (24 - hour);
		}

		if (timeToTravel == 0) {
			return 0f;
		}

		float percentage = Mathf.Clamp01(timeToTravel / maxTimeFullCycle);

		//Since sunrise starts at 0 (dark) and reaches its full 1 (light) value half way, and then goes down to 0 (dark) when the next day dawns, we need to convert our original value
		//between 0 and 0.5 which is half the total night.
		if (percentage >= 0.5f) {
			percentage = 1f - percentage;
		}

		return Helper.MapValue(0f, 0.5f, percentage, 0f, 1f);
	}

	public static bool AllPlayersSleeping() {
		foreach (Network_Player player in network.remoteUsers.Values) {
			if (!player.BedComponent.Sleeping) return false;
		}

		return true;
	}


	static IEnumerator Slumber(bool raftIsAnchored) {
		slumbering = true;

		FadePanel fadePanel = SingletonGeneric<GameManager>.Singleton.sleepFadePanel;
		fadePanel.StartCoroutine(fadePanel.FadeToAlpha(1f, 1f));
		yield return new WaitForSeconds(2.0f);
		fadePanel.StopAllCoroutines();
		fadePanel.StartCoroutine(fadePanel.FadeToAlpha(0f, 0.5f));

		float hour = skyController.timeOfDay.hour;

		float maxHoursToSleep = (24 - (_canSleepAfterTime)) + _wakeUpTime;  //If canSleepAfterTime = 22 and WakeUpTime = 6, then maxtTime = 8
		float timeTillAwake;

		//timeTillAwake if we're past canSleepAfterTime (22) 23:45 --> (24 - 23,45 + 6) = 6:15
		//timeTillAwake if we're before canSleepAfterTime (0) 00:45 --> (6 - 0.45) = 5:15

		if (hour > _canSleepAfterTime) {
			timeTillAwake = 24 - hour + _wakeUpTime;
		} else {
			timeTillAwake = _wakeUpTime - hour;
		}

		// If we're laying down
		if (hour >= _canSleepAfterTime && hour <= 24f) {
			// New day starts
			WorldManager.DayCounter += 1;
		}
		
		float normalized = timeTillAwake / maxHoursToSleep;
		float passedInRawSeconds = (skyController.timeOfDay.dayCycle / 24) * timeTillAwake * 60;


		//Local player stuff
		Network_Player localPlayer = network.GetLocalPlayer();
		if (GameModeValueManager.GetCurrentGameModeValue().gameMode != GameMode.Creative) {
			Bed bed = localPlayer.BedComponent.CurrentBed;
			PlayerStats playerStats = network.GetLocalPlayer().Stats;
			if (bed != null) {
				playerStats.stat_health.Value += bed.HealthRegen * normalized;
				float thirstDecreaseAmount = bed.ThirstDecay * normalized;
				playerStats.stat_thirst.RemoveValue(thirstDecreaseAmount);
				float hungerDecreaseAmount = bed.HungerDecay * normalized;
				playerStats.stat_hunger.RemoveValue(hungerDecreaseAmount);
			}
		}
		skyController.timeOfDay.GotoTime(_wakeUpTime);

		localPlayer.PlantManager.ForwardTime(passedInRawSeconds);

		CookingStand[] cookingStands = NetworkIDManager.GetNetworkdIDs<CookingStand>();
		if (cookingStands != null) {
			foreach (CookingStand stand in cookingStands) {
				if (stand == null) continue;

				if (stand.blockCookingStand == null) continue;

				if (stand.blockCookingStand.fuel == null) continue;

				if (stand.blockCookingStand.fuel.IsBurning() == false)
				{
					continue;
				}

				float SecondsLeft = stand.blockCookingStand.fuel.GetBurnSecondsLeft();

				float fuelToIncrease = Mathf.Clamp(passedInRawSeconds, 0f, SecondsLeft);

				// Longest left till complete of all slots
				float longestCookingSlotTimeLeft = 0f;

				if (stand.blockCookingStand.cookingSlots != null) {
					foreach (CookingSlot slot in stand.blockCookingStand.cookingSlots) {
						if (slot == null) continue;

						if (slot.IsBusy && slot.IsComplete == false) {
							if (slot.CookingTimeLeft >= longestCookingSlotTimeLeft) {
								longestCookingSlotTimeLeft = slot.CookingTimeLeft;
							}

							slot.IncrementTimer(fuelToIncrease);
						}
					}
				}

				//Calculate how much time we want to increment our current fuel
				float incrementFueltoTime = SecondsLeft < longestCookingSlotTimeLeft ? SecondsLeft : longestCookingSlotTimeLeft;

				stand.blockCookingStand.fuel.IncrementTimer(incrementFueltoTime);
			}
		}

		foreach (Bed bed in allBeds) {
			bed.DettachPlayer();
		}

		slumbering = false;
	}

	public override RGD Serialize_Save() {
		return new RGD_NetworkBehaviour(RGDType.NetworkBehaviour_BedManager, this);
	}

	public override void Serialize_Create() {
		AddMessage(new Message_NetworkBehaviour(Messages.CreateBedManager, this));
	}

	public override bool Deserialize(Message_NetworkBehaviour msg, CSteamID remoteID) {
		switch (msg.Type) {
			case Messages.SlumberTime:
				Message_BedManager_Slumber slumberMessage = msg as Message_BedManager_Slumber;

				StartCoroutine(Slumber(slumberMessage.raftIsAnchored));
				return false;
			default:
				return false;
		}
	}

}

[Serializable] public class Message_BedManager_Slumber : Message_NetworkBehaviour {
	public bool raftIsAnchored;
	public Message_BedManager_Slumber(Messages type, MonoBehaviour_Network behaviour, bool raftIsAnchored) : base(type, behaviour) {
		this.raftIsAnchored = raftIsAnchored;
	}
}
