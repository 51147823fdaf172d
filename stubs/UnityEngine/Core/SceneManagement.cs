// Stand-in for UnityEngine.SceneManagement: scenes as named groups of root objects. Loading a scene takes
// effect at the start of the next frame: single mode destroys the objects of the loaded scenes (not those
// kept with DontDestroyOnLoad), Host.SceneLoading lets the host build the new scene's objects, then
// sceneLoaded is raised.
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine.Events;

namespace UnityEngine.SceneManagement
{
	public enum LoadSceneMode
	{
		Single,
		Additive
	}

	public struct Scene : IEquatable<Scene>
	{
		internal int handleValue;

		internal Scene(int handle)
		{
			handleValue = handle;
		}

		public int handle
		{
			get { return handleValue; }
		}

		public string name
		{
			get { return SceneManager.Info(handleValue)?.name; }
			set
			{
				SceneManager.SceneInfo info = SceneManager.Info(handleValue);
				if (info != null)
				{
					info.name = value;
				}
			}
		}

		public string path
		{
			get { return SceneManager.Info(handleValue)?.path ?? ""; }
		}

		public int buildIndex
		{
			get { return SceneManager.Info(handleValue)?.buildIndex ?? -1; }
		}

		public bool isLoaded
		{
			get { return SceneManager.Info(handleValue)?.loaded ?? false; }
		}

		public int rootCount
		{
			get { return GetRootGameObjects().Length; }
		}

		public bool IsValid()
		{
			return SceneManager.Info(handleValue) != null;
		}

		public GameObject[] GetRootGameObjects()
		{
			List<GameObject> roots = new List<GameObject>();
			foreach (GameObject go in EngineLoop.LiveGameObjects())
			{
				if (go.transformField.parentField == null && go.sceneHandle == handleValue)
				{
					roots.Add(go);
				}
			}
			return roots.ToArray();
		}

		public bool Equals(Scene other)
		{
			return handleValue == other.handleValue;
		}

		public override bool Equals(object other)
		{
			return other is Scene scene && Equals(scene);
		}

		public override int GetHashCode()
		{
			return handleValue;
		}

		public static bool operator ==(Scene lhs, Scene rhs)
		{
			return lhs.handleValue == rhs.handleValue;
		}

		public static bool operator !=(Scene lhs, Scene rhs)
		{
			return lhs.handleValue != rhs.handleValue;
		}
	}

	public static class SceneManager
	{
		internal sealed class SceneInfo
		{
			public int handle;
			public string name;
			public string path;
			public int buildIndex;
			public bool loaded;
		}

		sealed class PendingLoad
		{
			public string name;
			public LoadSceneMode mode;
			public AsyncOperation operation;
			public SceneInfo unload;
		}

		static readonly List<SceneInfo> scenes = new List<SceneInfo>();
		static readonly List<PendingLoad> pending = new List<PendingLoad>();
		static int nextHandle = 1;
		internal static int activeHandle;
		internal static int dontDestroyScene;
		// Scene names by build index (Host.BuildScenes).
		internal static List<string> buildScenes = new List<string>();

		public static event UnityAction<Scene, LoadSceneMode> sceneLoaded;

		public static event UnityAction<Scene> sceneUnloaded;

		public static event UnityAction<Scene, Scene> activeSceneChanged;

		static SceneManager()
		{
			Reset();
		}

		internal static void Reset()
		{
			sceneLoaded = null;
			sceneUnloaded = null;
			activeSceneChanged = null;
			scenes.Clear();
			pending.Clear();
			dontDestroyScene = AddScene("DontDestroyOnLoad", "", -1).handle;
			activeHandle = AddScene("SampleScene", "", 0).handle;
		}

		static SceneInfo AddScene(string name, string path, int buildIndex)
		{
			SceneInfo info = new SceneInfo { handle = nextHandle++, name = name, path = path, buildIndex = buildIndex, loaded = true };
			scenes.Add(info);
			return info;
		}

		internal static SceneInfo Info(int handle)
		{
			return scenes.Find(s => s.handle == handle);
		}

		internal static Scene SceneFromHandle(int handle)
		{
			return new Scene(handle);
		}

		public static int sceneCount
		{
			get { return scenes.FindAll(s => s.loaded && s.handle != dontDestroyScene).Count; }
		}

		public static int sceneCountInBuildSettings
		{
			get { return buildScenes.Count; }
		}

		public static Scene GetActiveScene()
		{
			return new Scene(activeHandle);
		}

		public static bool SetActiveScene(Scene scene)
		{
			SceneInfo info = Info(scene.handle);
			if (info == null || !info.loaded || info.handle == dontDestroyScene)
			{
				return false;
			}
			Scene previous = GetActiveScene();
			activeHandle = info.handle;
			if (previous.handle != activeHandle)
			{
				activeSceneChanged?.Invoke(previous, scene);
			}
			return true;
		}

		public static Scene GetSceneAt(int index)
		{
			return new Scene(scenes.FindAll(s => s.loaded && s.handle != dontDestroyScene)[index].handle);
		}

		public static Scene GetSceneByName(string name)
		{
			SceneInfo info = scenes.Find(s => s.loaded && s.handle != dontDestroyScene && (s.name == name || s.path == name));
			return new Scene(info?.handle ?? 0);
		}

