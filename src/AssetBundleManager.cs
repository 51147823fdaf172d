/*
 * Loads one asset bundle of landmark scenes from StreamingAssets/AssetBundles and loads its scenes
 * additively, then passes each loaded landmark to the sibling AssetBundleHooker. When the game
 * scene loads, atStartSetting decides what happens: LoadBundleAndScenes starts the bundle
 * coroutine and scene loading, DoNotLoad only marks all scenes as loaded, and LoadBundle does
 * nothing at that point. Scene loading first waits for the bundle, then loads each scene path.
 * When every load has finished, it unloads the bundle but keeps the loaded objects, fires the
 * hooker's assets-loaded event, sorts the landmarks into the hooker and sets IsAllScenesLoaded.
 * Static flags keep this state across instances, since only the first instance survives Awake.
 */
using System;
using System.Collections;
using System.IO;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

[RequireComponent(typeof(AssetBundleHooker))]
public class AssetBundleManager : MonoBehaviour, SceneEventInterface
{
    /// <summary>
    /// If true, scenes load through the coroutine; if false, they load with the synchronous
    /// LoadScene path.
    /// </summary>
    public bool loadScenesAsync = true;
    public enum AtStartSetting
    {
        DoNotLoad,
        LoadBundle,
        LoadBundleAndScenes,
    }

    public AtStartSetting atStartSetting;
    /// <summary>
    /// When false, each async load is held until its progress reaches 0.9, and activation is
    /// allowed after that.
    /// </summary>
    public bool allowSceneActivation;
    [SerializeField] private List<AsyncedLandmark> asyncedLandmarks;
    [SerializeField] private string assetBundleTag;

    private string fileDirectory;

    public List<AsyncedLandmark> AsyncedLandmarks
    {
        get { return asyncedLandmarks; }
    }

    public bool IsBundleLoaded
    {
        // This is true as soon as the bundle object exists, even before any scene has loaded.
        get { return bundleLandmark != null; }
    }

    public static bool IsAllScenesLoaded
    {
        get { return allScenesLoaded; }
        set { allScenesLoaded = value; }
    }

    private AssetBundleHooker assetHooker;

    private AssetBundle bundleLandmark;

    public static bool isInitialized = false;
    /// <summary>
    /// The path is built once, in the static initializer, from StreamingAssets.
    /// </summary>
    private static string fullFilePath = Application.streamingAssetsPath + "/AssetBundles";

    private static bool allScenesLoaded = false;
    /// <summary>
    /// This stays true if the bundle loads as null, so later calls to LoadBundleFromFileAsync exit
    /// at once.
    /// </summary>
    private static bool startedLoadingBundle = false;
    private static bool startedLoadingScenes = false;

    private Coroutine loadSceneEnumerator, loadBundleEnumerator;

    private void OnApplicationQuit()
    {
        StopAllCoroutines();
        UnloadBundle(true);
    }

    private void Awake()
    {
        if (isInitialized)
        {
            // Only the first instance lives on; any later one destroys its whole GameObject.
            Destroy(this.gameObject);
            return;
        }
        DontDestroyOnLoadManager.AddGameObject(this.gameObject);
        asyncedLandmarks = new List<AsyncedLandmark>();
        CreateAssetBundleDirectory();

        if (assetHooker == null)
        {
            assetHooker = GetComponent<AssetBundleHooker>();
        }

        // Scene loads are watched so loading can begin when the game scene arrives.
        SceneManager.sceneLoaded += SceneLoad;
        isInitialized = true;
    }

    private void Start()
    {
        if (GameManager.QuickStartGame && atStartSetting == AtStartSetting.DoNotLoad)
        {
            // With quick start and no loading, scenes are marked loaded here so code waiting on
            // the flag is not held up.
            AssetBundleManager.IsAllScenesLoaded = true;
        }
    }

    private void SceneLoad(Scene scene, LoadSceneMode mode)
    {
        if (scene.name == Raft_Network.GameSceneName)
        {
            OnLoadGame();
        }
    }

    public void LoadAssetBundle()
    {
        loadBundleEnumerator = StartCoroutine(LoadBundleFromFileAsync());
    }

    public void AddLandmarksToHooker()
    {
        for (int i = 0; i < asyncedLandmarks.Count; i++)
        {
            assetHooker.SortIntoCorrectList(asyncedLandmarks[i]);
        }
    }

    public void OnLoadGame()
    {
        switch (atStartSetting)
        {
            case AtStartSetting.LoadBundleAndScenes:
                {
                    if (startedLoadingBundle == false)
                    {
                        LoadAssetBundle();
                    }

                    // Both loads can start in the same frame, because scene loading waits for the
                    // bundle itself.
                    if (!IsAllScenesLoaded)
                    {
                        StartSceneLoading();
                    }
                    break;
                }
            case AtStartSetting.DoNotLoad:
                {
                    IsAllScenesLoaded = true;
                    break;
                }

            case AtStartSetting.LoadBundle:
                // LoadBundle does nothing at game load, so LoadAssetBundle has to be called from
                // elsewhere.
                break;
        }
    }

