/*
 * Drives a placeable radio that plays either a general radio-on sound or a cassette track, and
 * keeps its on/off state, cassette and playback position in step between host and clients. Player
 * interaction goes through OnIsRayed and HandleTurningOnAndOff, which send a toggle message, and
 * Deserialize applies incoming toggle and cassette-button messages. ToggleRadio, TurnOnRadio and
 * TurnOffRadio switch audio and animation, and UpdateRadiomesh then sets the emission keyword.
 * CassetteConnection entries map each cassette index to its item, mesh, material and emitter, and
 * keep the last saved timeline position, which save data and RestoreRadio carry across sessions.
 */
using System;
using UnityEngine;

public class RadioPlayer : MonoBehaviour_ID_Network, IRaycastable
{
	public bool HasCassette
	{
		get
		{
			// Index 0 means an empty slot, and any positive index counts as a loaded cassette.
			return this.CassetteIndex > 0;
		}
	}

	public int CassetteIndex
	{
		get
		{
			return this.cassetteIndex;
		}
		private set
		{
			// The setter also feeds the radio-on emitter's "casette" parameter, so the index must
			// be changed through the property to keep that audio parameter in step.
			this.cassetteIndex = value;
			if (this.cassetteIndex > 0)
			{
				this.eventEmitter_radioOn.SetParameter("casette", 6f);
				return;
			}
			this.eventEmitter_radioOn.SetParameter("casette", 0f);
		}
	}

	public void Start()
	{
		if (RadioPlayer.radioStation == null)
		{
			RadioPlayer.radioStation = ComponentManager<RadioStation>.Value;
		}
	}

	protected override void OnDestroy()
	{
		base.OnDestroy();
		// Only a placed radio has a registered network ID and may be playing audio, so unplaced
		// copies skip the shutdown and the removal.
		if (this.isPlaced)
		{
			this.TurnOffRadio();
			NetworkIDManager.RemoveNetworkID(this);
		}
	}

	public void RestoreRadio(RGD_RadioPlayer rgdRadio)
	{
		// The on state is stored first but applied later by CheckRestoreActivation. By then the
		// cassette and its timeline position are in place, so TurnOnRadio resumes from the
		// restored point.
		this.radioIsOn = rgdRadio.onState;
		this.CassetteIndex = rgdRadio.cassetteIndex;
		if (this.CassetteIndex > 0)
		{
			RadioPlayer.CassetteConnection cassetConnectionIndexFromItem = this.GetCassetConnectionIndexFromItem(this.GetItemFromCassetIndex(this.CassetteIndex));
			if (cassetConnectionIndexFromItem != null)
			{
				if (this.cassetteMeshFilter != null)
				{
					this.cassetteMeshFilter.sharedMesh = cassetConnectionIndexFromItem.casetteMesh;
					this.cassetteMeshRenderer.sharedMaterial = cassetConnectionIndexFromItem.material;
				}
				// Both the stored position and the live emitter are set, because TurnOnRadio later
				// reapplies the stored value through SetEmitterToCurrentTimeline.
				cassetConnectionIndexFromItem.timelinePosition = rgdRadio.timelinePosition;
				cassetConnectionIndexFromItem.cassetteEmitter.instance.setTimelinePosition(cassetConnectionIndexFromItem.timelinePosition);
			}
			this.animator?.SetTrigger("InsertCassette");
		}
		else
		{
			this.animator?.SetTrigger("TakeCassette");
		}
		this.CheckRestoreActivation();
		this.UpdateRadiomesh();
	}

	public void CheckRestoreActivation()
	{
		if (this.radioIsOn)
		{
			this.TurnOnRadio();
			return;
		}
		this.TurnOffRadio();
	}

	public void ToggleRadio()
	{
		this.radioIsOn = !this.radioIsOn;
		if (this.radioIsOn)
		{
			this.TurnOnRadio();
		}
		else
		{
			this.TurnOffRadio();
		}
		this.UpdateRadiomesh();
	}

