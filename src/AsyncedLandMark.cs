/*
 * Holds one landmark scene: its load operation, its scene handle and name, and the Landmark found
 * in it.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

[System.Serializable]
public class AsyncedLandmark
{
    public bool isSpawned;
    [HideInInspector]
    public AsyncOperation aO;
    public Scene scene;
    public string sceneName;
    public Landmark landmark;

    public AsyncedLandmark(AsyncOperation p_aO, string p_sceneName)
    {
        this.aO = p_aO;
        this.sceneName = p_sceneName;
    }

    /// <summary>
    /// Used by the synchronous loading path, so aO stays null.
    /// </summary>
    public AsyncedLandmark(string p_sceneName)
    {
        this.sceneName = p_sceneName;
    }
}
