/*
 * Stores landmarks from scenes loaded out of the asset bundle, grouped by a key taken from each
 * landmark's scene name, and answers lookups by key, unique index or scene name.
 * AssetBundleManager passes each loaded landmark to SortIntoCorrectList and calls the two send
 * methods to fire the static bundle events. The first instance to wake registers itself with
 * ComponentManager and survives scene loads. Quitting to the main menu clears the subscribers and
 * the dictionary.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using System.IO;
using System.Linq;

public class AssetBundleHooker : MonoBehaviour, SceneEventInterface
{
    public static System.Action OnBundleLoaded;
    public static System.Action OnBundleAssetsLoaded;

    /// <summary>
    /// Static, so the flag is shared by every instance; later instances skip registration in Awake.
    /// </summary>
    public static bool isInitialized = false;

    [SerializeField]
    public Dictionary<string, List<AsyncedLandmark>> landmarkDict = new Dictionary<string, List<AsyncedLandmark>>();

    private AssetBundleManager bundleManager;

    private void Awake()
    {
        if (isInitialized)
        {
            return;
        }

        isInitialized = true;
        ComponentManager<AssetBundleHooker>.Value = this;
        DontDestroyOnLoadManager.AddGameObject(this.gameObject);

        if (bundleManager == null)
        {
            bundleManager = GetComponent<AssetBundleManager>();
        }
    }


    #region LandmarkFunctions
    public int GetLandmarkCountFromAssetBundleKey(string bundleKey)
    {
        if (bundleManager == null)
        {
            bundleManager = GetComponent<AssetBundleManager>();
        }

        List<AsyncedLandmark> t_list = new List<AsyncedLandmark>();
        // TryGetValue sets t_list to null on a missing key, which is why null is checked next.
        landmarkDict.TryGetValue(bundleKey, out t_list);

        if (t_list == null || t_list.Count <= 0)
        {
            return 0;
        }

        return t_list.Count;
    }

    public List<AsyncedLandmark> GetLandmarksFromAssetBundleKey(string bundleKey)
    {
        if (bundleManager == null)
        {
            bundleManager = GetComponent<AssetBundleManager>();
        }

        List<AsyncedLandmark> t_list = new List<AsyncedLandmark>();
        // Returns null, not an empty list, when the key is missing.
        landmarkDict.TryGetValue(bundleKey, out t_list);

        return t_list;
    }

    public AsyncedLandmark GetRandomLandmarkFromAssetBundleKey(string bundleKey)
    {
        if (bundleManager == null)
        {
            bundleManager = GetComponent<AssetBundleManager>();
        }

        List<AsyncedLandmark> t_list = new List<AsyncedLandmark>();
        landmarkDict.TryGetValue(bundleKey, out t_list);

        if (t_list == null || t_list.Count <= 0)
        {
            return null;
        }

        int ran = UnityEngine.Random.Range(0, t_list.Count);
        return t_list[ran];
    }

    public AsyncedLandmark GetLandmarkFromUniqueIndex(int p_uniqueIndex)
    {
        if (bundleManager == null)
        {
            bundleManager = GetComponent<AssetBundleManager>();
        }

        foreach (KeyValuePair<string, List<AsyncedLandmark>> t_pair in landmarkDict)
        {
            for (int i = 0; i < t_pair.Value.Count; i++)
            {
                // Searches every key's list in turn and returns the first landmark whose index
                // matches, or null if none does.
                if ((long)t_pair.Value[i].landmark.uniqueLandmarkIndex == p_uniqueIndex)
                {
                    return t_pair.Value[i];
                }
            }
        }
        return null;
    }

    public GameObject GetLandmarkFromSceneName(string p_sceneName)
    {
        List<AsyncedLandmark> t_list = new List<AsyncedLandmark>();
        // The key used here is the text before the first '_'. For example, "Reef_01" looks in the
        // "Reef" list.
        string t_sceneName = p_sceneName.Split('_').First();
        landmarkDict.TryGetValue(t_sceneName, out t_list);

        if (t_list == null || t_list.Count <= 0)
        {
            Debug.Log("Unable to find landmark object by scenename" + p_sceneName);
            return null;
        }


        for (int i = 0; i < t_list.Count; i++)
        {
            if (t_list[i].sceneName == p_sceneName)
            {
                // On a match, the first root object of the scene is returned rather than the
                // stored landmark.
                return GetGameObjectsFromScene(p_sceneName)[0];
            }
        }

        Debug.Log("Unable to find landmark object by scenename" + p_sceneName);
        return null;
    }

    public GameObject[] GetGameObjectsFromScene(string p_sceneName)
    {
        return SceneManager.GetSceneByName(Path.GetFileNameWithoutExtension(p_sceneName)).GetRootGameObjects();
    }

    #endregion

    public void SortIntoCorrectList(AsyncedLandmark p_asyncedLandmark)
    {
        // The scene name needs at least one '#'. For example, "Path#Reef" is filed under "Reef",
        // while a name with no '#' is logged and dropped.
        string[] t_paths = p_asyncedLandmark.sceneName.Split('#');

        if (t_paths.Length < 2)
        {
            Debug.LogError("Can't sort landmark into list: " + p_asyncedLandmark.sceneName);
            return;
        }

        // The scene is found by its file name without extension, so the scene must already be
        // loaded for the root lookup to return anything.
        p_asyncedLandmark.scene = SceneManager.GetSceneByName(Path.GetFileNameWithoutExtension(p_asyncedLandmark.sceneName));

        GameObject[] t_sceneObjects = p_asyncedLandmark.scene.GetRootGameObjects();

        if (t_sceneObjects != null && t_sceneObjects.Length >= 1)
        {
            // The Landmark component is expected on the scene's first root object.
            p_asyncedLandmark.landmark = t_sceneObjects[0].GetComponent<Landmark>();
            if (p_asyncedLandmark.landmark == null)
            {
                Debug.LogError("Could not find Landmark script on object '" + t_sceneObjects[0].transform.name + "' in scene: " + p_asyncedLandmark.sceneName);
                return;
            }

            p_asyncedLandmark.landmark.Initialize();

            // The check prevents the same landmark from being listed twice if it is sorted again.
            if (!WorldManager.AllLandmarks.Contains(p_asyncedLandmark.landmark))
                WorldManager.AllLandmarks.Add(p_asyncedLandmark.landmark);
        }
        else
        {
            Debug.Log("Unable to find any sort of object on the asynced-landmark");
        }


        // The landmark is still filed when the scene had no root objects, but then its landmark
        // field is not set.
        string t_interactName = t_paths[1];
        if (!landmarkDict.ContainsKey(t_interactName))
        {
            landmarkDict.Add(t_interactName, new List<AsyncedLandmark>());
        }

        landmarkDict[t_interactName].Add(p_asyncedLandmark);
    }

    public void SendBundleLoadedEvent()
    {
        if (OnBundleLoaded != null)
        {
            OnBundleLoaded();
        }
    }

    public void SendOnAssetsInBundleLoaded()
    {
        if (OnBundleAssetsLoaded != null)
        {
            OnBundleAssetsLoaded();
        }
    }

    public void OnSceneEvent(SceneEvent sceneEvent)
    {
        if (sceneEvent == SceneEvent.QuitToMainMenu)
        {
            // Clearing both static events drops every subscriber, so listeners must subscribe
            // again for the next game.
            OnBundleLoaded = null;
            OnBundleAssetsLoaded = null;
            landmarkDict.Clear();
        }
    }
}