	public void TurnOnRadio()
	{
		// With no cassette the plain radio-on emitter plays. Otherwise the matching cassette
		// emitter starts and jumps to its saved position. An unknown cassette index plays nothing
		// but still sets the animator to on.
		if (this.CassetteIndex == 0)
		{
			this.eventEmitter_radioOn.Play();
		}
		else
		{
			RadioPlayer.CassetteConnection cassetConnectionIndexFromIndex = this.GetCassetConnectionIndexFromIndex(this.CassetteIndex);
			if (cassetConnectionIndexFromIndex != null)
			{
				cassetConnectionIndexFromIndex.cassetteEmitter.Play();
				cassetConnectionIndexFromIndex.SetEmitterToCurrentTimeline();
			}
		}
		this.animator.SetBool("On", true);
	}

	public void TurnOffRadio()
	{
		this.animator.SetBool("On", false);
		this.eventEmitter_radioOn.TriggerQue();
		foreach (RadioPlayer.CassetteConnection cassetteConnection in this.cassetteConnections)
		{
			if (cassetteConnection != null)
			{
				// Only the host reads the live position, and only for the loaded cassette, before
				// all cassette emitters are stopped. Clients keep the position they last received.
				if (Raft_Network.IsHost && this.CassetteIndex == cassetteConnection.cassetteIndex)
				{
					cassetteConnection.SaveTimelinePosition();
				}
				cassetteConnection.cassetteEmitter.Stop();
			}
		}
	}

	public void OnIsRayed()
	{
		// Radios that have not been placed ignore interaction.
		if (!this.isPlaced)
		{
			return;
		}
		if (RadioPlayer.localPlayer == null)
		{
			RadioPlayer.localPlayer = ComponentManager<Network_Player>.Value;
		}
		this.HandleTurningOnAndOff();
	}

	public void OnRayEnter()
	{
	}

	public void OnRayExit()
	{
		if (this.displayText != null)
		{
			this.displayText.HideDisplayTexts();
		}
	}

	private void HandleTurningOnAndOff()
	{
		if (this.radioIsOn)
		{
			this.displayText.ShowText(Helper.GetTerm("Game/TurnOff", false), MyInput.Keybinds["Interact"].MainKey, 0, 0, true);
		}
		else
		{
			this.displayText.ShowText(Helper.GetTerm("Game/TurnOn", false), MyInput.Keybinds["Interact"].MainKey, 0, 0, true);
		}
		if (MyInput.GetButtonDown("Interact"))
		{
			// Clients always send 0. The host sends its stored position for the loaded cassette so
			// that receivers can resume where the host is.
			int timelinePosition = 0;
			if (Raft_Network.IsHost)
			{
				RadioPlayer.CassetteConnection cassetConnectionIndexFromIndex = this.GetCassetConnectionIndexFromIndex(this.CassetteIndex);
				if (cassetConnectionIndexFromIndex != null)
				{
					timelinePosition = cassetConnectionIndexFromIndex.timelinePosition;
				}
			}
			Message_RadioPlayer_Toggle message_RadioPlayer_Toggle = new Message_RadioPlayer_Toggle(Messages.Radio_Toggle, RadioPlayer.localPlayer.Network.NetworkIDManager, this.ObjectIndex, timelinePosition);
			// The host toggles at once and notifies the other peers. A client only sends the
			// request, and it toggles only when it handles a Radio_Toggle in Deserialize.
			if (Raft_Network.IsHost)
			{
				RadioPlayer.localPlayer.Network.RPC(message_RadioPlayer_Toggle, Target.Other, Steamworks.EP2PSend.k_EP2PSendReliable, NetworkChannel.Channel_Game);
				this.ToggleRadio();
			}
			else
			{
				RadioPlayer.localPlayer.SendP2P(message_RadioPlayer_Toggle, Steamworks.EP2PSend.k_EP2PSendReliable, NetworkChannel.Channel_Game);
			}
			this.displayText.HideDisplayTexts();
		}
	}

	private void UpdateRadiomesh()
	{
		if (this.radioIsOn)
		{
			this.renderer.material.EnableKeyword("_EMISSION");
			return;
		}
		this.renderer.material.DisableKeyword("_EMISSION");
	}