    public void StartSceneLoading()
    {
        if (loadScenesAsync)
        {
            // In the async path, the static flag blocks a second scene-loading coroutine.
            if (startedLoadingScenes == false)
            {
                loadSceneEnumerator = StartCoroutine(LoadScenePaths());
            }
        }
        else
        {
            LoadScenePathsNonAsync();
        }
    }

    public void UnloadScene(string p_sceneName)
    {
        Scene scene = SceneManager.GetSceneByName(p_sceneName);
        SceneManager.UnloadSceneAsync(scene);
    }

    public void SetAllLandmarksActivity(bool value)
    {
        for (int i = 0; i < asyncedLandmarks.Count; i++)
        {
            // Landmarks whose load has not finished are skipped.
            if (asyncedLandmarks[i].aO.isDone)
            {
                GameObject[] temp = GetGameObjectsFromScene(asyncedLandmarks[i].sceneName);
                if (temp != null)
                {
                    for (int j = 0; j < temp.Length; j++)
                    {
                        temp[j].SetActive(value);
                    }
                }
            }
        }
    }

    //Disable or re-enable specific landmarks
    public bool SetSpecificLandmarkActivity(string p_landMarkName, bool value)
    {
        for (int i = 0; i < asyncedLandmarks.Count; i++)
        {
            if (asyncedLandmarks[i].sceneName == p_landMarkName)
            {
                if (asyncedLandmarks[i].aO.isDone)
                {
                    GameObject[] temp = GetGameObjectsFromScene(asyncedLandmarks[i].sceneName);
                    if (temp != null)
                    {
                        for (int j = 0; j < temp.Length; j++)
                        {
                            temp[j].SetActive(value);
                        }
                        // Returns true on the first matching landmark that has root objects;
                        // otherwise it returns false.
                        return true;
                    }
                }
            }
        }

        return false;
    }

    private static void CreateAssetBundleDirectory()
    {
        if (!Directory.Exists(fullFilePath))
        {
            Debug.Log("Path does not exists, creating folder AssetBundles");
            Directory.CreateDirectory(fullFilePath);
        }
    }

    #region SceneLoadingAndSorting
    private IEnumerator LoadSpecificScene(string specificSceneName)
    {
        // Polls once per frame until the bundle coroutine has stored the bundle.
        while (!IsBundleLoaded)
        {
            yield return null;
        }

        string[] scenePaths = bundleLandmark.GetAllScenePaths();
        for (int i = 0; i < scenePaths.Length; i++)
        {
            string sceneName = Path.GetFileNameWithoutExtension(scenePaths[i]);
            if (sceneName.Equals(specificSceneName))
            {
                AsyncOperation t_async = SceneManager.LoadSceneAsync(sceneName, LoadSceneMode.Additive);
                AsyncedLandmark t_landMark = new AsyncedLandmark(t_async, sceneName);
                asyncedLandmarks.Add(t_landMark);

                t_async.allowSceneActivation = allowSceneActivation;
                if (!t_async.allowSceneActivation)
                {
                    // An async scene load with activation turned off stops at progress 0.9 until
                    // activation is allowed.
                    while (t_async.progress < 0.9f)
                    {
                        yield return null;
                    }
                }

                t_async.allowSceneActivation = true;

                // Only this one scene is sorted into the hooker; IsAllScenesLoaded and the bundle
                // are left as they were.
                assetHooker.SortIntoCorrectList(t_landMark);

                yield break;
            }
        }
        // This is only reached when no scene path in the bundle matches the name.
        Debug.Log("Unable to find scene in bundle with name " + specificSceneName);
    }



    public void LoadScenePathsNonAsync()
    {
        if (bundleLandmark == null)
        {
            // If the bundle is not ready, the call is deferred to a coroutine that calls back once
            // it is.
            StartCoroutine(LoadScenePathsNonAsyncWhenBundleLoaded());
            return;
        }

        string[] scenePaths = bundleLandmark.GetAllScenePaths();
        for (int i = 0; i < scenePaths.Length; i++)
        {
            string sceneName = Path.GetFileNameWithoutExtension(scenePaths[i]);
            AsyncedLandmark t_landMark = new AsyncedLandmark(sceneName);

            // An additive LoadScene finishes on the next frame, but the scene handle is read right
            // away.
            SceneManager.LoadScene(scenePaths[i], LoadSceneMode.Additive);
            t_landMark.scene = SceneManager.GetSceneByName(sceneName);

            asyncedLandmarks.Add(t_landMark);
        }

        // Finishing is delayed by 0.1 seconds so the scenes can finish loading before the bundle
        // is unloaded and the landmarks are sorted.
        Invoke("waitAFrameCosWaitForSceneObjects", 0.1f);
    }