		public static Scene GetSceneByBuildIndex(int buildIndex)
		{
			SceneInfo info = scenes.Find(s => s.loaded && s.buildIndex == buildIndex && s.handle != dontDestroyScene);
			return new Scene(info?.handle ?? 0);
		}

		// Host.SetActiveScene: activates the loaded scene of that name, or renames the active one.
		internal static void SetActiveSceneName(string name)
		{
			SceneInfo existing = scenes.Find(s => s.loaded && s.name == name && s.handle != dontDestroyScene);
			if (existing != null)
			{
				SetActiveScene(new Scene(existing.handle));
				return;
			}
			SceneInfo active = Info(activeHandle);
			active.name = name;
			active.buildIndex = buildScenes.IndexOf(name);
		}

		public static void LoadScene(string sceneName)
		{
			LoadScene(sceneName, LoadSceneMode.Single);
		}

		public static void LoadScene(string sceneName, LoadSceneMode mode)
		{
			LoadSceneAsync(sceneName, mode);
		}

		public static void LoadScene(int sceneBuildIndex, LoadSceneMode mode = LoadSceneMode.Single)
		{
			LoadSceneAsync(sceneBuildIndex, mode);
		}

		public static AsyncOperation LoadSceneAsync(string sceneName)
		{
			return LoadSceneAsync(sceneName, LoadSceneMode.Single);
		}

		public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode)
		{
			// Any name is queued and later loaded as a new, empty scene; Unity logs an error and
			// returns null for a scene that is not in the build settings.
			AsyncOperation operation = new AsyncOperation();
			pending.Add(new PendingLoad { name = sceneName, mode = mode, operation = operation });
			return operation;
		}

		public static AsyncOperation LoadSceneAsync(int sceneBuildIndex, LoadSceneMode mode = LoadSceneMode.Single)
		{
			// An index outside the build list becomes a scene named "Scene" plus the index, e.g.
			// "Scene7"; Unity logs an error and loads nothing.
			string name = sceneBuildIndex >= 0 && sceneBuildIndex < buildScenes.Count ? buildScenes[sceneBuildIndex] : "Scene" + sceneBuildIndex;
			return LoadSceneAsync(name, mode);
		}

		public static AsyncOperation UnloadSceneAsync(Scene scene)
		{
			AsyncOperation operation = new AsyncOperation();
			// An invalid scene is queued with a null entry that Unload skips, and the last loaded
			// scene can be unloaded; Unity rejects both.
			pending.Add(new PendingLoad { unload = Info(scene.handle), operation = operation });
			return operation;
		}

		public static AsyncOperation UnloadSceneAsync(string sceneName)
		{
			return UnloadSceneAsync(GetSceneByName(sceneName));
		}

		public static AsyncOperation UnloadSceneAsync(int sceneBuildIndex)
		{
			return UnloadSceneAsync(GetSceneByBuildIndex(sceneBuildIndex));
		}

		public static void MoveGameObjectToScene(GameObject go, Scene scene)
		{
			if (go.transform.parent != null)
			{
				Debug.LogError("Gameobject is not a root in a scene");
				return;
			}
			go.MoveToScene(scene.handle);
		}

		static void Unload(SceneInfo info)
		{
			if (info == null || !info.loaded)
			{
				return;
			}
			EngineLoop.DestroySceneObjects(handle => handle == info.handle);
			info.loaded = false;
			sceneUnloaded?.Invoke(new Scene(info.handle));
		}

		// Called at the start of a frame.
		internal static void RunPendingLoads()
		{
			foreach (PendingLoad load in pending.ToArray())
			{
				if (!load.operation.allowSceneActivation)
				{
					continue;
				}
				pending.Remove(load);
				if (load.name == null)
				{
					Unload(load.unload);
					load.operation.Complete();
					continue;
				}
				string name = Path.GetFileNameWithoutExtension(load.name);
				// A name without a slash leaves the path empty, e.g. loading "Level1" gives path
				// ""; in Unity every loaded scene has its asset path.
				string path = load.name.Contains("/") ? load.name : "";
				Scene previous = GetActiveScene();
				if (load.mode == LoadSceneMode.Single)
				{
					foreach (SceneInfo info in scenes.ToArray())
					{
						if (info.loaded && info.handle != dontDestroyScene)
						{
							Unload(info);
						}
					}
				}
				SceneInfo loaded = AddScene(name, path, buildScenes.IndexOf(name));
				int hostActive = activeHandle;
				activeHandle = loaded.handle;
				Host.RaiseSceneLoading(name, load.mode);
				activeHandle = load.mode == LoadSceneMode.Single ? loaded.handle : hostActive;
				if (load.mode == LoadSceneMode.Single)
				{
					Time.levelLoadTime = Time.timeValue;
					activeSceneChanged?.Invoke(previous, new Scene(loaded.handle));
				}
				load.operation.Complete();
				try
				{
					sceneLoaded?.Invoke(new Scene(loaded.handle), load.mode);
				}
				catch (Exception e)
				{
					Debug.LogException(e);
				}
			}
		}
	}
}