	private void OnBlockPlaced()
	{
		this.isPlaced = true;
		RadioPlayer.localPlayer = ComponentManager<Network_Player>.Value;
		this.displayText = ComponentManager<DisplayTextManager>.Value;
		NetworkIDManager.AddNetworkID(this);
		// Placement registers the network ID and then flips the serialized on state through
		// ToggleRadio, which refreshes the emission again.
		this.UpdateRadiomesh();
		this.ToggleRadio();
	}

	/// <summary>
	/// Returns false when a cassette is already loaded or the index has no connection. Only the
	/// local player loses the item and plays the animation, while remote peers just update the
	/// radio. A new cassette always starts at position 0, and it replaces the radio-on sound if the
	/// radio is on.
	/// </summary>
	private bool InsertCassette(Network_Player interactingPlayer, int cassetteIndex)
	{
		if (this.HasCassette)
		{
			return false;
		}
		RadioPlayer.CassetteConnection cassetConnectionIndexFromIndex = this.GetCassetConnectionIndexFromIndex(cassetteIndex);
		if (cassetConnectionIndexFromIndex == null)
		{
			return false;
		}
		if (interactingPlayer.IsLocalPlayer)
		{
			interactingPlayer.Animator.SetAnimation(PlayerAnimation.Trigger_Plant, false);
			interactingPlayer.Inventory.RemoveItem(cassetConnectionIndexFromIndex.itemBase.UniqueName, 1);
		}
		this.CassetteIndex = cassetConnectionIndexFromIndex.cassetteIndex;
		if (this.cassetteMeshFilter != null)
		{
			this.cassetteMeshFilter.sharedMesh = cassetConnectionIndexFromIndex.casetteMesh;
			this.cassetteMeshRenderer.sharedMaterial = cassetConnectionIndexFromIndex.material;
		}
		if (this.radioIsOn)
		{
			this.eventEmitter_radioOn.TriggerQue();
			cassetConnectionIndexFromIndex.cassetteEmitter.Play();
		}
		cassetConnectionIndexFromIndex.timelinePosition = 0;
		cassetConnectionIndexFromIndex.cassetteEmitter.instance.setTimelinePosition(0);
		this.animator?.SetTrigger("InsertCassette");
		return true;
	}

	/// <summary>
	/// Returns false when the radio is empty or the loaded index maps to no item. Otherwise it
	/// stops the cassette, brings back the radio-on sound if the radio is on, gives the item to the
	/// local player and resets the index to 0.
	/// </summary>
	private bool TakeCassette(Network_Player interactingPlayer)
	{
		if (!this.HasCassette)
		{
			return false;
		}
		Item_Base itemFromCassetIndex = this.GetItemFromCassetIndex(this.CassetteIndex);
		if (itemFromCassetIndex != null)
		{
			RadioPlayer.CassetteConnection cassetConnectionIndexFromItem = this.GetCassetConnectionIndexFromItem(itemFromCassetIndex);
			if (this.radioIsOn)
			{
				this.eventEmitter_radioOn.Play();
			}
			if (cassetConnectionIndexFromItem != null)
			{
				cassetConnectionIndexFromItem.cassetteEmitter.Stop();
			}
			if (interactingPlayer.IsLocalPlayer)
			{
				interactingPlayer.Animator.SetAnimation(PlayerAnimation.Trigger_GrabItem, false);
				interactingPlayer.Inventory.AddItem(itemFromCassetIndex.UniqueName, 1);
			}
			this.CassetteIndex = 0;
			this.animator?.SetTrigger("TakeCassette");
			return true;
		}
		return false;
	}

	/// <summary>
	/// Linear search that returns the first connection with that index, or null when none matches.
	/// The lookups below follow the same first-match rule.
	/// </summary>
	public Item_Base GetItemFromCassetIndex(int cassetteIndex)
	{
		RadioPlayer.CassetteConnection[] array = this.cassetteConnections;
		for (int i = 0; i < array.Length; i++)
		{
			RadioPlayer.CassetteConnection cassetteConnection = array[i];
			if (cassetteConnection.cassetteIndex == cassetteIndex)
			{
				return cassetteConnection.itemBase;
			}
		}
		return null;
	}

