/*
 * Central audio controller that owns the pause and underwater snapshots, the ocean and music
 * emitters, region-driven ambient layers, programmer sounds and UI one-shots. A static flag keeps
 * one instance alive across scenes. Start creates the snapshot instances, and OnDestroy stops and
 * releases them. Scene events toggle ocean audio, ambient audio and the region subscription, and
 * OnRegionChanged turns each ambient layer on or off by the sound types of the current subregions.
 * Networked one-shots go through the host, which plays them and relays them to the other peers.
 */
using System;
using System.Runtime.InteropServices;
using System.Collections.Generic;
using AOT;
using FMOD.Studio;
using FMODUnity;
using FMOD;
using UnityEngine;
using UnityEngine.Rendering;
using Steamworks;

public class SoundManager : MonoBehaviour_ID_Network, SceneEventInterface
{
	[FMODUnity.EventRef]
	[SerializeField]
	private string eventRef_Underwater = string.Empty;

	[FMODUnity.EventRef]
	[SerializeField]
	private string eventRef_Pause = string.Empty;

	[SerializeField]
	private StudioEventEmitter eventEmitter_Ocean;

	[SerializeField]
	public StudioEventEmitter eventEmitter_Music;

	[SerializeField]
	public StudioEventEmitter eventEmitter_BossMusic;
	
	[SerializeField]
	public StudioEventEmitter eventEmitter_CutsceneMusic;

	[SerializeField]
	private StudioEventEmitter eventEmitter_PlayerUnderWater;

	[SerializeField]
	private StudioEventEmitterSustain_Ambient[] ambientSounds;

	[SerializeField]
	private SoundManagerSnaphshot_Ambient[] ambientSnapshots;
	
	[FMODUnity.EventRef]
	[SerializeField]
	private string eventRef_BlockBreak = string.Empty;

	[FMODUnity.EventRef]
	[SerializeField]
	private string eventRef_UI_Click = string.Empty;

	[FMODUnity.EventRef]
	[SerializeField]
	private string eventRef_UI_Click_Fail = string.Empty;

	[FMODUnity.EventRef]
	[SerializeField]
	private string eventRef_UI_Hightlight = string.Empty;

	[FMODUnity.EventRef]
	[SerializeField]
	private string eventRef_UI_MoveItem = string.Empty;

	[FMODUnity.EventRef]
	[SerializeField]
	private string eventRef_UI_Drop = string.Empty;

	[FMODUnity.EventRef]
	[SerializeField]
	private string eventRef_UI_OpenMenu = string.Empty;

	private FMOD.Studio.EventInstance eventInstance_snapshot_UnderWater;

	private FMOD.Studio.EventInstance eventInstance_snapshot_Pause;

	/// <summary>
	/// Shared by all instances, so any SoundManager created after the first destroys itself in
	/// Awake.
	/// </summary>
	private static bool initialized;
	/// <summary>
	/// Kept in a static field so the delegate handed to native FMOD stays referenced for as long as
	/// events can call it. It is assigned in Awake, so PlayProgrammerSound relies on Awake having
	/// run first.
	/// </summary>
	private static FMOD.Studio.EVENT_CALLBACK dialogueCallback;

	/// <summary>
	/// Records whether the underwater snapshot and emitter are on, so HandleUnderWaterFilter starts
	/// or stops them only when submersion changes.
	/// </summary>
	private bool underwaterFilter;

	private Network_Player player;
	private Raft_Network network;

	/// <summary>
	/// On quit, ambient emitters stop at once, ambient snapshots fade, ocean parameters reset to
	/// zero and the pause snapshot starts. Joining starts the ocean and fades the pause snapshot
	/// out. The region handler is added on join and removed on quit, so repeated join and quit
	/// pairs do not stack handlers.
	/// </summary>
	public void OnSceneEvent(SceneEvent sceneEvent)
	{
		if (sceneEvent == SceneEvent.QuitToMainMenu)
		{
			foreach (StudioEventEmitterSustain_Ambient temp in ambientSounds)
			{
				temp.StopHard();
			}

			foreach(SoundManagerSnaphshot_Ambient temp in ambientSnapshots)
			{
				temp.snapShot.stop(FMOD.Studio.STOP_MODE.ALLOWFADEOUT);
			}

			SetOceanRoughness(0.0f);
			SetOceanPlayerHeight(0.0f);

			eventInstance_snapshot_Pause.start();
			RegionManager.OnRegionUpdate -= OnRegionChanged;
		}
		else if (sceneEvent == SceneEvent.JoinGame)
		{
			eventEmitter_Ocean.Play();

			eventInstance_snapshot_Pause.stop(FMOD.Studio.STOP_MODE.ALLOWFADEOUT);

			RegionManager.OnRegionUpdate += OnRegionChanged;
		}
	}

