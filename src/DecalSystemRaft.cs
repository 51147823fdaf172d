using Knife.DeferredDecals;
using UnityEngine;

public class DecalSystemRaft : DeferredDecalsSystem
{
    private static bool initialized;

    private void Awake()
    {
        if (initialized) //Destroy the object if we're not a new host
        {
            Destroy(gameObject);
            return;
        }

        initialized = true; //A host was created
        DontDestroyOnLoadManager.AddGameObject(gameObject); //Make sure it doesn't get destroyed when loading scenes
    }
}
