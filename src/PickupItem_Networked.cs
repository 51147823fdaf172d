/*
 * Network side of a pickup. It decides whether the object may still be picked up, then removes or
 * hides it afterwards according to how it was spawned. Pooled and scene-placed objects are hidden
 * rather than destroyed, so CanBePickedUp treats an inactive one as already taken; other spawn
 * types are always allowed. Subclasses extend HandleOnPickedUp and OnRestored to keep extra
 * visuals in step with the object's active state.
 */
using Steamworks;
using System;
using UnityEngine;
using UnityEngine.SceneManagement;

public class PickupItem_Networked : MonoBehaviour_ID_Network
{
    public Action OnPickedUp;
    public ObjectSpawnType spawnType = ObjectSpawnType.Prefab;
    [HideInInspector]
    public ObjectSpawner spawner;

    [HideInInspector]
    public Scene originalScene;
    [HideInInspector]
    public uint uniqueSpawnableIndex; // For getting rid of tracked spawns that can move between scenes

    [HideInInspector]
    public int poolDuplicateIndex;

    [Header("Send pickup message to everyone")]
    public bool stopTrackUseRPC = true;

    public bool stopTrackingOnPickup;

    [Header("Optional old system, untrack behaviour automatically")]
    public MonoBehaviour_Network networkBehaviour;

    private PickupItem pickupItem;
    /// <summary>
    /// Looks up the sibling PickupItem on first use and caches it. If the object has none, the
    /// result stays null and the lookup repeats on each read.
    /// </summary>
    public PickupItem PickupItem
    {
        get
        {
            if (pickupItem != null)
            {
                return pickupItem;
            }

            pickupItem = GetComponent<PickupItem>();
            return pickupItem;
        }
    }

    /// <summary>
    /// A check for custom implementations to determine if an object CAN be picked up. (NOT if it should!)
    /// </summary>
    /// <returns>True if it's allowed to pick up the object</returns>
    public virtual bool CanBePickedUp()
    {
        switch (spawnType)
        {
            case ObjectSpawnType.AssetBundleScene:
                return true;

            case ObjectSpawnType.Addressable:
                return true;

            case ObjectSpawnType.NetworkBehaviour:
                return true;

            case ObjectSpawnType.Prefab:
                return true;

            // Pool and GameObject spawns are deactivated on pickup, so an inactive object reports
            // false here.
            case ObjectSpawnType.Pool:
                return gameObject.activeSelf;

            case ObjectSpawnType.GameObject:
                {
                    return gameObject.activeSelf;
                }

            default:
                return true;
        }
    }

    public virtual void HandleOnPickedUp()
    {
        switch (spawnType)
        {
            case ObjectSpawnType.Pool:
                {
                    PoolManager.ReturnObject(this.gameObject);
                }
                break;

            case ObjectSpawnType.GameObject:
                {
                    gameObject.SetActiveSafe(false);
                }
                break;

            case ObjectSpawnType.AssetBundleScene:
                {
                    gameObject.SetActiveSafe(false);

                    // SceneManager.MoveGameObjectToScene only accepts root objects, so the object
                    // is unparented first and then sent back to the scene it was spawned from.
                    transform.SetParent(null);
                    SceneManager.MoveGameObjectToScene(this.gameObject, originalScene);
                }
                break;

            case ObjectSpawnType.Addressable:
                {
                    gameObject.SetActive(false);
                    transform.SetParent(null);
                }
                break;

            case ObjectSpawnType.Prefab:
                {
                    // Destroy takes effect at the end of the frame, so subclass code that runs
                    // after this call still sees the object.
                    Destroy(this.gameObject);
                }
                break;

            case ObjectSpawnType.NetworkBehaviour:
                break;
        }
    }

    public virtual void OnRestored()
    {
    }
}
