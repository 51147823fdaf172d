using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Threading;
using Steamworks;
using UnityEngine;
using UnityEngine.SceneManagement;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

// Each test begins as a new run of the program: a fresh engine stand-in, Steam closed, its own
// persistent data folder, and the game's singleton guards and caches of the last test lifted. Set
// writes an inspector field (or, given a type, a static) as a scene or prefab would. StartGame begins
// as the start does in its game scene, Frames runs the player loop on, Press presses a key.
public static class Engine
{
	const BindingFlags Any = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Static;

	public static string Fresh()
	{
		Host.Reset();
		SteamAPI.Shutdown();
		foreach (Type type in new[] { typeof(Raft_Network), typeof(SaveAndLoad), typeof(Settings), typeof(CoroutineManager), typeof(SoundManager), typeof(LiquidFuelManager) })
		{
			Set(type, "initialized", false);
		}
		Set(typeof(SaveAndLoad), "rgd_users", null);
		// The last run's scene objects (its GameManager, its hotbar) stop listening to the network.
		Set(typeof(Raft_Network), "OnWorldReceived", null);
		Set(typeof(Raft_Network), "OnWorldReceivedLate", null);
		Set(typeof(Raft_Network), "OnPlayerInitialized", null);
		Player.LocalPlayerIsDead = false;
		PlayerItemManager.IsBusy = false;
		Set(typeof(SaveAndLoad), "localPlayer", null);
		Set(typeof(ItemManager), "allAvailableItems", null);
		Set(typeof(GameModeValueManager), "isSetup", false);
		Set(typeof(GameModeValueManager), "currentDifficulty", null);
		BlockCreator.GetPlacedBlocks().Clear();
		StorageManager.allStorages.Clear();
		GameManager.IsQuittingGame = false;
		Raft_Network.InMenuScene = false;
		CanvasHelper.ActiveMenu = MenuType.None;
		ColorPicker.Colors = null;
		Set(typeof(NetworkIDManager), "networkIDs", new Dictionary<Type, Dictionary<NetworkIDTag, HashSet<MonoBehaviour_ID_Network>>>());
		string folder = Path.Combine(Path.GetTempPath(), "game-" + Guid.NewGuid().ToString("N"));
		Directory.CreateDirectory(folder);
		Environment.SetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH", folder);
		return folder;
	}

	public static void Set(object target, string field, object value)
	{
		Type type = target as Type ?? target.GetType();
		while (type.GetField(field, Any) == null)
		{
			type = type.BaseType ?? throw new MissingFieldException(target.ToString(), field);
		}
		type.GetField(field, Any).SetValue(target is Type ? null : target, value);
	}

	public static void SetHost(bool host)
	{
		Set(typeof(Raft_Network), "isHost", host);
	}

	// The start quick-started in its game scene as host, with the local player spawned; assets registers
	// a test's own items and blocks beside the start's.
	public static Network_Player StartGame(Action assets = null)
	{
		Fresh();
		Scenes.Load();
		assets?.Invoke();
		SteamAPI.Init();
		SceneManager.LoadScene(Raft_Network.GameSceneName);
		Frames(60);
		return ComponentManager<Raft_Network>.Value.GetLocalPlayer();
	}

	// Frames of the player loop, Steam pumped after each as the start does.
	public static void Frames(int n)
	{
		for (int i = 0; i < n; i++)
		{
			Thread.Sleep(5);
			SteamAPI.RunCallbacks();
			Host.RunFrames(1);
		}
	}

	public static void Press(KeyCode key)
	{
		Host.SetKey(key, true);
		Frames(1);
		Host.SetKey(key, false);
		Frames(1);
	}
}
