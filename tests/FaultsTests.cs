/*
 * Each fact begins a game the way the start does, either through StartGame or through Fresh,
 * Scenes.Load, SteamAPI.Init and a scene load. It then builds any missing object with SceneFile,
 * drives the player loop through Host or Frames, and asserts on the resulting state. The join fact
 * also runs a second copy of the program as a child process, with its own Steam identity and data
 * folder. It then pumps Steam and frames here until the joiner shows up in remoteUsers or 25
 * seconds pass. All facts share the statics that Fresh lifts, and Engine's assembly attribute runs
 * them one at a time.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Threading;
using Steamworks;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;
using static Engine;

// Faults seen in the start: joining by the launch argument, the joiner's name, a hidden name tag in the
// joiner's world, a voice line's end, a seagull near a player, the snowmobile in the air, the launch event.
public class FaultsTests
{
	[Fact]
	public void SecondRunJoinsByConArgumentAndItsOwnNameIsShownOnTheHost()
	{
		// This run hosts a world for everyone through the menu; another run of the start joins it by Con:<id>.
		Fresh();
		Scenes.Load();
		SteamAPI.Init();
		SceneManager.LoadScene(Raft_Network.MenuSceneName);
		Frames(60);
		SceneFile.Click(Scenes.NewGameButton);
		// The dropdown comes with no options, so three are added in the order Friends, None, All,
		// and value 2 picks All.
		Dropdown auth = Scenes.WorldNameField.transform.parent.Find("AuthSetting").GetComponent<Dropdown>();
		auth.options.AddRange(new[] { new Dropdown.OptionData("Friends"), new Dropdown.OptionData("None"), new Dropdown.OptionData("All") });
		auth.value = 2;
		Scenes.WorldNameField.text = "Island";
		Frames(1);
		SceneFile.Click(Scenes.CreateGameButton);
		Frames(60);
		Raft_Network network = ComponentManager<Raft_Network>.Value;
		// The joiner's id is the host's plus one, so it differs from the host's and can be looked
		// up in remoteUsers before the join happens.
		CSteamID joinerID = new CSteamID(network.LocalSteamID.m_SteamID + 1);

		// The program's own assembly is run by dotnet with the menu scene and Con: followed by the
		// host's Steam id.
		ProcessStartInfo start = new ProcessStartInfo("dotnet", "\"" + typeof(Program).Assembly.Location + "\" 20 MainMenuScene Con:" + network.LocalSteamID.m_SteamID);
		start.Environment["STEAM_USER_ID"] = joinerID.m_SteamID.ToString();
		start.Environment["STEAM_PERSONA_NAME"] = "Bert";
		// The child inherits this process's environment, so the variable is removed to keep it
		// from being passed on.
		start.Environment.Remove("STEAM_JOIN_FRIEND");
		// A persistent folder of the child's own keeps its files apart from the host's folder.
		start.Environment["UNITY_PERSISTENT_DATA_PATH"] = Directory.CreateTempSubdirectory().FullName;
		start.RedirectStandardOutput = start.RedirectStandardError = true;
		using Process joiner = Process.Start(start);
		List<string> output = new List<string>();
		// Both handlers run on reader threads, so every add is locked, and the null Data that ends
		// each stream is stored as an empty line.
		joiner.OutputDataReceived += (sender, line) => { lock (output) { output.Add(line.Data ?? ""); } };
		joiner.ErrorDataReceived += (sender, line) => { lock (output) { output.Add(line.Data ?? ""); } };
		joiner.BeginOutputReadLine();
		joiner.BeginErrorReadLine();
		Stopwatch clock = Stopwatch.StartNew();
		// Each pass sleeps one frame's time, pumps Steam and runs one frame; the loop ends when
		// the joiner appears or after 25 seconds, and the assertion below reports a timeout.
		while (!network.remoteUsers.ContainsKey(joinerID) && clock.Elapsed.TotalSeconds < 25)
		{
			Thread.Sleep(TimeSpan.FromSeconds(Host.FrameSeconds));
			SteamAPI.RunCallbacks();
			Host.RunFrames(1);
		}
		joiner.Kill();
		// With output read asynchronously, WaitForExit without a timeout also waits for both
		// streams to end, so the list is complete before it is searched.
		joiner.WaitForExit();
		SteamAPI.Shutdown();

		Assert.True(network.remoteUsers.ContainsKey(joinerID));
		Assert.DoesNotContain(output, line => line.Contains("NullReferenceException"));
		// The joiner's name tag on the host must show the persona name given in the child's
		// environment.
		Assert.Equal("Bert", network.remoteUsers[joinerID].playerNameTextMesh.text);
	}

	[Fact]
	public void WorldSentToAJoinerHoldsTheTextOfAHiddenNameTag()
	{
		StartGame();
		GameObject goat = SceneFile.Root("Goat");
		Network_Entity entity = SceneFile.Add<Network_Entity>(goat);
		// The tag's child is made with false, which is the hidden case the fact is named for.
		TextWriterObject nameTag = SceneFile.Add<TextWriterObject>(SceneFile.Child(goat, "NameTag", false));
		goat.SetActive(true);
		nameTag.Initialize(entity);
		nameTag.SetText("Billy", true);

		NetworkIDManager ids = ComponentManager<NetworkIDManager>.Value;
		ids.Clean();
		ids.Serialize_Create();
		// The first sign message on the stack is taken; the goat's tag must be its only text.
		Message_Sign_Create signs = (Message_Sign_Create)ids.MessagesStack.Find(message => message is Message_Sign_Create);
		Assert.Equal(new[] { "Billy" }, signs.texts);
	}

	[Fact]
	public void VoiceLineEndsAndItsDialogueIsNoLongerActive()
	{
		StartGame();
		SO_VoiceLine line = ScriptableObject.CreateInstance<SO_VoiceLine>();
		line.localizationTerm = "hello there";
		// Duration is refreshed after the term is set, because the frame count below is derived
		// from it.
		line.RefreshDuration();
		SO_VoiceData voice = ScriptableObject.CreateInstance<SO_VoiceData>();
		// Zero delays leave the line's duration as the only thing that ends the voice.
		voice.startDelay = voice.endDelay = 0f;
		voice.twoDimensional = true;
		voice.voiceLines = new List<SO_VoiceLine> { line };
		GameObject npc = SceneFile.Root("Npc");
		Dialogue dialogue = SceneFile.Add<Dialogue>(npc);
		dialogue.voiceDatas = new List<SO_VoiceData> { voice };
		npc.SetActive(true);
		SO_VoiceData.Instance_VoiceData played = null;
		dialogue.OnVoiceDataPlayed += instance => played = instance;

		dialogue.PlayVoice(voice, ComponentManager<Raft_Network>.Value.GetLocalPlayer());
		Host.RunFrames(1);
		Assert.True(played.isActive);
		// The count is the line's duration in frames plus ten; for example, a 2 s line at 0.02 s a
		// frame gives 100 + 10 = 110 frames.
		Host.RunFrames((int)(line.Duration / Host.FrameSeconds) + 10);
		Assert.False(played.isActive);
	}

	[Fact]
	public void SeagullPeckingACropFliesUpWhenAPlayerStandsNearby()
	{
		// A seagull of its own, away from the one the start's raft draws.
		Network_Player player = StartGame();
		GameObject gull = SceneFile.Root("Seagull");
		Seagull seagull = SceneFile.Add<Seagull>(gull);
		seagull.entityComponent = SceneFile.Add<Network_Entity>(gull);
		seagull.entityComponent.stat_health = SceneFile.Add<Stat_Health>(gull);
		seagull.anim = SceneFile.Add<Animator>(gull);
		seagull.pickupItem = SceneFile.Add<PickupItem>(gull);
		seagull.pickupItem.networkID = SceneFile.Add<PickupItem_Networked>(gull);
		// A short search interval lets the player search run within the ten frames given below.
		Set(seagull, "searchPlayerTimer", new TimerEventer(0.1f));
		// The mask holds only the player's layer bit; for layer 9 that is 1 << 9 = 512.
		Set(seagull, "playerSearchMask", (LayerMask)(1 << player.gameObject.layer));
		gull.SetActive(true);
		Frames(1);
		seagull.targetPoint = SceneFile.Root("Cropplot").transform;
		// The crop plot sits one metre to the right of the player, so the pecking gull has the
		// player right beside it.
		seagull.targetPoint.position = player.transform.position + Vector3.right;

		seagull.SwitchState(SeagullState.Peck);
		Host.RunFrames(10);
		Assert.Equal(SeagullState.Hover, seagull.currentState);
	}

	[Fact]
	public void SnowmobileInTheAirPitchesByTimeNotByFrames()
	{
		// The start's scenes hold no snowmobile yet: the least of one, driven by the local player.
		Network_Player player = StartGame();
		GameObject go = SceneFile.Root("Snowmobile");
		Snowmobile snowmobile = SceneFile.Add<Snowmobile>(go);
		AttachPlayer seat = SceneFile.Add<AttachPlayer>(SceneFile.Child(go, "Seat"));
		seat.firstPersonParent = seat.transform;
		Set(snowmobile, "attachPlayerScripts", new[] { seat });
		Set(snowmobile, "body", SceneFile.Add<Rigidbody>(go));
		Set(snowmobile, "groundCheckPoint", go.transform);
		Set(snowmobile, "airControlSpeed", 40f);
		go.SetActive(true);
		Frames(1);
		// Deserializing a take-seat message for the local player seats them, and a true return
		// means the message was taken.
		Assert.True(snowmobile.Deserialize(new Message_Snowmobile_TakeSeat(Messages.Snowmobile_TakeSeat, player.Network.NetworkIDManager, snowmobile.ObjectIndex, player.steamID.m_SteamID), player.steamID));

		// W held for a second, the input already at full.
		Set(snowmobile, "simulatedInput", Vector3.forward);
		// These are the frames in one second; at 0.02 s a frame that is 50.
		Host.RunFrames((int)(1f / Host.FrameSeconds));
		// With airControlSpeed 40, 0.75 × 40 is 30, so the pitch must land between 24 and 27
		// degrees.
		Assert.InRange(go.transform.eulerAngles.x, 0.75f * 40f * 0.8f, 0.75f * 40f * 0.9f);
	}

	[Fact]
	public void WorldStartLogsTheLaunchEvent()
	{
		List<string> logged = new List<string>();
		Application.LogCallback log = (message, trace, type) => logged.Add(message);
		Application.logMessageReceived += log;
		try
		{
			StartGame();
		}
		finally
		{
			// The handler is removed in finally, so later facts' logs never reach this list, even
			// if StartGame throws.
			Application.logMessageReceived -= log;
		}
		Assert.Contains(logged, message => message.StartsWith("Analytics (not sent): LAUNCHGAME"));
	}
}
