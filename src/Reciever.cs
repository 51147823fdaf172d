/*
 * Runs a placeable radar receiver block that shows chunk points as dots on a screen and lets
 * players dial a frequency one digit at a time. Update derives an active flag from antenna signal
 * and battery power. While active, it lets the host spawn a chunk point for a matched frequency
 * and refreshes the pooled radar dots; it redraws the UI every frame. Button presses and the power
 * toggle are applied on the host, which broadcasts them, while a client only sends its input to
 * the host. Antennas fill a fixed set of sockets, and each add or remove reruns CheckSignal. The
 * message classes carry receiver snapshots, antenna connections and frequency updates between
 * peers.
 */
using FMODUnity;
using Sirenix.Serialization;
using Steamworks;
using System;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

[Serializable]
public class Reciever : MonoBehaviour_ID_Network, SceneEventInterface, IRaycastable
{
	/// <summary>
	/// True when the block's local y is above 2.22, or whenever the cheat toggle is set. When
	/// false, HandleUI shows the altitude warning instead of the radar.
	/// </summary>
	public bool HasCorrectAltitude
	{
		get
		{
			return Cheat.ForceRecieverToggle || this.transform.localPosition.y > 2.22f;
		}
	}
	public int FrequencyNumberIndex
	{
		get
		{
			return this.frequencyNumberIndex;
		}
	}
	public RecieverFrequency CurrentFrequency
	{
		get
		{
			return this.currentFrequency;
		}
	}
	/// <summary>
	/// Hides both UI sections and subscribes to the child battery and the three buttons. It sizes
	/// the socket array to antennasRequired; CheckSignal indexes antennaPanels by socket, so there
	/// must be at least that many panels. currentFrequency starts with no chunk point type, and
	/// OnBlockPlaced later loads real digits.
	/// </summary>
	private void Awake()
	{
		this.canvasSection.SetActive(false);
		this.altitudeSection.SetActive(false);
		this.battery = base.GetComponentInChildren<Battery>();
		this.battery.OnStateChange += new Action(this.OnBatteryStateChange);
		this.antennas = new Reciever_Antenna[this.antennasRequired];
		for (int i = 0; i < this.antennaPanels.Length; i++)
		{
			this.antennaPanels[i].Hide();
		}
		this.currentFrequency = new RecieverFrequency(ChunkPointType.None, false);
		this.button_Cycle.OnButtonPressed += new Action(this.OnButtonCyclePressed);
		this.button_Up.OnButtonPressed += new Action(this.OnButtonUpPressed);
		this.button_Down.OnButtonPressed += new Action(this.OnButtonDownPressed);
	}
	private void Start()
	{
		// These singletons are fetched in Start rather than Awake.
		// UpdateRadarPointsFromChunkManager fetches the chunk manager again if it is still null.
		this.network = ComponentManager<Raft_Network>.Value;
		this.canvas = ComponentManager<CanvasHelper>.Value;
		this.chunkManager = ComponentManager<ChunkManager>.Value;
	}
	private void Update()
	{
		// The receiver is active only with full antenna signal and a battery that is both on and
		// able to supply power.
		this.active = (this.hasSignal && this.battery.CanGiveElectricity && this.battery.On);
		if (this.active)
		{
			// A matching preset copies its chunk point type into currentFrequency. The host then
			// spawns a point of that type when the chunk manager holds none, so a valid tuned
			// frequency gets a target.
			RecieverFrequency currentMatchingFrequency = this.GetCurrentMatchingFrequency();
			if (currentMatchingFrequency != null)
			{
				this.currentFrequency.chunkPointType = currentMatchingFrequency.chunkPointType;
			}
			if (Raft_Network.IsHost)
			{
				if (this.chunkManager != null && this.currentFrequency.IsValid() && currentMatchingFrequency != null && currentMatchingFrequency.chunkPointType != ChunkPointType.None && !this.chunkManager.GetChunkPointsFromPointType(currentMatchingFrequency.chunkPointType).ContainsItems<ChunkPoint>())
				{
					this.chunkManager.AddChunkPointForcibly(currentMatchingFrequency.chunkPointType);
				}
			}
			this.UpdateRadarPointsFromChunkManager();
		}
		this.HandleUI();
		// Plays the jingle when the receiver is active and there was no signal on the previous
		// frame. prevHasSignal follows hasSignal rather than active, so turning the battery on
		// while the antennas already give signal does not play it.
		if (!this.prevHasSignal && this.active)
		{
			RuntimeManager.PlayOneShotAttached(this.eventRef_radarJingle, base.gameObject);
		}
		this.prevHasSignal = this.hasSignal;
	}
	protected override void OnDestroy()
	{
		base.OnDestroy();
		if (Reciever.AllRecievers != null && Reciever.AllRecievers.Contains(this))
		{
			Reciever.AllRecievers.Remove(this);
		}
		// Each socketed antenna is told to disconnect before the network ID is removed.
		for (int i = 0; i < this.antennas.Length; i++)
		{
			if (this.antennas[i] != null)
			{
				this.antennas[i].DisconnectFromReciever();
			}
		}
		NetworkIDManager.RemoveNetworkID(this);
	}
	/// <summary>
	/// Runs while the local player looks at the block and does nothing until the block has been
	/// placed. Prompts go from missing battery, to empty battery, to the on/off toggle. flag is the
	/// requested new state: the host applies it at once and broadcasts it, while a client leaves
	/// its own battery unchanged and sends the request to the host.
	/// </summary>
	void IRaycastable.OnIsRayed()
	{
		if (!this.hasBeenPlaced)
		{
			return;
		}
		if (CanvasHelper.ActiveMenu != MenuType.None || !Helper.LocalPlayerIsWithinDistance(base.transform.position, Player.UseDistance))
		{
			this.canvas.displayTextManager.HideDisplayTexts();
			return;
		}
		if (this.battery.BatterySlotIsEmpty)
		{
			this.canvas.displayTextManager.ShowText(Helper.GetTerm("Battery/Required", false), 0, true, 0);
			return;
		}
		if (!this.battery.CanGiveElectricity)
		{
			this.canvas.displayTextManager.ShowText(Helper.GetTerm("Battery/Empty", false), 0, true, 0);
			return;
		}
		bool flag = !this.battery.On;
		this.canvas.displayTextManager.ShowText(Helper.GetTerm(flag ? "Game/TurnOn" : "Game/TurnOff", false), MyInput.Keybinds["Interact"].MainKey, 0, 0, true);
		if (MyInput.GetButtonDown("Interact"))
		{
			this.canvas.displayTextManager.HideDisplayTexts();
			Message_Battery_OnOff message = new Message_Battery_OnOff(Messages.Battery_OnOff, this.network.NetworkIDManager, default(CSteamID), this.ObjectIndex, this.battery.BatteryUses, flag);
			if (Raft_Network.IsHost)
			{
				this.battery.On = flag;
				this.network.RPC(message, Target.Other, EP2PSend.k_EP2PSendReliable, NetworkChannel.Channel_Game);
				return;
			}
			this.network.SendP2P(this.network.HostID, message, EP2PSend.k_EP2PSendReliable, NetworkChannel.Channel_Game);
		}
	}
	void IRaycastable.OnRayEnter()
	{
	}
	void IRaycastable.OnRayExit()
	{
		if (!this.hasBeenPlaced)
		{
			return;
		}
		if (this.canvas != null)
		{
			this.canvas.displayTextManager.HideDisplayTexts();
		}
	}
	/// <summary>
	/// Animation event hooks: the search sound needs the receiver to be active. The blip also needs
	/// at least one dot drawn in the last HandleUI pass.
	/// </summary>
	public void Animation_StartSearch()
	{
		if (this.active)
		{
			RuntimeManager.PlayOneShotAttachedSafe(this.eventRef_radarSearch, base.gameObject);
		}
	}
	public void Animation_Blip()
	{
		if (this.active && this.isCurrentlyShowingRadarDot)
		{
			RuntimeManager.PlayOneShotSafe(this.eventRef_radarBip, base.transform.position);
		}
	}
	/// <summary>
	/// Registers the network ID and the static list entry, tunes to the first preset in
	/// AllFrequencies if there is one, and computes signal for any antennas already socketed.
	/// </summary>
	public void OnBlockPlaced()
	{
		NetworkIDManager.AddNetworkID(this);
		this.hasBeenPlaced = true;
		if (!Reciever.AllRecievers.Contains(this))
		{
			Reciever.AllRecievers.Add(this);
		}
		this.SetFrequencyIndexCheat(0);
		this.CheckSignal();
	}
	/// <summary>
	/// At scene begin the static list is emptied, so receivers from the previous scene are not
	/// kept.
	/// </summary>
	public void OnSceneEvent(SceneEvent sceneEvent)
	{
		if (sceneEvent == SceneEvent.Begin && Reciever.AllRecievers.ContainsItems<Reciever>())
		{
			Reciever.AllRecievers.Clear();
		}
	}
	/// <summary>
	/// Handles battery on/off whether it came from a local toggle or a network message. Only the
	/// host unlocks notebook note 901, and only when the battery turns on.
	/// </summary>
	private void OnBatteryStateChange()
	{
		if (this.battery.On)
		{
			this.eventEmitter_batteryHum.Play();
			RuntimeManager.PlayOneShotAttached(this.eventRef_radarOn, base.gameObject);
			if (Raft_Network.IsHost && this.addNoteBookNoteOnActivation)
			{
				NoteBook value = ComponentManager<NoteBook>.Value;
				if (value != null)
				{
					value.UnlockSpecificNoteNetworked(901, true);
				}
			}
		}
		else
		{
			this.eventEmitter_batteryHum.Stop();
			RuntimeManager.PlayOneShotAttached(this.eventRef_radarOff, base.gameObject);
		}
	}
	/// <summary>
	/// Button index 0 is the lever. The host runs the press locally and relays the index to others.
	/// A client runs nothing itself and sends the index to the host, whose Deserialize calls
	/// ButtonCyclePressed. Indexes 1 and 2 below follow the same path.
	/// </summary>
	private void OnButtonCyclePressed()
	{
		if (Raft_Network.IsHost)
		{
			this.ButtonCyclePressed();
			this.network.RPC(new Message_InteractableButtonPress(this.network.NetworkIDManager, this.ObjectIndex, 0, null), Target.Other, EP2PSend.k_EP2PSendReliable, NetworkChannel.Channel_Game);
			return;
		}
		this.network.SendP2P(this.network.HostID, new Message_InteractableButtonPress(this.network.NetworkIDManager, this.ObjectIndex, 0, null), EP2PSend.k_EP2PSendReliable, NetworkChannel.Channel_Game);
	}
	/// <summary>
	/// Runs on every peer that handles the press, so the sound and lever animation play everywhere.
	/// Only the host moves the selected digit position and broadcasts the resulting frequency.
	/// </summary>
	private void ButtonCyclePressed()
	{
		RuntimeManager.PlayOneShotSafe(this.eventRef_radarLever, this.button_Cycle.transform.position);
		this.leverAnimator.SetTrigger("Pull");
		if (Raft_Network.IsHost)
		{
			this.IncrementFrequencyIndex();
			this.SendFrequencyUpdateMessage();
		}
	}
	private void OnButtonUpPressed()
	{
		if (Raft_Network.IsHost)
		{
			this.ButtonUpPress();
			this.network.RPC(new Message_InteractableButtonPress(this.network.NetworkIDManager, this.ObjectIndex, 1, null), Target.Other, EP2PSend.k_EP2PSendReliable, NetworkChannel.Channel_Game);
			return;
		}
		this.network.SendP2P(this.network.HostID, new Message_InteractableButtonPress(this.network.NetworkIDManager, this.ObjectIndex, 1, null), EP2PSend.k_EP2PSendReliable, NetworkChannel.Channel_Game);
	}
	/// <summary>
	/// Sound and animation play regardless of state, but the digit changes only while the receiver
	/// is active. The host steps the selected digit within 0 to 9 and pushes the full frequency to
	/// clients.
	/// </summary>
	private void ButtonUpPress()
	{
		RuntimeManager.PlayOneShotSafe(this.eventRef_radarButton, this.button_Up.transform.position);
		this.buttonUpAnimator.SetTrigger("Press");
		if (!this.active)
		{
			return;
		}
		if (Raft_Network.IsHost)
		{
			this.IncrementCurrentFrequencyNumber(1);
			this.SendFrequencyUpdateMessage();
		}
	}
	private void OnButtonDownPressed()
	{
		if (Raft_Network.IsHost)
		{
			this.ButtonDownPress();
			this.network.RPC(new Message_InteractableButtonPress(this.network.NetworkIDManager, this.ObjectIndex, 2, null), Target.Other, EP2PSend.k_EP2PSendReliable, NetworkChannel.Channel_Game);
			return;
		}
		this.network.SendP2P(this.network.HostID, new Message_InteractableButtonPress(this.network.NetworkIDManager, this.ObjectIndex, 2, null), EP2PSend.k_EP2PSendReliable, NetworkChannel.Channel_Game);
	}
	/// <summary>
	/// Mirror of ButtonUpPress, stepping the selected digit by -1.
	/// </summary>
	private void ButtonDownPress()
	{
		RuntimeManager.PlayOneShotSafe(this.eventRef_radarButton, this.button_Down.transform.position);
		this.buttonDownAnimator.SetTrigger("Press");
		if (!this.active)
		{
			return;
		}
		if (Raft_Network.IsHost)
		{
			this.IncrementCurrentFrequencyNumber(-1);
			this.SendFrequencyUpdateMessage();
		}
	}
	/// <summary>
	/// Out-of-range indexes and a null preset table are ignored. The preset's digits are copied
	/// into the existing currentFrequency rather than replacing it, so the chunk point type is left
	/// for Update to set.
	/// </summary>
	public void SetFrequencyIndexCheat(int frequencyIndex)
	{
		if (RecieverFrequency.AllFrequencies != null && frequencyIndex >= 0 && frequencyIndex < RecieverFrequency.AllFrequencies.Length)
		{
			this.SetFrequencyNumbers(RecieverFrequency.AllFrequencies[frequencyIndex].numbers);
		}
	}
	/// <summary>
	/// Rebuilds each antenna's placement flags and counts the antennas whose HasValidConnection
	/// holds. Straight-line distance outside requiredAntennaDistance marks an antenna too close or
	/// too far; a local y difference of at most 1.3100001 counts as the same altitude. With
	/// antennasRequired of 3 and two valid antennas, num is 2, so hasSignal stays false unless the
	/// cheat is on. Panels are refreshed for empty sockets too, receiving null.
	/// </summary>
	public void CheckSignal()
	{
		int num = 0;
		for (int i = 0; i < this.antennas.Length; i++)
		{
			Reciever_Antenna reciever_Antenna = this.antennas[i];
			if (reciever_Antenna != null)
			{
				float num2 = Vector3.Distance(reciever_Antenna.transform.position, base.transform.position);
				reciever_Antenna.toCloseToReciever = (num2 < this.requiredAntennaDistance.minValue);
				reciever_Antenna.toFarAwayFromReciever = (num2 > this.requiredAntennaDistance.maxValue);
				float num3 = Mathf.Abs(this.antennas[i].transform.localPosition.y - base.transform.localPosition.y);
				reciever_Antenna.onSameAltitudeAsReciever = (num3 <= 1.3100001f);
				// Stops at the first other antenna closer than minDistanceBetweenAntennas. When
				// other antennas are present, the flag ends true if any is too close and false
				// otherwise.
				for (int j = 0; j < this.antennas.Length; j++)
				{
					Reciever_Antenna reciever_Antenna2 = this.antennas[j];
					if (!(reciever_Antenna2 == null) && i != j)
					{
						float num4 = Vector3.Distance(reciever_Antenna.transform.position, reciever_Antenna2.transform.position);
						reciever_Antenna.toCloseToOtherAntenna = (num4 < this.minDistanceBetweenAntennas);
						if (reciever_Antenna.toCloseToOtherAntenna)
						{
							break;
						}
					}
				}
				if (reciever_Antenna.HasValidConnection)
				{
					num++;
				}
			}
			this.antennaPanels[i].RefreshUI(reciever_Antenna);
		}
		this.hasSignal = (num == this.antennasRequired || Cheat.ForceRecieverToggle);
	}
	/// <summary>
	/// Places the antenna in the lowest empty socket and records that index on it. Returns false
	/// with no changes when every socket is taken.
	/// </summary>
	public bool AddAntenna(Reciever_Antenna antenna)
	{
		for (int i = 0; i < this.antennas.Length; i++)
		{
			if (this.antennas[i] == null)
			{
				this.antennas[i] = antenna;
				antenna.socketNumber = i;
				this.CheckSignal();
				return true;
			}
		}
		return false;
	}
	/// <summary>
	/// Clears only the first socket that holds this antenna. An antenna that is not found changes
	/// nothing and skips CheckSignal.
	/// </summary>
	public void RemoveAntenna(Reciever_Antenna antenna)
	{
		for (int i = 0; i < this.antennas.Length; i++)
		{
			if (this.antennas[i] == antenna)
			{
				this.antennas[i] = null;
				this.CheckSignal();
				return;
			}
		}
	}
	/// <summary>
	/// True only when no socket is null. With antennasRequired of zero the array is empty, so this
	/// returns true.
	/// </summary>
	public bool HasMaxAntennas()
	{
		for (int i = 0; i < this.antennas.Length; i++)
		{
			if (this.antennas[i] == null)
			{
				return false;
			}
		}
		return true;
	}
	/// <summary>
	/// Hands out one dot per chunk point of each displayed type that the notebook has unlocked.
	/// Existing dots are reused in list order and new ones are instantiated when the pool runs out.
	/// num counts the dots handed out, and dots at or past num are destroyed afterwards. Example:
	/// with 3 dots and 5 points, 2 dots are created; if only 1 point remains on the next frame, the
	/// dots at indexes 1 and 2 are destroyed.
	/// </summary>
	public void UpdateRadarPointsFromChunkManager()
	{
		if (this.chunkManager == null)
		{
			this.chunkManager = ComponentManager<ChunkManager>.Value;
		}
		NoteBook value = ComponentManager<NoteBook>.Value;
		int num = 0;
		foreach (ChunkPointType key in this.typesToDisplay)
		{
			List<ChunkPoint> chunkPointsFromPointType = this.chunkManager.GetChunkPointsFromPointType(key);
			if (chunkPointsFromPointType.ContainsItems<ChunkPoint>() && !(value == null) && NoteBook.unlockedChunkPointType.Contains(key))
			{
				for (int i = 0; i < chunkPointsFromPointType.Count; i++)
				{
					ChunkPoint chunkPoint = chunkPointsFromPointType[i];
					if (num < this.radarPoints.Count)
					{
						this.radarPoints[num].chunkPoint = chunkPoint;
					}
					else
					{
						// After parenting under the UI rect, the new dot is given the prefab's
						// local scale explicitly.
						Reciever_Dot reciever_Dot = UnityEngine.Object.Instantiate<Reciever_Dot>(this.dotPrefab, this.dotParent);
						reciever_Dot.transform.localScale = this.dotPrefab.transform.localScale;
						reciever_Dot.chunkPoint = chunkPoint;
						this.radarPoints.Add(reciever_Dot);
					}
					num++;
				}
			}
		}
		for (int j = 0; j < this.radarPoints.Count; j++)
		{
			Reciever_Dot reciever_Dot2 = this.radarPoints[j];
			if (j >= num)
			{
				if (reciever_Dot2 != null && reciever_Dot2.gameObject != null)
				{
					UnityEngine.Object.Destroy(reciever_Dot2.gameObject);
				}
				// Stepping j back keeps the loop on the same index after RemoveAt shifts the later
				// dots down.
				this.radarPoints.RemoveAt(j);
				j--;
			}
		}
	}
	public List<Reciever_Dot> GetRecieverRadarDots()
	{
		return this.radarPoints;
	}
	/// <summary>
	/// Chooses one of three screens each frame. With no battery, no charge or the power off, the
	/// sections and coloured lights are hidden. Below the altitude threshold, only the altitude
	/// warning and the battery slider show. Otherwise the antenna section shows until the signal is
	/// complete; after that the radar and digits show, with the green light for a valid frequency
	/// and the red one for an invalid frequency.
	/// </summary>
	private void HandleUI()
	{
		this.RefreshFrequencyIndexArrow();
		this.lightOff.SetActiveSafe(this.battery.BatterySlotIsEmpty || !this.battery.On);

		if (this.battery.BatterySlotIsEmpty || !this.battery.CanGiveElectricity || !this.battery.On)
		{
			this.canvasSection.SetActiveSafe(false);
			this.numberSection.SetActiveSafe(false);
			this.lightGreen.SetActiveSafe(false);
			this.lightRed.SetActiveSafe(false);
			return;
		}
		this.canvasSection.SetActiveSafe(true);
		if (!this.HasCorrectAltitude)
		{
			this.altitudeSection.SetActiveSafe(true);
			this.antennaSection.SetActiveSafe(false);
			this.radarSection.SetActiveSafe(false);
			this.numberSection.SetActiveSafe(false);
			this.lightOff.SetActiveSafe(true);
			this.lightGreen.SetActiveSafe(false);
			this.lightRed.SetActiveSafe(false);
			this.batterySlider.value = this.battery.NormalizedBatteryLeft;
			return;
		}
		bool flag = this.currentFrequency.IsValid();
		this.altitudeSection.SetActiveSafe(false);
		this.antennaSection.SetActiveSafe(!this.hasSignal);
		this.radarSection.SetActiveSafe(this.hasSignal);
		this.numberSection.SetActiveSafe(this.hasSignal);
		this.lightOff.SetActiveSafe(false);
		this.lightGreen.SetActiveSafe(this.hasSignal && flag);
		this.lightRed.SetActiveSafe(this.hasSignal && !flag);
		// Dots whose chunk point is gone or corrupt are destroyed and removed. The rest are
		// highlighted when their type matches a valid tuned frequency.
		if (this.radarSection.activeSelf)
		{
			Vector2 vector = new Vector2(base.transform.position.x, base.transform.position.z);
			this.isCurrentlyShowingRadarDot = false;
			for (int i = 0; i < this.radarPoints.Count; i++)
			{
				Reciever_Dot reciever_Dot = this.radarPoints[i];
				if (reciever_Dot == null || reciever_Dot.chunkPoint == null || reciever_Dot.chunkPoint.IsCorrupt)
				{
					if (reciever_Dot != null && reciever_Dot.gameObject != null)
					{
						UnityEngine.Object.Destroy(reciever_Dot.gameObject);
					}
					this.radarPoints.RemoveAt(i);
					i--;
				}
				else
				{
					reciever_Dot.SetTargetedByReciever(flag && reciever_Dot.chunkPoint.rule.ChunkPointType == this.currentFrequency.chunkPointType);
					// The dot's direction is the clockwise bearing of the point from the block on
					// the x/z plane, offset by the block's yaw. Example: with yaw 0 and a point
					// along +x, GetAngle gives 90, so num is 450. Sine and cosine give (1,0),
					// which is flipped to (-1,0). At distance 25, with the default radarLength of
					// 50 and width of 270, the dot sits at 0.5 of 135, which is 67.5 units from
					// centre.
					Vector2 vector2 = new Vector2(reciever_Dot.chunkPoint.worldPosition.x, reciever_Dot.chunkPoint.worldPosition.z) - vector;
					float angle = this.GetAngle(Vector2.up, vector2);
					float num = 360f - base.transform.eulerAngles.y + angle;
					Vector3 a = new Vector3(Mathf.Sin(num * 0.0174532924f), Mathf.Cos(num * 0.0174532924f), 0f);
					a *= -1f;
					float magnitude = vector2.magnitude;
					float num2 = Mathf.Clamp01(magnitude / this.radarLength);
					float num3 = this.radarUIWidth / 2f;
					// Dots beyond radarNoticePointLength are hidden unless their rule marks them
					// as a frequency point. Frequency points farther than radarLength are clamped
					// to the radar edge.
					reciever_Dot.gameObject.SetActiveSafe(magnitude < this.radarNoticePointLength || reciever_Dot.chunkPoint.rule.isFrequencyPoint);
					if (reciever_Dot.gameObject.activeSelf)
					{
						this.isCurrentlyShowingRadarDot = true;
						reciever_Dot.SetLocalPosition(Vector3.zero + a * (num3 * num2));
						reciever_Dot.SetLengthToPoint(magnitude);
						reciever_Dot.SetText(magnitude.ToString("F0") + "m");
					}
				}
			}
		}
		this.batterySlider.value = this.battery.NormalizedBatteryLeft;
	}
	/// <summary>
	/// Converts Unity's signed counter-clockwise angle into a clockwise angle measured from dirOne.
	/// For dirTwo along +x, SignedAngle is -90, which becomes 270 and then 90. A direction equal to
	/// dirOne yields 360 rather than 0.
	/// </summary>
	private float GetAngle(Vector2 dirOne, Vector2 dirTwo)
	{
		float num = Vector2.SignedAngle(dirOne, dirTwo);
		if (num < 0f)
		{
			num = 360f + num;
		}
		num = 360f - num;
		return num;
	}
	/// <summary>
	/// Returns null when no block has that object index or when the block has no antenna component.
	/// </summary>
	private Reciever_Antenna GetAntennaFromBlockIndex(uint blockIndex)
	{
		Block blockByObjectIndex = BlockCreator.GetBlockByObjectIndex(blockIndex);
		if (blockByObjectIndex == null)
		{
			return null;
		}
		return blockByObjectIndex.GetComponent<Reciever_Antenna>();
	}
	private void IncrementFrequencyIndex()
	{
		// Moves the selected digit position by one, within the range 0 to the last digit index.
		ExtensionMethods.IncrementCycle(ref this.frequencyNumberIndex, 1, 0, this.currentFrequency.numbers.Length - 1);
	}
	/// <summary>
	/// An out-of-range index leaves the digits unchanged, but the text is still refreshed.
	/// </summary>
	private void IncrementCurrentFrequencyNumber(int increment)
	{
		if (this.frequencyNumberIndex < this.currentFrequency.numbers.Length)
		{
			ExtensionMethods.IncrementCycle(ref this.currentFrequency.numbers[this.frequencyNumberIndex], increment, 0, 9);
		}
		this.RefreshFrequencyNumberText();
	}
	/// <summary>
	/// Applies host-sent state on clients: the digits first, then the index. The index is dropped
	/// when it falls outside the digit array.
	/// </summary>
	private void HandleFrequencyUpdateMessage(Message_Reciever_FrequencyUpdate msgFrequencyUpdate)
	{
		this.SetFrequencyNumbers(msgFrequencyUpdate.frequencyNumbers);
		this.SetFrequencyNumberIndex(msgFrequencyUpdate.frequencyIndex);
	}
	private void SetFrequencyNumberIndex(int number)
	{
		if (number < 0 || number >= this.currentFrequency.numbers.Length)
		{
			return;
		}
		this.frequencyNumberIndex = number;
	}
	/// <summary>
	/// Copies element by element into the existing array. Extra incoming digits are ignored and
	/// missing ones keep their old values, so [1,2] over [5,5,5] gives [1,2,5]. A null array
	/// changes nothing and skips the text refresh.
	/// </summary>
	private void SetFrequencyNumbers(int[] numbers)
	{
		if (numbers == null)
		{
			return;
		}
		for (int i = 0; i < this.currentFrequency.numbers.Length; i++)
		{
			if (i < numbers.Length)
			{
				this.currentFrequency.numbers[i] = numbers[i];
			}
		}
		this.RefreshFrequencyNumberText();
	}
	/// <summary>
	/// Slides only the arrow's x toward -0.3715 - 0.066 × index, at frequencyArrowSpeed per second.
	/// For example, index 2 targets -0.5035.
	/// </summary>
	private void RefreshFrequencyIndexArrow()
	{
		Vector3 b = new Vector3(-0.3715f - 0.066f * (float)this.frequencyNumberIndex, this.frequencyArrow.localPosition.y, this.frequencyArrow.localPosition.z);
		if (this.frequencyArrow.localPosition != b)
		{
			this.frequencyArrow.localPosition = Vector3.MoveTowards(this.frequencyArrow.localPosition, b, Time.deltaTime * this.frequencyArrowSpeed);
		}
	}
	/// <summary>
	/// Writes one digit per text mesh and stops at whichever array is shorter.
	/// </summary>
	private void RefreshFrequencyNumberText()
	{
		if (ExtensionMethods.ContainsItems((Array)this.frequencyTextNumbers))
		{
			for (int i = 0; i < this.currentFrequency.numbers.Length; i++)
			{
				if (i < this.frequencyTextNumbers.Length)
				{
					this.frequencyTextNumbers[i].text = this.currentFrequency.numbers[i].ToString();
				}
			}
		}
	}
	/// <summary>
	/// Returns the first preset that Equals currentFrequency, or null. AllFrequencies is read here
	/// without a null check, so it must be set before an active Update runs.
	/// </summary>
	private RecieverFrequency GetCurrentMatchingFrequency()
	{
		for (int i = 0; i < RecieverFrequency.AllFrequencies.Length; i++)
		{
			RecieverFrequency frequency = RecieverFrequency.AllFrequencies[i];
			if (frequency != null && frequency.Equals(this.currentFrequency))
			{
				return frequency;
			}
		}
		return null;
	}
	/// <summary>
	/// Saves the digits and the selected index together with the block. Restore reads battery and
	/// antenna data from the same record type.
	/// </summary>
	public override RGD Serialize_Save()
	{
		return new RGD_Reciever(RGDType.Block_Reciever, this, this.currentFrequency.numbers, this.frequencyNumberIndex);
	}
	/// <summary>
	/// Restores in this order: digits, then index, then battery charge and on state, then antennas.
	/// Each saved antenna is reconnected; -1 marks an empty socket, and missing blocks or blocks
	/// without an antenna are skipped.
	/// </summary>
	public void Restore(RGD_Reciever rgdReciever)
	{
		if (rgdReciever.frequencyNumbers != null)
		{
			this.SetFrequencyNumbers(rgdReciever.frequencyNumbers);
		}
		this.SetFrequencyNumberIndex(rgdReciever.frequencyNumberIndex);
		if (rgdReciever.rgdBattery != null)
		{
			rgdReciever.rgdBattery.RestoreBattery(this.battery);
		}
		this.battery.On = rgdReciever.batteryOn;
		if (rgdReciever.antennaBlockIndexes != null)
		{
			for (int i = 0; i < rgdReciever.antennaBlockIndexes.Length; i++)
			{
				int num = rgdReciever.antennaBlockIndexes[i];
				if (num != -1)
				{
					Block blockByObjectIndex = BlockCreator.GetBlockByObjectIndex((uint)num);
					if (blockByObjectIndex != null)
					{
						Reciever_Antenna component = blockByObjectIndex.GetComponent<Reciever_Antenna>();
						if (component != null)
						{
							component.ConnectToReciever(this);
						}
					}
				}
			}
		}
	}
	/// <summary>
	/// Called only from host code paths. It sends the full digit array and the index, so clients
	/// overwrite their state rather than replay button steps.
	/// </summary>
	private void SendFrequencyUpdateMessage()
	{
		this.network.RPC(new Message_Reciever_FrequencyUpdate(Messages.Reciever_FrequencyUpdate, this.network.NetworkIDManager, this.ObjectIndex, this.currentFrequency.numbers, this.frequencyNumberIndex), Target.Other, EP2PSend.k_EP2PSendReliable, NetworkChannel.Channel_Game);
	}
	/// <summary>
	/// Routes network messages for this block. Unknown types and button indexes outside 0 to 2
	/// return false. An antenna connect returns whether the antenna was found and connected, and
	/// all four battery message types go to the battery.
	/// </summary>
	public override bool Deserialize(Message_NetworkBehaviour msg, CSteamID remoteID)
	{
		Messages type = msg.Type;
		switch (type)
		{
			case Messages.Reciever_Antenna_Connect:
				{
					Message_Reciever_Antenna message_Reciever_Antenna = msg as Message_Reciever_Antenna;
					Reciever_Antenna antennaFromBlockIndex = this.GetAntennaFromBlockIndex(message_Reciever_Antenna.antennaBlockIndex);
					return antennaFromBlockIndex != null && antennaFromBlockIndex.ConnectToReciever(this);
				}
			case Messages.InteractableButtonPress:
				switch ((msg as Message_InteractableButtonPress).buttonIndex)
				{
					case 0:
						this.ButtonCyclePressed();
						break;
					case 1:
						this.ButtonUpPress();
						break;
					case 2:
						this.ButtonDownPress();
						break;
					default:
						return false;
				}
				return true;
			case Messages.Reciever_FrequencyUpdate:
				{
					Message_Reciever_FrequencyUpdate msgFrequencyUpdate = msg as Message_Reciever_FrequencyUpdate;
					this.HandleFrequencyUpdateMessage(msgFrequencyUpdate);
					return false;
				}
			case Messages.Battery_Insert:
			case Messages.Battery_Take:
			case Messages.Battery_Update:
			case Messages.Battery_OnOff:
				return this.battery.OnBatteryMessage(msg);
			default:
				return false;
		}
	}