	/// <summary>
	/// Collects the unique sound types of all current subregions that have a sound component, then
	/// syncs each ambient snapshot and emitter against that set. With no subregions the set is
	/// empty, so every playing snapshot fades out and every ambient emitter gets Stop.
	/// </summary>
	private void OnRegionChanged()
	{

		List<Subregion> subRegions = RegionManager.CurrentSubregions;
		List<SubregionComponent_SoundType> foundsoundtypes = new List<SubregionComponent_SoundType>();
		SubregionComponent_Sound subComponent;
		if (subRegions.ContainsItems())
		{
			foreach (Subregion subregion in RegionManager.CurrentSubregions)
			{
				subComponent = subregion.GetSubRegionComponent<SubregionComponent_Sound>();
				if (subComponent != null)
					foundsoundtypes.AddRangeUniqueOnly(subComponent.soundTypes);
			}

		}

		FMOD.Studio.PLAYBACK_STATE state;

		foreach (SoundManagerSnaphshot_Ambient temp in ambientSnapshots)
		{
			temp.snapShot.getPlaybackState(out state);
			// A snapshot is started only from STOPPED and stopped only from PLAYING, so
			// transitional states such as STARTING or STOPPING are left alone.
			if (foundsoundtypes.Contains(temp.soundType))
			{
				if (state == FMOD.Studio.PLAYBACK_STATE.STOPPED)
					temp.snapShot.start();
			}
			else if (state == FMOD.Studio.PLAYBACK_STATE.PLAYING)
			{
				temp.snapShot.stop(FMOD.Studio.STOP_MODE.ALLOWFADEOUT);
			}
		}

		foreach (StudioEventEmitterSustain_Ambient temp in ambientSounds)
		{
			// Roughness is pushed to every ambient emitter, including ones that are about to be
			// stopped.
			temp.eventEmitter.SetParameter("roughness", WaterRoughnessManager.Roughness);
			if (foundsoundtypes.Contains(temp.soundType))
			{
				temp.Play();
			}
			else
			{
				temp.Stop();
			}
		}
	}

	private void Awake()
	{
		// A duplicate destroys its own game object and returns before registering anything, so the
		// first instance stays the one in ComponentManager.
		if (initialized)
		{
			GameObject.Destroy(base.gameObject);
			return;
		}
		initialized = true;
		DontDestroyOnLoadManager.AddGameObject(base.gameObject);
		ComponentManager<SoundManager>.Value = this;

		CanvasHelper.MenuOpenEvent += OnMenuOpen;
		CanvasHelper.MenuCloseEvent += OnMenuClose;

		dialogueCallback = new FMOD.Studio.EVENT_CALLBACK(DialogueEventCallback);
	}

	private void Start()
	{
		network = ComponentManager<Raft_Network>.Value;
		// These snapshot instances are only created here; menu, scene and submersion logic start
		// them later.
		eventInstance_snapshot_UnderWater = RuntimeManager.CreateInstance(eventRef_Underwater);
		eventInstance_snapshot_Pause = RuntimeManager.CreateInstance(eventRef_Pause);

		foreach(SoundManagerSnaphshot_Ambient temp in ambientSnapshots)
			temp.Initialize();

		if (eventEmitter_Music != null)
		{
			eventEmitter_Music.Play();
		}
		else
			Debug.Log("No music event emitter to run Play() on");


		// Loads every SO_VoiceData under the SO_Dialogue resources path and refreshes its voice
		// line durations, skipping null entries.
		SO_VoiceData[] data = Resources.LoadAll<SO_VoiceData>("SO_Dialogue");
        if (data != null)
        {
            for (int i = 0; i < data.Length; i++)
			{
				var dialogue = data[i];
                if (dialogue == null) continue;
                dialogue.RefreshVoicelineDurations();
			}
        }
	}

	protected override void OnDestroy()
	{
		base.OnDestroy();

		underwaterFilter = false;

		// An IMMEDIATE stop ends the snapshots with no fade before they are released.
		eventInstance_snapshot_UnderWater.stopReleaseClear(FMOD.Studio.STOP_MODE.IMMEDIATE);
		eventInstance_snapshot_Pause.stopReleaseClear(FMOD.Studio.STOP_MODE.IMMEDIATE);

		foreach (SoundManagerSnaphshot_Ambient temp in ambientSnapshots)
			temp.Destroy();
	}

