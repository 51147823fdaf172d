// The engine's side of the contract with the program that hosts the game (not Unity API): used only by
// the start and the tests to run frames, name the active scene, register Resources assets and set input.
using System;
using System.Collections.Generic;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
	public static class Host
	{
		// Raised when a scene load takes effect (scene name, mode), so the host can build its objects;
		// objects created in the handler belong to the loaded scene.
		public static event Action<string, LoadSceneMode> SceneLoading;

		// Runs n frames of the player loop.
		public static void RunFrames(int n)
		{
			for (int i = 0; i < n; i++)
			{
				EngineLoop.RunFrame();
			}
		}

		// Seconds one frame stands for (default 0.02, the same as Time.fixedDeltaTime).
		public static float FrameSeconds
		{
			get { return Time.frameStep; }
			set { Time.frameStep = value; }
		}

		public static void SetActiveScene(string name)
		{
			SceneManager.SetActiveSceneName(name);
		}

		// Scene names by build index, for SceneManager.LoadScene(int) and Scene.buildIndex.
		public static void SetBuildScenes(params string[] names)
		{
			SceneManager.buildScenes = new List<string>(names);
		}

		// Makes Resources.Load/LoadAll return the asset under that path (e.g. "IItems/Plank"); an asset
		// without a name takes the last part of the path.
		public static void RegisterAsset(string path, Object asset)
		{
			Resources.Register(path, asset);
		}

		public static void SetKey(KeyCode key, bool pressed)
		{
			Input.SetKey(key, pressed);
		}

		public static void SetButton(string name, bool pressed)
		{
			Input.SetButton(name, pressed);
		}

		public static void SetAxis(string name, float value)
		{
			Input.axes[name] = value;
		}

		// True once the game called Application.Quit.
		public static bool QuitRequested
		{
			get { return Application.quitRequested; }
		}

		// Destroys every object and clears time, input, scenes (and their events), registered assets and the
		// quit request (and Application.quitting).
		public static void Reset()
		{
			EngineLoop.Reset();
			Time.Reset();
			Input.Reset();
			SceneManager.Reset();
			Resources.Reset();
			PlayerPrefs.Reload();
			Application.Reset();
		}

		internal static void RaiseSceneLoading(string name, LoadSceneMode mode)
		{
			try
			{
				SceneLoading?.Invoke(name, mode);
			}
			catch (Exception e)
			{
				Debug.LogException(e);
			}
		}
	}
}