	/// <summary>
	/// Holds the digits being dialled and the chunk point type that Update copies from a matching
	/// preset.
	/// </summary>
	[SerializeField] private RecieverFrequency currentFrequency;
	public Raft_Network network;
	public CanvasHelper canvas;
	public bool hasSignal;
	/// <summary>
	/// One slot per socket, sized in Awake. Null marks an empty socket, and socket i pairs with
	/// antennaPanels[i].
	/// </summary>
	public Reciever_Antenna[] antennas;
	public Battery battery;
	[SerializeField]
	private Reciever_Dot dotPrefab;
	[SerializeField]
	private List<ChunkPointType> typesToDisplay = new List<ChunkPointType>();
	/// <summary>
	/// Allowed antenna-to-receiver distance: below minValue marks an antenna too close, above
	/// maxValue too far.
	/// </summary>
	[SerializeField]
	private Interval_Float requiredAntennaDistance;
	[SerializeField]
	private int antennasRequired;
	[SerializeField]
	private float minDistanceBetweenAntennas = 0.5f;
	[SerializeField]
	private BlockButton button_Cycle;
	[SerializeField]
	private BlockButton button_Up;
	[SerializeField]
	private BlockButton button_Down;
	[SerializeField]
	private AntennaPanel[] antennaPanels;
	public Transform[] sockets;
	[SerializeField]
	private GameObject altitudeSection;
	[SerializeField]
	private GameObject canvasSection;
	[SerializeField]
	private GameObject antennaSection;
	[SerializeField]
	private GameObject radarSection;
	[SerializeField]
	private GameObject noFrequencySection;
	[SerializeField]
	private GameObject updateRequirecSection;
	[SerializeField]
	private GameObject numberSection;
	/// <summary>
	/// Points farther than this are hidden unless they are frequency points.
	/// </summary>
	[SerializeField]
	private float radarNoticePointLength = 50f;
	/// <summary>
	/// Distance that maps to the radar edge; dots for points farther away are clamped there.
	/// </summary>
	[SerializeField]
	private float radarLength = 50f;
	/// <summary>
	/// Full width of the radar UI; half of it is the largest dot offset.
	/// </summary>
	[SerializeField]
	private float radarUIWidth = 270f;
	[SerializeField]
	private GameObject lightGreen;
	[SerializeField]
	private GameObject lightRed;
	[SerializeField]
	private GameObject lightOff;
	[SerializeField]
	private RectTransform dotParent;
	[SerializeField]
	private Slider batterySlider;
	[SerializeField]
	private TextMeshPro[] frequencyTextNumbers;
	[SerializeField]
	private Transform frequencyArrow;
	[SerializeField]
	private float frequencyArrowSpeed = 5f;
	[SerializeField]
	private Animator buttonUpAnimator;
	[SerializeField]
	private Animator buttonDownAnimator;
	[SerializeField]
	private Animator leverAnimator;
	[SerializeField]
	[EventRef]
	private string eventRef_radarOn;
	[SerializeField]
	[EventRef]
	private string eventRef_radarOff;
	[SerializeField]
	[EventRef]
	private string eventRef_radarJingle;
	[EventRefAttribute]
	[SerializeField]
	private string eventRef_radarSearch;
	[EventRefAttribute]
	[SerializeField]
	private string eventRef_radarBip;
	[SerializeField]
	[EventRef]
	private string eventRef_radarButton;
	[SerializeField]
	[EventRef]
	private string eventRef_radarLever;
	[SerializeField]
	private StudioEventEmitter eventEmitter_batteryHum;
	private ChunkManager chunkManager;
	/// <summary>
	/// Pool of dot objects reused across frames by UpdateRadarPointsFromChunkManager.
	/// </summary>
	private List<Reciever_Dot> radarPoints = new List<Reciever_Dot>();
	private bool addNoteBookNoteOnActivation = true;
	private bool hasBeenPlaced;
	/// <summary>
	/// Recomputed each Update. It gates digit changes, the search and blip sounds, and the radar
	/// refresh.
	/// </summary>
	private bool active;
	/// <summary>
	/// Signal state from the previous frame, used to detect the moment signal appears for the
	/// jingle.
	/// </summary>
	private bool prevHasSignal;
	private bool isCurrentlyShowingRadarDot;
	/// <summary>
	/// Position of the digit that the up and down buttons change.
	/// </summary>
	private int frequencyNumberIndex;
	/// <summary>
	/// Every placed receiver. Entries are added on placement and removed on destroy, and the list
	/// is cleared at scene begin.
	/// </summary>
	public static List<Reciever> AllRecievers = new List<Reciever>();
}