	public RadioPlayer.CassetteConnection GetCassetConnectionIndexFromIndex(int cassetteIndex)
	{
		RadioPlayer.CassetteConnection[] array = this.cassetteConnections;
		for (int i = 0; i < array.Length; i++)
		{
			RadioPlayer.CassetteConnection cassetteConnection = array[i];
			if (cassetteConnection.cassetteIndex == cassetteIndex)
			{
				return cassetteConnection;
			}
		}
		return null;
	}

	/// <summary>
	/// Matches by the item's UniqueIndex, not by reference. A null item yields null.
	/// </summary>
	public RadioPlayer.CassetteConnection GetCassetConnectionIndexFromItem(Item_Base item)
	{
		if (item == null)
		{
			return null;
		}
		RadioPlayer.CassetteConnection[] array = this.cassetteConnections;
		for (int i = 0; i < array.Length; i++)
		{
			RadioPlayer.CassetteConnection cassetteConnection = array[i];
			if (cassetteConnection.itemBase.UniqueIndex == item.UniqueIndex)
			{
				return cassetteConnection;
			}
		}
		return null;
	}

	public bool IsItemACassette(Item_Base item)
	{
		return this.GetCassetConnectionIndexFromItem(item) != null;
	}

	public override RGD Serialize_Save()
	{
		// Only placed radios write their radio state; otherwise the base save data is used.
		if (this.isPlaced)
		{
			return new RGD_Block_Radio(RGDType.Block_Radio, base.GetComponent<Block>(), this);
		}
		return base.Serialize_Save();
	}

	public RGD_RadioPlayer GetRGDRadioPlayer()
	{
		RGD_RadioPlayer rgd_RadioPlayer = new RGD_RadioPlayer();
		rgd_RadioPlayer.onState = this.radioIsOn;
		rgd_RadioPlayer.cassetteIndex = this.CassetteIndex;
		rgd_RadioPlayer.objectIndex = this.ObjectIndex;
		RadioPlayer.CassetteConnection cassetConnectionIndexFromIndex = this.GetCassetConnectionIndexFromIndex(this.CassetteIndex);
		// timelinePosition keeps its default when no connection has the current cassette index.
		if (cassetConnectionIndexFromIndex != null)
		{
			rgd_RadioPlayer.timelinePosition = cassetConnectionIndexFromIndex.GetTimelinePosition();
		}
		return rgd_RadioPlayer;
	}

	public override bool Deserialize(Message_NetworkBehaviour msg, Steamworks.CSteamID remoteID)
	{
		Messages type = msg.Type;
		if (type != Messages.Radio_Toggle)
		{
			if (type != Messages.InteractableButtonPress)
			{
				return base.Deserialize(msg, remoteID);
			}
			Message_InteractableButtonPress_Integer message_InteractableButtonPress_Integer = msg as Message_InteractableButtonPress_Integer;
			Network_Player playerFromID = RadioPlayer.localPlayer.Network.GetPlayerFromID(message_InteractableButtonPress_Integer.SteamID);
			this.cassetteButton.PlayButtonFeedback(message_InteractableButtonPress_Integer.success);
			// Taking the loaded cassette is tried first. If the radio was empty or taking failed,
			// the code falls through to inserting the message's cassette index, which fails while
			// a cassette is still loaded. An unknown sender returns false after the button
			// feedback has already played.
			return !(playerFromID == null) && ((this.HasCassette && this.TakeCassette(playerFromID)) || this.InsertCassette(playerFromID, message_InteractableButtonPress_Integer.integer));
		}
		else
		{
			Message_RadioPlayer_Toggle message_RadioPlayer_Toggle = msg as Message_RadioPlayer_Toggle;
			RadioPlayer.CassetteConnection cassetConnectionIndexFromIndex = this.GetCassetConnectionIndexFromIndex(this.CassetteIndex);
			// A client adopts the sent position before toggling, so TurnOnRadio resumes from it.
			// The host instead writes its own current position back into the message after
			// toggling.
			if (!Raft_Network.IsHost && cassetConnectionIndexFromIndex != null)
			{
				cassetConnectionIndexFromIndex.cassetteEmitter.instance.setTimelinePosition(message_RadioPlayer_Toggle.timelinePosition);
				cassetConnectionIndexFromIndex.timelinePosition = message_RadioPlayer_Toggle.timelinePosition;
			}
			this.ToggleRadio();
			if (Raft_Network.IsHost && cassetConnectionIndexFromIndex != null)
			{
				message_RadioPlayer_Toggle.timelinePosition = cassetConnectionIndexFromIndex.GetTimelinePosition();
			}
			return true;
		}
	}