	private void OnMenuOpen(MenuType menu)
	{
		// Opening the pause menu starts the pause snapshot. Update still checks the snapshot every
		// frame and can stop it again.
		if (menu == MenuType.PauseMenu)
		{
			eventInstance_snapshot_Pause.start();
		}
	}

	private void OnMenuClose(MenuType menu)
	{
		if (menu == MenuType.PauseMenu)
		{
			// Closing the pause menu cuts the pause snapshot with no fade.
			eventInstance_snapshot_Pause.stop(FMOD.Studio.STOP_MODE.IMMEDIATE);
		}
	}

	private void Update()
	{
		// Nothing below runs, including the pause and underwater checks, until a local player is
		// registered.
		if (player == null)
		{
			player = ComponentManager<Network_Player>.Value;
			if (player == null)
				return;
		}

		FMOD.Studio.PLAYBACK_STATE state;
		eventInstance_snapshot_Pause.getPlaybackState(out state);

		// The pause mix plays while the pause menu is open in single player, or whenever the menu
		// scene is loaded. In multiplayer, a pause snapshot started by OnMenuOpen reaches the else
		// branch here and fades out on the next frame.
		if ((CanvasHelper.ActiveMenu == MenuType.PauseMenu && Raft_Network.InSinglePlayerMode) || Raft_Network.InMenuScene)
		{
			if (state == FMOD.Studio.PLAYBACK_STATE.STOPPED)
				eventInstance_snapshot_Pause.start();
		}
		else
		{
			if (state == FMOD.Studio.PLAYBACK_STATE.PLAYING)
				eventInstance_snapshot_Pause.stop(FMOD.Studio.STOP_MODE.ALLOWFADEOUT);
		}

		HandleUnderWaterFilter();
	}

	private void HandleUnderWaterFilter()
	{
		// Only full submersion counts as underwater, so partial submersion turns the underwater
		// mix and emitter off.
		if (player.PersonController.SubmersionState == UltimateWater.SubmersionState.Full)
		{
			if (underwaterFilter == false)
			{
				underwaterFilter = true;
				eventInstance_snapshot_UnderWater.start();
				eventEmitter_PlayerUnderWater.Play();
			}
		}
		else
		{
			if (underwaterFilter == true)
			{
				underwaterFilter = false;
				eventInstance_snapshot_UnderWater.stop(FMOD.Studio.STOP_MODE.ALLOWFADEOUT);
				eventEmitter_PlayerUnderWater.Stop();
			}
		}

	}

	/// <summary>
	/// Creates and starts an event whose programmer sound is chosen by eventKey. The key is pinned
	/// in a GCHandle and stored as user data for DialogueEventCallback, which frees it on
	/// DESTROYED. Calling release right after start lets FMOD destroy the instance when it
	/// finishes, so the returned handle is valid only while the event lives.
	/// </summary>
	public static EventInstance PlayProgrammerSound(string eventRef, string eventKey)
	{
		FMOD.Studio.EventInstance eventInstance = RuntimeManager.CreateInstance(eventRef);
		GCHandle stringHandle = GCHandle.Alloc(eventKey, GCHandleType.Pinned);
		eventInstance.setUserData(GCHandle.ToIntPtr(stringHandle));
		eventInstance.setCallback(dialogueCallback, FMOD.Studio.EVENT_CALLBACK_TYPE.ALL);
		eventInstance.start();
		eventInstance.release();

		return eventInstance;
	}

	/// <summary>
	/// Same as the overload above, then attaches the already started instance to attachTransform so
	/// it follows it.
	/// </summary>
	public static EventInstance PlayProgrammerSound(string eventRef, string eventKey, Transform attachTransform)
	{
		FMOD.Studio.EventInstance eventInstance = RuntimeManager.CreateInstance(eventRef);
		GCHandle stringHandle = GCHandle.Alloc(eventKey, GCHandleType.Pinned);
		eventInstance.setUserData(GCHandle.ToIntPtr(stringHandle));
		eventInstance.setCallback(dialogueCallback, FMOD.Studio.EVENT_CALLBACK_TYPE.ALL);
		eventInstance.start();
		eventInstance.release();
		RuntimeManager.AttachInstanceToGameObject(eventInstance, attachTransform, true);

		return eventInstance;
	}

