/*
 * Starts the settings object twice as two program runs would, changing a keybind or the frame-rate
 * cap on the first start and checking that the second start reads it back; it also makes a client
 * whose host leaves. StartSettings builds the settings hierarchy inactive, attaches the graphics
 * and controls boxes and a jump keybind row, then activates it for one frame. Dispose runs after
 * each test and clears GameModeValueManager's static setup.
 */
using Steamworks;
using UnityEngine;
using UnityEngine.PostProcessing;
using UnityEngine.UI;
using Xunit;
using static Engine;
using static NetworkSaveTests;

// The options window's controls and graphics boxes, made as the first scene makes them, and a client
// whose host leaves.
public class NetworkSave3Tests : System.IDisposable
{
	public void Dispose()
	{
		// Both static fields are reset so the next test finds no difficulty set up.
		Set(typeof(GameModeValueManager), "isSetup", false);
		Set(typeof(GameModeValueManager), "currentDifficulty", null);
	}

	[Fact]
	public void ReboundKeyDrivesInputAndLoadsBackAtTheNextStart()
	{
		Engine.Fresh();
		Settings settings = StartSettings(out KeybindInterface jump);
		Assert.Equal(KeyCode.Space, MyInput.Keybinds["Jump"].MainKey);

		// Assignment waits for the next key held: J, pressed for one frame, becomes the main key
		// and at once drives the Jump button.
		jump.StartAssignMainKey();
		Host.SetKey(KeyCode.J, true);
		Frames(1);
		Assert.True(MyInput.GetButton("Jump"));
		Host.SetKey(KeyCode.J, false);
		settings.Close();

		// A second start with fresh objects can only know J from what the first start stored.
		StartSettings(out jump);
		Assert.Equal((KeyCode.J, KeyCode.J), (jump.Keybind.MainKey, MyInput.Keybinds["Jump"].MainKey));
	}

	[Fact]
	public void ChosenFrameRateCapIsAppliedAndLoadsBack()
	{
		Engine.Fresh();
		Settings settings = StartSettings(out _);
		Dropdown fps = (Dropdown)Get(settings.graphicsBox, "fpsCapDropdown");
		// Index 3 of the list added in StartSettings (30, 60, 90, 120, 144, -) is 120.
		fps.value = 3;
		settings.graphicsBox.OnFPSCapChange();
		Assert.Equal((120, 120), (Application.targetFrameRate, GameManager.targetFrameRate));
		settings.Close();

		// The engine's cap is cleared first, so 120 after the restart can only come from the saved
		// settings.
		Application.targetFrameRate = -1;
		StartSettings(out _);
		Assert.Equal((120, 120), (Application.targetFrameRate, GameManager.targetFrameRate));
	}

	[Fact]
	public void ClientLeavesTheGameWhenTheHostDisconnects()
	{
		Engine.Fresh();
		ItemsPlayer2Tests.GameMode();
		Unguard(typeof(Raft_Network));
		Host.SetActiveScene(Raft_Network.MenuSceneName);
		GameObject go = new GameObject("Network");
		go.AddComponent<LoadSceneManager>();
		Raft_Network network = go.AddComponent<Raft_Network>();
		Frames(1);
		using Peer host = new Peer(66);
		// An empty password; the Peer acts as the host and answers the initiate with Success.
		network.TryToJoinGame(host.id, string.Empty);
		host.Wait<Message_InitiateConnection>();
		host.Send(new Packet_Single(EP2PSend.k_EP2PSendReliable, new Message_InitiateConnectionResult(Messages.InitiateResult, InitiateResult.Success, GameMode.Normal)), NetworkChannel.Channel_Session);
		Frames(3);
		Assert.True(network.IsConnectedToHost);

		// The host announces its own leaving under its own id; twenty frames are allowed for the
		// client to drop the connection.
		host.Send(new Packet_Single(EP2PSend.k_EP2PSendReliable, new Message_DisconnectNotify(Messages.Disconnect_Notify, host.id, DisconnectReason.SelfDisconnected, false)), NetworkChannel.Channel_Session);
		Frames(20);
		Assert.False(network.IsConnectedToHost);
	}

	// A new start of the program: save manager and the settings, its window shown at start so its
	// keybind rows (one for jump, Space by default) are found, and a six-step frame-rate list.
	static Settings StartSettings(out KeybindInterface jump)
	{
		Unguard(typeof(SaveAndLoad));
		Unguard(typeof(Settings));
		new GameObject("Save").AddComponent<SaveAndLoad>();
		// The root stays inactive until every field is set, so the components start fully wired
		// when it is activated.
		GameObject root = SceneFile.Root("Settings");
		Settings settings = SceneFile.Add<Settings>(root);
		GameObject options = SceneFile.Child(root, "OptionsCanvas");
		Set(settings, "optionsCanvas", options);
		foreach (string field in new[] { "panel", "mainMenuPos", "inGamePos" })
		{
			Set(settings, field, SceneFile.Add<RectTransform>(SceneFile.Child(root, field)));
		}
		settings.graphicsBox = SceneFile.Add<GraphicsSettingsBox>(SceneFile.Child(options, "Graphics"));
		SceneFile.Controls(settings.graphicsBox);
		((Dropdown)Get(settings.graphicsBox, "fpsCapDropdown")).AddOptions(new System.Collections.Generic.List<string> { "30", "60", "90", "120", "144", "-" });
		settings.graphicsBox.postEffects = ScriptableObject.CreateInstance<PostProcessingProfile>();
		settings.controls = SceneFile.Add<ControlsSettingsBox>(SceneFile.Child(options, "Controls"));
		SceneFile.Controls(settings.controls);
		jump = SceneFile.Add<KeybindInterface>(SceneFile.Child(settings.controls.gameObject, "Jump"));
		Set(jump, "identifier", "Jump");
		Set(jump, "mainKeyDefault", KeyCode.Space);
		// The jump row's private mainKey object gets a Text to show the key on.
		Set(Get(jump, "mainKey"), "text", SceneFile.Add<Text>(SceneFile.Child(jump.gameObject, "MainKey")));
		root.SetActive(true);
		Frames(1);
		return settings;
	}

	static object Get(object target, string field)
	{
		// Reads a private instance field by name; GetField returns null for a wrong name, so a
		// typo ends in NullReferenceException.
		return target.GetType().GetField(field, System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(target);
	}
}
