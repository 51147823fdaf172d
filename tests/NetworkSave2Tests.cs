/*
 * Drives the host and client sides of the network code and several menu and settings boxes, one
 * scenario per test. The host-side tests start a hosted game with StartHost, enter UDP Peers into
 * remoteUsers so the host sends to them, and read its answers with Peer.Wait. The client-side test
 * builds a Raft_Network in the menu scene and answers its join from a Peer. The box tests build
 * each component on an inactive GameObject, set its private controls by name, and call its
 * handlers directly. Statics such as AppBuildID, GameManager.Password and the singletons are
 * shared, so every test begins with Engine.Fresh or StartHost.
 */
using Steamworks;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static Engine;
using static NetworkSaveTests;

// The networked-object registry, a client's join, a joiner leaving, and the menus' and settings
// boxes' rules; remote users are NetworkSaveTests' UDP peers.
public class NetworkSave2Tests
{
	// A behaviour that sends one update message whenever it is dirty, as a networked object does.
	class Beacon : MonoBehaviour_Network
	{
		/// <summary>
		/// The first test expects one Raft_Update per SetDirty, so this adds a single message
		/// naming this behaviour and nothing else.
		/// </summary>
		public override void Serialize_Update()
		{
			AddMessage(new Message_NetworkBehaviour(Messages.Raft_Update, this));
		}
	}

	[Fact]
	public void HostSendsDirtyBehaviourUpdatesAndRemovesKilledBehaviourForAll()
	{
		Raft_Network network = StartHost(RequestJoinAuthSetting.ALLOW_ALL, string.Empty);
		using Peer peer = new Peer(61);
		// A null player is enough: the key alone makes the host send to this peer, which never
		// joins.
		network.remoteUsers.Add(peer.id, null);
		Beacon beacon = new GameObject("Beacon").AddComponent<Beacon>();
		// The index is assigned before AddBehaviour so the update, the removal and the final
		// lookup all use beacon.BehaviourIndex.
		NetworkUpdateManager.SetIndexForBehaviour(beacon);
		NetworkUpdateManager.AddBehaviour(beacon);

		beacon.SetDirty();
		// Wait gives up after 30 frames and returns null, so a missing update fails on the next
		// line instead of hanging.
		Message_NetworkBehaviour update = peer.Wait<Message_NetworkBehaviour>();
		Assert.Equal((Messages.Raft_Update, beacon.BehaviourIndex), (update.Type, update.BehaviourIndex));
		// Sending the update clears the dirty flag.
		Assert.False(beacon.IsDirty);

		// Killing the behaviour both sends RemoveNetworkBehaviour to every remote user and drops
		// it from the index table, so the lookup returns null.
		NetworkUpdateManager.SetBehaviourDead(beacon);
		Message_NetworkBehaviour removal = peer.Wait<Message_NetworkBehaviour>();
		Assert.Equal((Messages.RemoveNetworkBehaviour, beacon.BehaviourIndex), (removal.Type, removal.BehaviourIndex));
		Assert.Null(NetworkUpdateManager.GetBehaviourFromIndex(beacon.BehaviourIndex));
	}

	[Fact]
	public void ClientRemovalRequestIsCarriedOutByTheHost()
	{
		Raft_Network network = StartHost(RequestJoinAuthSetting.ALLOW_ALL, string.Empty);
		using Peer client = new Peer(62);
		// The client joins first and is then put in remoteUsers, so the host's own removal message
		// reaches it.
		Assert.Equal(InitiateResult.Success, client.Join(Settings.AppBuildID, string.Empty));
		network.remoteUsers.Add(client.id, null);
		Beacon beacon = new GameObject("Beacon").AddComponent<Beacon>();
		NetworkUpdateManager.SetIndexForBehaviour(beacon);
		NetworkUpdateManager.AddBehaviour(beacon);

		// The request comes from a client; the host removes the behaviour itself and sends
		// RemoveNetworkBehaviour back out, which the client reads.
		client.Send(new Packet_Single(EP2PSend.k_EP2PSendReliable, new Message_NetworkBehaviour(Messages.RemoveNetworkBehaviour, beacon)), NetworkChannel.Channel_Game);
		Assert.Equal(Messages.RemoveNetworkBehaviour, client.Wait<Message_NetworkBehaviour>().Type);
		Assert.Null(NetworkUpdateManager.GetBehaviourFromIndex(beacon.BehaviourIndex));
	}