	/// <summary>
	/// Native callback for every event type on programmer-sound instances, and it always returns
	/// OK. It reads the key from the user data before checking the type, so user data must be set
	/// before the callback is registered.
	/// </summary>
	[AOT.MonoPInvokeCallback(typeof(FMOD.Studio.EVENT_CALLBACK))]
	static FMOD.RESULT DialogueEventCallback(FMOD.Studio.EVENT_CALLBACK_TYPE type, FMOD.Studio.EventInstance instance, IntPtr parameterPtr)
	{
		IntPtr stringPtr;
		instance.getUserData(out stringPtr);
		GCHandle stringHandle = GCHandle.FromIntPtr(stringPtr);
		String key = stringHandle.Target as String;

		switch (type)
		{
			case FMOD.Studio.EVENT_CALLBACK_TYPE.CREATE_PROGRAMMER_SOUND:
				{
					FMOD.MODE soundMode = FMOD.MODE.LOOP_NORMAL | FMOD.MODE.CREATECOMPRESSEDSAMPLE | FMOD.MODE.NONBLOCKING;
					PROGRAMMER_SOUND_PROPERTIES properties = (PROGRAMMER_SOUND_PROPERTIES)Marshal.PtrToStructure(parameterPtr, typeof(PROGRAMMER_SOUND_PROPERTIES));

					// A key that contains a dot is treated as a file path under StreamingAssets,
					// so a key like "lines/a.ogg" opens streamingAssetsPath + "/lines/a.ogg". Any
					// other key is looked up as an audio table entry through getSoundInfo.
					if(key.Contains("."))
					{
						FMOD.Sound programmerAudio;
						if (RuntimeManager.LowlevelSystem.createSound(Application.streamingAssetsPath + "/" + key, soundMode, out programmerAudio) == FMOD.RESULT.OK)
						{
							properties.sound = programmerAudio.handle;
							// A subsound index of -1 plays the sound itself, because a standalone
							// file has no subsound to select.
							properties.subsoundIndex = -1;
							// The edited struct is written back through parameterPtr. If creation
							// fails, nothing is written and the event gets no sound.
							Marshal.StructureToPtr(properties, parameterPtr, false);
						}

						break;
					}
					else
					{
						FMOD.Studio.SOUND_INFO soundInfo;
						FMOD.RESULT result = RuntimeManager.StudioSystem.getSoundInfo(key, out soundInfo);
						if (result != FMOD.RESULT.OK)
						{
							Debug.Log(result);
							break;
						}

						FMOD.Sound programmerAudio;
						// The table entry's own mode is combined with the loop, compressed-sample
						// and non-blocking flags.
						if (RuntimeManager.LowlevelSystem.createSound(soundInfo.name_or_data, soundMode | soundInfo.mode, ref soundInfo.exinfo, out programmerAudio) == FMOD.RESULT.OK)
						{
							properties.sound = programmerAudio.handle;
							properties.subsoundIndex = soundInfo.subsoundindex;
							Marshal.StructureToPtr(properties, parameterPtr, false);
						}
					}
					break;
				}
			case FMOD.Studio.EVENT_CALLBACK_TYPE.DESTROY_PROGRAMMER_SOUND:
				{
					// Releases the sound that CREATE_PROGRAMMER_SOUND created, read back from the
					// same properties struct.
					PROGRAMMER_SOUND_PROPERTIES properties = (PROGRAMMER_SOUND_PROPERTIES)Marshal.PtrToStructure(parameterPtr, typeof(PROGRAMMER_SOUND_PROPERTIES));
					FMOD.Sound sound;
					sound.handle = properties.sound;
					sound.release();
					break;
				}
			case FMOD.Studio.EVENT_CALLBACK_TYPE.DESTROYED:
				// Frees the pinned key once the instance is gone; after this the user data no
				// longer refers to a live handle.
				stringHandle.Free();
				break;
		}

		return FMOD.RESULT.OK;
	}


	public void PlayBlockBreak(Vector3 position, bool withWaterSound)
	{
		// The height parameter is 0 when the water sound is wanted and 3 otherwise.
		FMODUnity.RuntimeManager.PlayOneShot(eventRef_BlockBreak, "height", withWaterSound ? 0f : 3f, position);
	}

	public void PlayUI_Click()
	{
		FMODUnity.RuntimeManager.PlayOneShot(eventRef_UI_Click);
	}

	public void PlayUI_Click_Fail()
	{
		FMODUnity.RuntimeManager.PlayOneShot(eventRef_UI_Click_Fail);
	}

	public void PlayUI_Highlight()
	{
		FMODUnity.RuntimeManager.PlayOneShot(eventRef_UI_Hightlight);
	}

	public void PlayUI_Drop()
	{
		FMODUnity.RuntimeManager.PlayOneShot(eventRef_UI_Drop);
	}

