/*
 * Loads a scene additively in a coroutine and logs once it has finished; the overload that takes
 * an index has an empty body.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;

public class AsyncLoaderManager : MonoBehaviour
{
    public string testSceneName;

    public void LoadSceneAsync(int p_sceneIndex)
    {

    }

    public void LoadTestScene()
    {
        StartCoroutine(LoadSceneAsync(testSceneName));
    }

    public IEnumerator LoadSceneAsync(string p_sceneName)
    {
        AsyncOperation async = SceneManager.LoadSceneAsync(p_sceneName, LoadSceneMode.Additive);

        // Polls once per frame until Unity reports the additive load as done.
        while (!async.isDone)
        {
            yield return null;
        }

        Debug.Log("Should be finished loading now");
    }

}