/// <summary>
/// Bundles a restore record for each non-null receiver, so that another peer can apply them to its
/// matching blocks.
/// </summary>
[Serializable]
public class Message_Reciever_Create : Message_NetworkBehaviour
{
	public Message_Reciever_Create(Messages type, MonoBehaviour_Network behaviour, Reciever[] recievers) : base(type, behaviour)
	{
		if (recievers != null)
		{
			List<RGD_Reciever> list = new List<RGD_Reciever>();
			for (int i = 0; i < recievers.Length; i++)
			{
				Reciever reciever = recievers[i];
				if (reciever != null)
				{
					list.Add(new RGD_Reciever(RGDType.None, reciever, reciever.CurrentFrequency.numbers, reciever.FrequencyNumberIndex));
				}
			}
			this.rgdRecievers = list.ToArray();
		}
	}
	/// <summary>
	/// Does nothing if either array is null or empty. Matches each record to a receiver by object
	/// index and restores it through the RestoreLate coroutine, started on coroutineHolder with an
	/// argument of 1f. Records with no matching receiver are skipped.
	/// </summary>
	public void RestoreRecievers(Reciever[] recievers, MonoBehaviour coroutineHolder)
	{
		if (recievers == null || !ExtensionMethods.ContainsItems((Array)recievers))
		{
			return;
		}
		if (this.rgdRecievers == null || !ExtensionMethods.ContainsItems((Array)this.rgdRecievers))
		{
			return;
		}
		for (int i = 0; i < this.rgdRecievers.Length; i++)
		{
			RGD_Reciever rgd_Reciever = this.rgdRecievers[i];
			for (int j = 0; j < recievers.Length; j++)
			{
				Reciever reciever = recievers[j];
				if (rgd_Reciever.recieverObjectIndex == reciever.ObjectIndex)
				{
					coroutineHolder.StartCoroutine(rgd_Reciever.RestoreLate(1f, reciever));
					break;
				}
			}
		}
	}
	public RGD_Reciever[] rgdRecievers;
}

/// <summary>
/// Names an antenna block by object index. Reciever.Deserialize looks up that block and connects
/// its antenna.
/// </summary>
[Serializable]
public class Message_Reciever_Antenna : Message_NetworkBehaviour_ID
{
	public Message_Reciever_Antenna(Messages type, MonoBehaviour_Network behaviour, uint networkID_ObjectIndex, uint antennaBlockIndex) : base(type, behaviour, networkID_ObjectIndex)
	{
		this.antennaBlockIndex = antennaBlockIndex;
	}
	public uint antennaBlockIndex;
}

/// <summary>
/// Carries the host's full digit array and selected index, which clients copy in
/// HandleFrequencyUpdateMessage.
/// </summary>
[Serializable]
public class Message_Reciever_FrequencyUpdate : Message_NetworkBehaviour_ID
{
	public Message_Reciever_FrequencyUpdate(Messages type, MonoBehaviour_Network behaviour, uint networkID_ObjectIndex, int[] frequencyNumbers, int frequencyIndex) : base(type, behaviour, networkID_ObjectIndex)
	{
		this.frequencyNumbers = frequencyNumbers;
		this.frequencyIndex = frequencyIndex;
	}
	public int[] frequencyNumbers;
	public int frequencyIndex;
}
