using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;

/*
 * Sits beside Raft_Network and changes the main scene (menu <-> game). It announces each step of the
 * change with Helper.BroadCastToScene: the game scene's listeners hear the end of their session while
 * they still exist, and the start events come before anything of the new session registers.
 */
public class LoadSceneManager : MonoBehaviour
{
	public static bool IsGameSceneLoaded { get; private set; }
	public static bool IsLoadingScene { get; private set; }

	private void Awake()
	{
		IsGameSceneLoaded = SceneManager.GetActiveScene().name == Raft_Network.GameSceneName;
		SceneManager.sceneLoaded += OnSceneLoaded;
	}

	private void OnDestroy()
	{
		SceneManager.sceneLoaded -= OnSceneLoaded;
	}

	public void LoadScene(string sceneName, bool additive)
	{
		if (IsLoadingScene)
		{
			return;
		}
		StartCoroutine(LoadSceneRoutine(sceneName, additive));
	}

	private IEnumerator LoadSceneRoutine(string sceneName, bool additive)
	{
		IsLoadingScene = true;
		bool toGameScene = sceneName == Raft_Network.GameSceneName;

		Helper.BroadCastToScene(SceneEvent.ChangingMainSceneStart);
		if (IsGameSceneLoaded)
		{
			Helper.BroadCastToScene(SceneEvent.PlayerLeftGame);
			Helper.BroadCastToScene(SceneEvent.WORLD_END);
			if (toGameScene)
			{
				Helper.BroadCastToScene(SceneEvent.RestartScene);
				Helper.BroadCastToScene(SceneEvent.ResetScene);
			}
			else
			{
				Helper.BroadCastToScene(SceneEvent.QuitToMainMenu);
				Helper.BroadCastToScene(SceneEvent.FromIslandToMainMenu);
			}
			Helper.BroadCastToScene(SceneEvent.AIDriver_Clear);
			Helper.BroadCastToScene(SceneEvent.Cleanup);
			Helper.BroadCastToScene(SceneEvent.Unload);
			IsGameSceneLoaded = false;
			Raft_Network.IsAllLandmarksLoaded = false;
		}

		if (toGameScene)
		{
			Helper.BroadCastToScene(SceneEvent.Start_Initialize);
			Helper.BroadCastToScene(SceneEvent.Start);
			Helper.BroadCastToScene(SceneEvent.Begin);
			Helper.BroadCastToScene(SceneEvent.Load);
			Helper.BroadCastToScene(SceneEvent.World_Created);
			Helper.BroadCastToScene(SceneEvent.LoadPlayers_Start);
			Helper.BroadCastToScene(SceneEvent.SessionStarted_RealWorld);
		}
		else
		{
			Helper.BroadCastToScene(SceneEvent.NavigatingMenus);
		}

		AsyncOperation operation = SceneManager.LoadSceneAsync(sceneName, additive ? LoadSceneMode.Additive : LoadSceneMode.Single);
		while (operation != null && !operation.isDone)
		{
			yield return null;
		}

		IsLoadingScene = false;
	}

	// Comes after the new scene's Awake and before its Start, so the session built in Start stays.
	private void OnSceneLoaded(Scene scene, LoadSceneMode mode)
	{
		if (!IsLoadingScene || scene.name != Raft_Network.GameSceneName)
		{
			return;
		}
		IsGameSceneLoaded = true;
		Helper.BroadCastToScene(SceneEvent.GameSceneStarted);
		Helper.BroadCastToScene(SceneEvent.Map_Gameplay);
		Helper.BroadCastToScene(SceneEvent.LoadingComplete);
		Helper.BroadCastToScene(SceneEvent.OnLoadComplete);
		SceneLoader sceneLoader = ComponentManager<SceneLoader>.Value;
		if (sceneLoader != null)
		{
			sceneLoader.LoadScenes();
		}
	}
}
