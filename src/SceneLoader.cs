using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

/*
 * Loads the landmark scenes beside the game scene and then lets the session go on
 * (Raft_Network.IsAllLandmarksLoaded). It also holds the landmarks that are spawned as prefabs
 * (ObjectSpawnType.Addressable), found by their asset bundle key and unique index.
 */
public class SceneLoader : MonoBehaviour
{
	[Serializable]
	public class LandmarkData
	{
		public string assetBundleKey;
		public uint index;
		public GameObject prefab;
	}

	[SerializeField] private List<string> landmarkScenes = new List<string>();
	[SerializeField] private List<LandmarkData> landmarks = new List<LandmarkData>();

	private void Awake()
	{
		ComponentManager<SceneLoader>.Value = this;
	}

	public void LoadScenes()
	{
		StartCoroutine(LoadLandmarkScenes());
	}

	private IEnumerator LoadLandmarkScenes()
	{
		Raft_Network.IsAllLandmarksLoaded = false;
		foreach (string sceneName in landmarkScenes)
		{
			AsyncOperation operation = SceneManager.LoadSceneAsync(sceneName, LoadSceneMode.Additive);
			while (operation != null && !operation.isDone)
			{
				yield return null;
			}
		}
		Raft_Network.IsAllLandmarksLoaded = true;
	}

	public List<LandmarkData> GetLandmarksFromAssetBundleKey(string assetBundleKey)
	{
		return landmarks.FindAll(landmark => landmark.assetBundleKey == assetBundleKey);
	}

	public GameObject SpawnLandmarkFromUniqueIndex(int uniqueIndex)
	{
		LandmarkData data = landmarks.Find(landmark => landmark.index == uniqueIndex);
		if (data == null || data.prefab == null)
		{
			Helper.LogBuild("SceneLoader: no landmark with unique index " + uniqueIndex);
			return null;
		}
		return Instantiate(data.prefab);
	}
}
