using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Threading;
using Steamworks;
using UnityEngine;
using UnityEngine.SceneManagement;

/*
 * The start: does Unity's part and no more. It loads the first scene (the menu scene unless told
 * otherwise), runs the player loop in real time for the seconds given, pumps Steam once a frame after
 * the scripts' Update as Unity's SteamManager does, logs the players in the game whenever their number
 * changes, and then leaves the game through its own menus, which ends in Application.Quit. Everything
 * else on the command line is the game's own (Raft_Network reads "Con:<id>" itself).
 *
 *   example <seconds> [MainScene | MainMenuScene [NewWorld:<name>]] [game arguments]
 *
 * NewWorld:<name> is the user's part in the menu: open New game, type the name and press Create.
 */
public static class Program
{
	const string NewWorld = "NewWorld:";
	static long frames;

	public static int Main(string[] args)
	{
		if (args.Length < 1 || !float.TryParse(args[0], NumberStyles.Float, CultureInfo.InvariantCulture, out float seconds))
		{
			Console.Error.WriteLine("usage: example <seconds> [MainScene | MainMenuScene [NewWorld:<name>]] [game arguments]");
			return 2;
		}
		frames = 0;
		Scenes.Load();
		string startScene = Scenes.MenuSceneName;
		string worldName = null;
		foreach (string arg in args)
		{
			if (arg == Scenes.GameSceneName || arg == Scenes.MenuSceneName)
			{
				startScene = arg;
			}
			else if (arg.StartsWith(NewWorld, StringComparison.Ordinal))
			{
				worldName = arg.Substring(NewWorld.Length);
			}
		}

		SteamAPI.Init();
		SceneManager.LoadScene(startScene);
		Stopwatch clock = Stopwatch.StartNew();
		bool worldCreated = false;
		int players = 0;
		while (clock.Elapsed.TotalSeconds < seconds && !Host.QuitRequested)
		{
			Frame(clock);
			if (PlayerCount() != players)
			{
				players = PlayerCount();
				ReportPlayers();
			}
			if (worldName != null && !worldCreated && Time.time > 1f && SceneManager.GetActiveScene().name == Scenes.MenuSceneName)
			{
				worldCreated = CreateWorld(worldName, clock);
			}
		}
		ReportPlayers();
		Leave(clock);
		SteamAPI.Shutdown();
		return 0;
	}

	// One frame of the player loop, kept to the wall clock so that two runs talk in real time.
	static void Frame(Stopwatch clock)
	{
		Host.RunFrames(1);
		SteamAPI.RunCallbacks();
		frames++;
		double ahead = frames * Host.FrameSeconds - clock.Elapsed.TotalSeconds;
		if (ahead > 0)
		{
			Thread.Sleep(TimeSpan.FromSeconds(ahead));
		}
	}

	static int PlayerCount()
	{
		Raft_Network network = ComponentManager<Raft_Network>.Value;
		return network != null ? network.remoteUsers.Count : 0;
	}

	// Logged whenever the number of players changes, and at the end before leaving: each by its name tag.
	static void ReportPlayers()
	{
		Raft_Network network = ComponentManager<Raft_Network>.Value;
		if (network != null)
		{
			List<string> names = new List<string>();
			foreach (Network_Player player in network.remoteUsers.Values)
			{
				names.Add(player.playerNameTextMesh.text + " (" + player.steamID + ")");
			}
			UnityEngine.Debug.Log("Start: " + network.remoteUsers.Count + " players in the game: " + string.Join(", ", names));
		}
	}

	// New game, the world's name, Create (the auth setting stays at its first choice, friends).
	static bool CreateWorld(string worldName, Stopwatch clock)
	{
		SceneFile.Click(Scenes.NewGameButton);
		if (Scenes.WorldNameField == null || !Scenes.WorldNameField.gameObject.activeInHierarchy)
		{
			return false;
		}
		Scenes.WorldNameField.text = worldName;
		Frame(clock);
		SceneFile.Click(Scenes.CreateGameButton);
		Console.WriteLine("Start: create world \"" + worldName + "\" pressed");
		return true;
	}

	// Esc, Exit application, Yes, Save and exit in the game; Exit in the menu. The game quits itself.
	static void Leave(Stopwatch clock)
	{
		if (SceneManager.GetActiveScene().name == Scenes.GameSceneName)
		{
			Host.SetKey(KeyCode.Escape, true);
			Frame(clock);
			Host.SetKey(KeyCode.Escape, false);
			Frame(clock);
			SceneFile.Click(Scenes.ExitGameButton);
			SceneFile.Click(Scenes.YesExitButton);
			SceneFile.Click(Scenes.SaveAndExitButton);
		}
		else
		{
			SceneFile.Click(Scenes.ExitMenuButton);
		}
		double end = clock.Elapsed.TotalSeconds + 5;
		while (!Host.QuitRequested && clock.Elapsed.TotalSeconds < end)
		{
			Frame(clock);
		}
		if (!Host.QuitRequested)
		{
			UnityEngine.Debug.Log("Start: the game did not quit through its menus; quitting as the window closes");
			Application.Quit();
		}
		Frame(clock);
	}
}