	public void PlayUI_MoveItem()
	{
		FMODUnity.RuntimeManager.PlayOneShot(eventRef_UI_MoveItem);
	}

	public void PlayUI_OpenMenu()
	{
		FMODUnity.RuntimeManager.PlayOneShot(eventRef_UI_OpenMenu);
	}

	public void PlayOneShotNetworked(string eventRef, Vector3 position)
	{
		// On the host, the sound plays locally and is relayed to the other peers only if the event
		// reference is non-empty. A client does not play it here; it only sends the message to the
		// host, whose Deserialize plays it.
		Message_SoundManager_PlayOneShot msg = new Message_SoundManager_PlayOneShot(Messages.SoundManager_PlayOneShot, network.NetworkIDManager, ObjectIndex, eventRef, position);

		if (Raft_Network.IsHost)
		{
			if (PlayOneShot(eventRef, position))
				network.RPC(msg, Target.Other, EP2PSend.k_EP2PSendReliable, NetworkChannel.Channel_Game);
		}
		else
			network.SendP2P(network.HostID, msg, EP2PSend.k_EP2PSendReliable, NetworkChannel.Channel_Game);
	}

	public void PlayOneShotNetworked(string eventRef, Vector3 position, string paramName, float paramValue)
	{
		// Parameter variant that follows the same host and client paths as the overload above.
		Message_SoundManager_PlayOneShotParam msg = new Message_SoundManager_PlayOneShotParam(Messages.SoundManager_PlayOneShotParam, network.NetworkIDManager, ObjectIndex, eventRef, position, paramName, paramValue);

		if (Raft_Network.IsHost)
		{
			if (PlayOneShot(eventRef, position, paramName, paramValue))
				network.RPC(msg, Target.Other, EP2PSend.k_EP2PSendReliable, NetworkChannel.Channel_Game);
		}
		else
			network.SendP2P(network.HostID, msg, EP2PSend.k_EP2PSendReliable, NetworkChannel.Channel_Game);
	}

	/// <summary>
	/// Returns false without playing for a null or empty reference, which the networked callers use
	/// to skip relaying.
	/// </summary>
	private bool PlayOneShot(string eventRef, Vector3 position)
	{
		if (string.IsNullOrEmpty(eventRef))
			return false;

		FMODUnity.RuntimeManager.PlayOneShot(eventRef, position);
		return true;
	}

	private bool PlayOneShot(string eventRef, Vector3 position, string paramName, float paramValue)
	{
		if (string.IsNullOrEmpty(eventRef))
			return false;

		FMODUnity.RuntimeManager.PlayOneShot(eventRef, paramName, paramValue, position);
		return true;
	}

	/// <summary>
	/// Roughness is clamped to 0..1 before it is set. With no ocean emitter assigned, the call does
	/// nothing.
	/// </summary>
	public void SetOceanRoughness(float roughness)
	{
		if (eventEmitter_Ocean != null)
			eventEmitter_Ocean.SetParameter("roughness", Mathf.Clamp01(roughness));
	}

	/// <summary>
	/// Returns 0 when no ocean emitter is assigned.
	/// </summary>
	public float GetOceanRoughness()
	{
		if (eventEmitter_Ocean != null)
			return eventEmitter_Ocean.GetParameter("roughness");

		return 0.0f;
	}

	/// <summary>
	/// Height is clamped to 0..15, so 20 is sent as 15 and -2 as 0.
	/// </summary>
	public void SetOceanPlayerHeight(float height)
	{
		if (eventEmitter_Ocean != null)
			eventEmitter_Ocean.SetParameter("height", Mathf.Clamp(height, 0.0f, 15.0f));
	}

	/// <summary>
	/// Plays the two one-shot message types locally and returns whether the sound played. Any other
	/// message type falls through to the base class.
	/// </summary>
	public override bool Deserialize(Message_NetworkBehaviour msg, Steamworks.CSteamID remoteID)
	{
		switch (msg.Type)
		{
			case Messages.SoundManager_PlayOneShot:
				{
					Message_SoundManager_PlayOneShot m = msg as Message_SoundManager_PlayOneShot;
					return PlayOneShot(m.EventRef, m.Position);
				}
			case Messages.SoundManager_PlayOneShotParam:
				{
					Message_SoundManager_PlayOneShotParam m = msg as Message_SoundManager_PlayOneShotParam;
					return PlayOneShot(m.EventRef, m.Position, m.ParamName, m.ParamValue);
				}
		}

		return base.Deserialize(msg, remoteID);
	}
}