	[Fact]
	public void ClientJoinRetriesWithTheTypedPasswordAndIsConnectedOnSuccess()
	{
		Engine.Fresh();
		// No HostGame here: this Raft_Network sits in the menu scene as a joining client, and the
		// Peer plays the host.
		Unguard(typeof(Raft_Network));
		Host.SetActiveScene(Raft_Network.MenuSceneName);
		GameObject go = new GameObject("Network");
		go.AddComponent<LoadSceneManager>();
		Raft_Network network = go.AddComponent<Raft_Network>();
		Frames(1);
		using Peer host = new Peer(63);

		GameManager.Password = "pw";
		// The first InitiateConnection carries the typed password; after the host's
		// RequestNewInitiate the client sends a second one with the same password.
		network.TryToJoinGame(host.id, GameManager.Password);
		Assert.Equal("pw", host.Wait<Message_InitiateConnection>().password);
		host.Send(new Packet_Single(EP2PSend.k_EP2PSendReliable, new Message(Messages.RequestNewInitiate)), NetworkChannel.Channel_Session);
		Assert.Equal("pw", host.Wait<Message_InitiateConnection>().password);

		// A Success result on the session channel, then three frames, moves the client to
		// connected and sets its Steam rich-presence status to the remote-client value.
		host.Send(new Packet_Single(EP2PSend.k_EP2PSendReliable, new Message_InitiateConnectionResult(Messages.InitiateResult, InitiateResult.Success, GameMode.Normal)), NetworkChannel.Channel_Session);
		Frames(3);
		Assert.True(network.IsConnectedToHost);
		Assert.Equal(Raft_Network.STATUS_RemoteClient, SteamFriends.GetFriendRichPresence(SteamUser.GetSteamID(), Raft_Network.PresenceKeyStatus));
	}

	[Fact]
	public void ClientLeavingIsRelayedToTheOthersAndItsPlayerRemoved()
	{
		Raft_Network network = StartHost(RequestJoinAuthSetting.ALLOW_ALL, string.Empty);
		using Peer leaver = new Peer(64);
		using Peer stayer = new Peer(65);
		Assert.Equal(InitiateResult.Success, leaver.Join(Settings.AppBuildID, string.Empty));
		Network_Player player = new GameObject("Leaver").AddComponent<Network_Player>();
		// The leaver owns a player object; the stayer has none but still gets the relay because it
		// is a remote user.
		network.remoteUsers.Add(leaver.id, player);
		network.remoteUsers.Add(stayer.id, null);

		leaver.Send(new Packet_Single(EP2PSend.k_EP2PSendReliable, new Message_DisconnectNotify(Messages.Disconnect_Notify, leaver.id, DisconnectReason.SelfDisconnected, false)), NetworkChannel.Channel_Session);
		Assert.Equal(leaver.id, stayer.Wait<Message_DisconnectNotify>().GetCSteamID());
		Assert.False(network.remoteUsers.ContainsKey(leaver.id));
		// Unity's overloaded equality is true for a destroyed object, so this checks the player
		// was destroyed, not that a reference was cleared.
		Assert.True(player == null);
	}

	// Load screen: friends-only may have a password and friendly fire, single-player neither (as on the new-game screen).
	[Fact]
	public void LoadScreenShowsPasswordExceptInSinglePlayer()
	{
		Engine.Fresh();
		GameObject go = new GameObject("LoadGameBox");
		// The GameObject stays inactive so the box's Awake does not run before its controls are
		// set.
		go.SetActive(false);
		LoadGameBox box = go.AddComponent<LoadGameBox>();
		Dropdown auth = new GameObject("Auth").AddComponent<Dropdown>();
		auth.AddOptions(new System.Collections.Generic.List<string> { "Friends", "None", "All" });
		InputField password = new GameObject("Password").AddComponent<InputField>();
		Toggle friendlyFire = new GameObject("FriendlyFire").AddComponent<Toggle>();
		Set(box, "authSettingDropdown", auth);
		Set(box, "inputfield_Password", password);
		Set(box, "allowFriendlyFireToggle", friendlyFire);

		// Option 0 is Friends and option 1 is None, in the order added above; only the dropdown
		// value changes before each call to the handler.
		auth.value = 0;
		box.OnAllowFriendsToggle();
		Assert.True(password.gameObject.activeSelf && friendlyFire.gameObject.activeSelf);
		auth.value = 1;
		box.OnAllowFriendsToggle();
		Assert.False(password.gameObject.activeSelf || friendlyFire.gameObject.activeSelf);
	}