	[SerializeField]
	private MeshRenderer renderer;

	[SerializeField]
	private MeshFilter cassetteMeshFilter;

	[SerializeField]
	private MeshRenderer cassetteMeshRenderer;

	[SerializeField]
	private Animator animator;

	[SerializeField]
	private RadioPlayer.CassetteConnection[] cassetteConnections;

	[SerializeField]
	private bool radioIsOn;

	[SerializeField]
	private int cassetteIndex;

	[SerializeField]
	private InteractableButton_Networked cassetteButton;

	[SerializeField]
	private FMODUnity.StudioEventEmitter eventEmitter_radioOn;

	/// <summary>
	/// Static, so it is shared by every radio.
	/// </summary>
	private static RadioStation radioStation;

	/// <summary>
	/// Shared by every radio. It is filled from ComponentManager on placement or on first
	/// interaction.
	/// </summary>
	private static Network_Player localPlayer;

	private DisplayTextManager displayText;

	/// <summary>
	/// Set by OnBlockPlaced. It gates interaction, the shutdown on destroy and what Serialize_Save
	/// writes.
	/// </summary>
	private bool isPlaced;

	[global::System.Serializable]
	public class CassetteConnection
	{
		public void SetEmitterToCurrentTimeline()
		{
			if (this.cassetteEmitter != null)
			{
				this.cassetteEmitter.instance.setTimelinePosition(this.timelinePosition);
			}
		}

		/// <summary>
		/// On the host, a playing or starting emitter is queried directly, with the stored value as
		/// the fallback when FMOD reports 0. Stopped, stopping and sustaining emitters return the
		/// stored value. Clients never query FMOD and always return the stored value.
		/// </summary>
		public int GetTimelinePosition()
		{
			int result = 0;
			if (Raft_Network.IsHost)
			{
				FMOD.Studio.PLAYBACK_STATE playback_STATE;
				this.cassetteEmitter.instance.getPlaybackState(out playback_STATE);
				switch (playback_STATE)
				{
				case FMOD.Studio.PLAYBACK_STATE.PLAYING:
				case FMOD.Studio.PLAYBACK_STATE.STARTING:
					this.cassetteEmitter.instance.getTimelinePosition(out result);
					if (result == 0)
					{
						result = this.timelinePosition;
					}
					break;
				case FMOD.Studio.PLAYBACK_STATE.SUSTAINING:
				case FMOD.Studio.PLAYBACK_STATE.STOPPED:
				case FMOD.Studio.PLAYBACK_STATE.STOPPING:
					result = this.timelinePosition;
					break;
				}
			}
			else
			{
				result = this.timelinePosition;
			}
			return result;
		}

		/// <summary>
		/// The host calls this in TurnOffRadio so the position survives the emitter being stopped.
		/// </summary>
		public void SaveTimelinePosition()
		{
			int timelinePosition = this.GetTimelinePosition();
			this.timelinePosition = timelinePosition;
		}

		public int cassetteIndex;

		public Item_Base itemBase;

		public Mesh casetteMesh;

		public Material material;

		public FMODUnity.StudioEventEmitter cassetteEmitter;

		/// <summary>
		/// FMOD timeline position in milliseconds, used when resuming, saving and syncing peers.
		/// </summary>
		public int timelinePosition;
	}
}