    private IEnumerator LoadScenePathsNonAsyncWhenBundleLoaded()
    {
        while (bundleLandmark == null)
        {
            yield return null;
        }
        LoadScenePathsNonAsync();
    }

    private void waitAFrameCosWaitForSceneObjects()
    {
        UnloadBundle(false);
        assetHooker.SendOnAssetsInBundleLoaded();
        AddLandmarksToHooker();
        startedLoadingScenes = false;
        IsAllScenesLoaded = true;
    }

    private IEnumerator LoadScenePaths()
    {
        // The flag is set before waiting, so repeated StartSceneLoading calls during the wait do
        // not start another coroutine.
        startedLoadingScenes = true;

        while (this.bundleLandmark == null)
        {
            yield return null;
        }

        string[] scenePaths = bundleLandmark.GetAllScenePaths();
        for (int i = 0; i < scenePaths.Length; i++)
        {
            string sceneName = Path.GetFileNameWithoutExtension(scenePaths[i]);
            AsyncOperation t_async = SceneManager.LoadSceneAsync(sceneName, LoadSceneMode.Additive);
            AsyncedLandmark t_landMark = new AsyncedLandmark(t_async, sceneName);
            asyncedLandmarks.Add(t_landMark);

            t_async.allowSceneActivation = allowSceneActivation;
            if (!t_async.allowSceneActivation)
            {
                while (t_async.progress < 0.9f)
                {
                    yield return null;
                }
            }

            // Activation is always allowed after the wait, so a held load finishes in the
            // background while the loop moves on.
            t_async.allowSceneActivation = true;
        }

        // Waits until every load operation, not just the last one, reports isDone.
        while (!CheckIfBundleIsLoaded())
        {
            yield return null;
        }

        // Unload(false) frees the bundle's file data but keeps the objects already loaded from it.
        UnloadBundle(false);
        assetHooker.SendOnAssetsInBundleLoaded();
        AddLandmarksToHooker();
        startedLoadingScenes = false;
        IsAllScenesLoaded = true;
    }



    private IEnumerator LoadBundleFromFileAsync()
    {
        if (IsBundleLoaded || startedLoadingBundle)
        {
            yield break;
        }

        startedLoadingBundle = true;

        AssetBundleCreateRequest assetBundleRequest = null;

        try
        {
            // An exception here is logged instead of being thrown, so the coroutine carries on.
            assetBundleRequest = AssetBundle.LoadFromFileAsync(fullFilePath + "/" + assetBundleTag);
        }
        catch (Exception exception)
        {
            Debug.LogError(exception);
        }

        // Yielding on the request pauses the coroutine until the bundle file has finished loading.
        yield return assetBundleRequest;

        bundleLandmark = assetBundleRequest.assetBundle;

        if (bundleLandmark == null)
        {
            yield break;
        }

        // The flag is cleared and the event is sent only when a bundle was actually loaded.
        startedLoadingBundle = false;
        assetHooker.SendBundleLoadedEvent();
    }

    public GameObject[] GetGameObjectsFromScene(string p_sceneName)
    {
        return SceneManager.GetSceneByName(Path.GetFileNameWithoutExtension(p_sceneName)).GetRootGameObjects();
    }

    #endregion

    public bool CheckIfBundleIsLoaded()
    {
        // Returns false at the first unfinished operation; with an empty list it returns true.
        bool loaded = true;
        for (int i = 0; i < asyncedLandmarks.Count; i++)
        {
            if (!asyncedLandmarks[i].aO.isDone)
            {
                loaded = false;
                return false;
            }
        }
        return loaded;
    }

    private void CheckIfSceneLoadingIsDone()
    {
        for (int i = 0; i < asyncedLandmarks.Count; i++)
        {
            if (asyncedLandmarks[i].aO.isDone)
            {
                // isSpawned mirrors whether each landmark's load operation has finished.
                asyncedLandmarks[i].isSpawned = true;
            }
            else
            {
                asyncedLandmarks[i].isSpawned = false;
            }
        }
    }

    private void UnloadBundle(bool removeObjects)
    {
        if (bundleLandmark != null)
        {
            // The argument decides whether objects already loaded from the bundle are destroyed
            // too. On quit it is true; after scene loading it is false.
            bundleLandmark.Unload(removeObjects);
        }
    }

    void SceneEventInterface.OnSceneEvent(SceneEvent sceneEvent)
    {
        if (sceneEvent == SceneEvent.QuitToMainMenu)
        {
            // Only the list is cleared; the static loading flags keep their values.
            asyncedLandmarks.Clear();
        }
    }
}