	[Fact]
	public void LoadListEntryNamesTheWorldAfterItsFolderAndRefusesANewerSave()
	{
		Engine.Fresh();
		GameObject go = new GameObject("Selection");
		go.SetActive(false);
		LoadGame_Selection selection = go.AddComponent<LoadGame_Selection>();
		selection.text_GameName = go.AddComponent<Text>();
		Set(selection, "text_LastPlayed", new GameObject("Date").AddComponent<Text>());
		Set(selection, "text_GameMode", new GameObject("Mode").AddComponent<Text>());
		selection.image_error = new GameObject("Error").AddComponent<Image>();
		// Build 10199006 against a record versioned 10199007: the save is one build newer, so the
		// entry is listed but not loadable.
		Settings.AppBuildID = 10199006;
		System.IO.DirectoryInfo folder = new System.IO.DirectoryInfo(System.IO.Path.Combine(Application.persistentDataPath, "Island"));
		RGD_Game game = new RGD_Game { name = "Old", mode = GameMode.Easy, versionNumber = 10199007 };

		// The record is named Old, yet the entry takes its name from the folder and writes that
		// name back into rgdGame.
		selection.SetInfo(new GameToFolderConnection { rgdGame = game, directoryInfo = folder, gameDirectoryInfo = folder });
		Assert.Equal(("Island", "Island"), (selection.text_GameName.text, selection.rgdGame.name));
		Assert.False(selection.IsSelectionLoadable);
	}

	[Fact]
	public void SavedVolumesLoadBackAsSaved()
	{
		Engine.Fresh();
		GameObject go = new GameObject("Audio");
		go.SetActive(false);
		AudioSettingsBox box = go.AddComponent<AudioSettingsBox>();
		// Each name gives both the GameObject and the box field, e.g. sfx sets sfxVolumeSlider;
		// every slider runs from 0 to 10.
		foreach (string name in new[] { "master", "music", "ambience", "sfx", "ui", "notebook" })
		{
			UISlider slider = new GameObject(name).AddComponent<UISlider>();
			Slider component = slider.gameObject.AddComponent<Slider>();
			component.maxValue = 10f;
			Set(slider, "sliderComponent", component);
			Set(box, name + "VolumeSlider", slider);
		}
		Dropdown rate = new GameObject("Rate").AddComponent<Dropdown>();
		rate.options.Add(new Dropdown.OptionData("1x"));
		Set(box, "musicRateDropdown", rate);
		RGD_Settings settings = new RGD_Settings();
		settings.audio.masterVolume = 0.5f;
		settings.audio.sfxVolume = 0.25f;

		// Master 0.5 and sfx 0.25 come back unchanged through the box's properties.
		box.Load(settings);
		Assert.Equal((0.5f, 0.25f), (box.MasterVolume, box.SFXVolume));
	}

	[Fact]
	public void EscapeOpensPauseMenuFreezingSinglePlayerAndClosesIt()
	{
		// ALLOW_NONE makes this a single-player host, the case in which the pause menu stops time.
		StartHost(RequestJoinAuthSetting.ALLOW_NONE, string.Empty);
		GameObject options = new GameObject("Options");
		options.SetActive(false);
		Set(StartSaveAndSettings(), "optionsCanvas", options);
		new GameObject("Canvas").AddComponent<CanvasHelper>();
		GameObject go = new GameObject("PauseMenu");
		go.SetActive(false);
		PauseMenu pause = go.AddComponent<PauseMenu>();
		// All six panel fields share one GameObject, since only the menu state and time scale are
		// checked.
		pause.pausePanel = pause.yesNoPanel = pause.yesNoPanelUnstuck = pause.savePanel = pause.hostDisconnectedPanel = pause.unstuckPanel = new GameObject("Panel");
		foreach (string field in new[] { "text_save", "text_gamemode", "text_host", "text_save_diconnected" })
		{
			Set(pause, field, new GameObject(field).AddComponent<Text>());
		}
		Set(pause, "button_save", new GameObject("Save").AddComponent<Button>());
		Set(pause, "button_save_diconnected", new GameObject("SaveDc").AddComponent<Button>());
		go.SetActive(true);
		Frames(1);

		// Each press is held for exactly one frame; the first opens the pause menu with time scale
		// 0, the second closes it and restores 1.
		Host.SetKey(KeyCode.Escape, true);
		Frames(1);
		Host.SetKey(KeyCode.Escape, false);
		Assert.Equal((MenuType.PauseMenu, 0f), (CanvasHelper.ActiveMenu, Time.timeScale));
		Frames(1);
		Host.SetKey(KeyCode.Escape, true);
		Frames(1);
		Host.SetKey(KeyCode.Escape, false);
		Assert.Equal((MenuType.None, 1f), (CanvasHelper.ActiveMenu, Time.timeScale));
	}
}
