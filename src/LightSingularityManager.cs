/*
 * Keeps registries of placed lights and of the pooled LightSingularity objects that stand in for
 * groups of them, and decides when lights join, form or merge groups. Lights register through
 * AddLight, and LightSingularityExternal calls back here to find neighbours and to merge or create
 * groups; every grouping test is a distance check followed by a linecast against the block layer.
 * Whenever a block is placed, nearby lights rerun their connectivity so a new wall between them
 * can split a group. Awake must run before any light is placed, since it prepares the pool and
 * publishes this instance through ComponentManager.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using Sirenix.Serialization;
using System.Collections;
using Steamworks;
using UnityEngine;
using UnityEngine.Serialization;

public class LightSingularityManager : MonoBehaviour
{
    /// <summary>
    /// Every placed light, searched linearly by FindNearbyLights; destroyed entries are skipped
    /// there by a null check.
    /// </summary>
    [SerializeField] private List<LightSingularityExternal> lightSources = new List<LightSingularityExternal>(); // Store all lights in the scene that are currently being tracked and active
    /// <summary>
    /// Active singularities; CheckToMergeSingularityWithOtherSingularities compares a new
    /// singularity against each of these.
    /// </summary>
    private List<LightSingularity> lightSingularites = new List<LightSingularity>(); // Store all lights in the scene that are currently being tracked and active

    [SerializeField] public ObjectPool lightSingularityPool;

    /// <summary>
    /// Largest distance, exclusive, at which a light may join a singularity or two singularities
    /// may merge.
    /// </summary>
    [SerializeField] public float singularityMergeRange = 5f;
    [SerializeField] public float baseSingularityRange = 6f;
    /// <summary>
    /// Search radius for neighbouring lights, used on placement, on connectivity updates and after
    /// a block is built.
    /// </summary>
    public float torchPlaceFindDistance = 3f;
    public float lightIntensityDividedByAmountMultiplier = 25f;

    Transform lockedPivotParent;

    IEnumerator singularityNullCheck;
    private void Awake()
    {
        // The pool is initialized before this instance is published, so CreateLightSingularity can
        // draw from it as soon as any light reaches the manager.
        lightSingularityPool.Initialize();
        ComponentManager<LightSingularityManager>.Value = this;

        // Singularities taken from the pool are parented under this transform.
        lockedPivotParent = SingletonGeneric<GameManager>.Singleton.lockedPivot;
    }
    private void OnEnable()
    {
        // Subscribed only while enabled, so a disabled manager does not regroup lights when blocks
        // are placed.
        BlockCreator.PlaceBlockCallStack += OnBlockIsCreated;
    }
    private void OnDisable()
    {
        BlockCreator.PlaceBlockCallStack -= OnBlockIsCreated;
    }

    private void OnBlockIsCreated(Block p_block, Network_Player p_player, bool isReplicating, int hotSlotIndex)
    {
        Vector3 blockPosition = p_block.transform.position;
        // Uses the plain distance test around the new block, without a linecast, so lights on
        // either side of a block that now cuts their view are still collected and rechecked.
        List<GameObject> externalsNearNewBlock = FindNearbyLights(((Component)p_block).transform, torchPlaceFindDistance, false);

        // Update connectivity
        for (int i = 0; i < externalsNearNewBlock.Count; i++)
        {
            // GetComponent finds a LightSingularityExternal here because lightSources only stores
            // those.
            LightSingularityExternal singularityLightComponent = externalsNearNewBlock[i].GetComponent<LightSingularityExternal>();
            singularityLightComponent.UpdateLightConnectivity();
        }
        // Checking singularities connectivitied were affected
        List<LightSingularity> affectedSingularites = FilterOutSingularitiesFromExternals(externalsNearNewBlock);
        for (int i = 0; i < affectedSingularites.Count; i++)
        {
            // Each affected singularity runs RecheckExternalConnection between the two passes, and
            // the second pass lets every nearby light settle against whatever that recheck
            // changed.
            affectedSingularites[i].RecheckExternalConnection();
        }

        for (int i = 0; i < externalsNearNewBlock.Count; i++)
        {
            LightSingularityExternal singularityLightComponent = externalsNearNewBlock[i].GetComponent<LightSingularityExternal>();
            singularityLightComponent.UpdateLightConnectivity();
        }
    }

    #region Lights
    public void AddLight(LightSingularityExternal p_lightExternal)
    {
        lightSources.Add(p_lightExternal);
    }
    public void RemoveLight(LightSingularityExternal p_lightExternal)
    {
        lightSources.Remove(p_lightExternal);       
    }

    /// <summary>
    /// Overload for singularities; the matching removal is RemoveLightSingularity, which also hands
    /// the object back to the pool.
    /// </summary>
    public void AddLight(LightSingularity p_lightSingularity)
    {
        lightSingularites.Add(p_lightSingularity);
    }
    public void RemoveLightSingularity(LightSingularity p_lightSingularity)
    {
        lightSingularites.Remove(p_lightSingularity);
        PoolManager.ReturnObject(p_lightSingularity.gameObject);
    }

    /// <summary>
    /// Skips the caller itself by instance id. With checkIfObstructed it measures between both
    /// lightOffsetPosition transforms and needs a clear linecast; without it, it measures from the
    /// caller's offset to the other light's root transform.
    /// </summary>
    public List<GameObject> FindNearbyLights(LightSingularityExternal from, float p_distance, bool checkIfObstructed)
    {
        List<GameObject> withinRangeInViewList = new List<GameObject>();

        for (int i = 0; i < lightSources.Count; i++)
        {
            if (lightSources[i] != null && from.gameObject.GetInstanceID() != lightSources[i].gameObject.GetInstanceID()) // It's not null AND the game object is not the same
            {
                if (checkIfObstructed) // CHECK OBSTRUCTED LIGHTS
                {
                    if (AreLightsInRangeAndInView(from.lightOffsetPosition, lightSources[i].lightOffsetPosition, p_distance))
                    {
                        withinRangeInViewList.Add(lightSources[i].gameObject); // Within range
                    }
                }
                else // CHECK ALL LIGHTS
                {
                    if (Vector3.Distance(from.lightOffsetPosition.position, lightSources[i].transform.position) < p_distance) // < DISTANCE SPECIFIED
                    {
                        withinRangeInViewList.Add(lightSources[i].gameObject); // Within range
                    }
                }              
            }
        }

        return withinRangeInViewList;
    }
    /// <summary>
    /// Unlike the other overload this one excludes no light, and its plain test measures from the
    /// given transform to each light's lightOffsetPosition.
    /// </summary>
    public List<GameObject> FindNearbyLights(Transform from, float p_distance, bool checkIfObstructed) // OVERLOAD METHOD
    {
        List<GameObject> withinRangeInViewList = new List<GameObject>();

        for (int i = 0; i < lightSources.Count; i++)
        {
            if (lightSources[i] != null) // It's not null
            {
                if (checkIfObstructed) // CHECK OBSTRUCTED LIGHTS
                {
                    if (AreLightsInRangeAndInView(from, lightSources[i].lightOffsetPosition, p_distance))
                    {
                        withinRangeInViewList.Add(lightSources[i].gameObject); // Within range
                    }
                }
                else // CHECK ALL LIGHTS
                {
                    if (Vector3.Distance(from.transform.position, lightSources[i].lightOffsetPosition.position) < p_distance) // < DISTANCE SPECIFIED
                    {
                        withinRangeInViewList.Add(lightSources[i].gameObject); // Within range
                    }
                }
            }
        }

        return withinRangeInViewList;
    }
    #endregion

    #region Singularities
    GameObject CreateLightSingularity()
    {
        // Takes an object from the pool and parents it under lockedPivotParent.
        GameObject component = lightSingularityPool.GetObject(true);
        component.transform.SetParent(lockedPivotParent);      

        return component;
    }

    /// <summary>
    /// Joins p_external to the nearest enabled singularity within singularityMergeRange and regrows
    /// its range as baseSingularityRange plus the furthest member's distance plus the member count:
    /// with base 6, a furthest member 2.5 away and 3 members the range becomes 11.5. Returns false
    /// and changes nothing when no singularity qualifies.
    /// </summary>
    public bool MergeLightToSingularity(LightSingularityExternal p_external, List<LightSingularity> p_singularities)
    {
        LightSingularity singularity = FindClosestViableSingularity(p_singularities, p_external);
        if (singularity != null)
        {
            p_external.SetAsPartOfSingularity(true, singularity);

            singularity.AddExternalToExternalList(p_external);

            // Furthest-member data is refreshed before the range formula reads it; the position is
            // averaged only afterwards.
            singularity.UpdateFurthestExternalInfo();
            singularity.SetLightRange(baseSingularityRange + singularity.GetDistanceToFurthestAwayExternal() + singularity.GetExternals().Count);
            singularity.AverageOutSingularityPosition();
            return true;
        }
       
        return false;
    }

    /// <summary>
    /// Disabled lights are skipped and distance must be strictly under singularityMergeRange; null
    /// comes back for an empty list or when nothing qualifies.
    /// </summary>
    public LightSingularity FindClosestViableSingularity(List<LightSingularity> p_singularities, LightSingularityExternal p_to)
    {
        float nearestDist = Mathf.Infinity;
        LightSingularity nearestSingularity = null;

        for (int i = 0; i < p_singularities.Count; i++)
        {
            if (!p_singularities[i].LightComponent.enabled) continue;
            float distance = Vector3.Distance(p_singularities[i].transform.position, p_to.transform.position);
            if (distance < nearestDist && distance < singularityMergeRange)
            {
                nearestDist = distance;
                nearestSingularity = p_singularities[i];
            }
        }

        return nearestSingularity;
    }

    public void CreateNewSingularityFromMultiple(List<GameObject> p_lightGameObjects)
    {
        // An empty list creates no singularity.
        if (p_lightGameObjects.Count >= 1)
        {
            GameObject singularityObj = CreateLightSingularity();

            LightSingularity singularityComponent = singularityObj.GetComponent<LightSingularity>();
            // Empties the member list of the pooled object so only p_lightGameObjects end up in
            // it.
            singularityComponent.GetExternals().Clear(); // EXPERIMENTAL 
            // The default range of 2 is overwritten by ModifySingularitysLight below; intensity
            // and the enabled flag stay as set here.
            SetLightDefaults(singularityComponent);

            // Registered before the merge check, which skips this entry by reference.
            lightSingularites.Add(singularityComponent);

            SetExternalsAsPartOfSingularity(singularityComponent, p_lightGameObjects);
            // The position is averaged over the new members before the range is derived from the
            // furthest one.
            singularityComponent.AverageOutSingularityPosition();

            ModifySingularitysLight(p_lightGameObjects, singularityComponent);
            CheckToMergeSingularityWithOtherSingularities(singularityComponent);
        }
    }

    #region Singularity Utility

    // Get every singularity that is involved in externals list
    public List<LightSingularity> FilterOutSingularitiesFromExternals(List<GameObject> p_lightGameObjects)
    {
        // Each singularity is listed once even when several given lights belong to it; lights
        // outside any singularity add nothing.
        List<LightSingularity> primaryList = new List<LightSingularity>();

        for (int i = 0; i < p_lightGameObjects.Count; i++)
        {
            LightSingularityExternal externalComponent = p_lightGameObjects[i].GetComponent<LightSingularityExternal>();

            if (externalComponent.IsSingularity)
            {
                if (!primaryList.Contains(externalComponent.MorphedLightSingularity))
                {
                    primaryList.Add(externalComponent.MorphedLightSingularity);
                }
            }
        }
        return primaryList;
    }
    private void SetLightDefaults(LightSingularity singularity)
    {
        singularity.LightComponent.intensity = 1.5f;
        singularity.LightComponent.enabled = true;
        singularity.LightComponent.range = 2f;
    }
    private void SetExternalsAsPartOfSingularity(LightSingularity p_singularity, List<GameObject> p_lightGameObjects)
    {
        for (int i = 0; i < p_lightGameObjects.Count; i++)
        {
            LightSingularityExternal external = p_lightGameObjects[i].GetComponent<LightSingularityExternal>();
            // Sets both sides of the link: the light's own membership fields and an entry in the
            // singularity's list.
            external.SetAsPartOfSingularity(true, p_singularity);
            p_singularity.AddExternalToExternalList(external);
           
        }
    }
    private void ModifySingularitysLight(List<GameObject> otherLights, LightSingularity p_singualrityLight)
    {
        // Get furthest away from average position and set + add distance
        p_singualrityLight.UpdateFurthestExternalInfo();
        // Same formula as in MergeLightToSingularity: base 6, a furthest member 1 away and 2
        // members give a range of 9.
        p_singualrityLight.SetLightRange(baseSingularityRange + p_singualrityLight.GetDistanceToFurthestAwayExternal() + p_singualrityLight.GetExternals().Count);
    }

    public void CheckToMergeSingularityWithOtherSingularities(LightSingularity p_singularity)
    {
        for (int i = 0; i < lightSingularites.Count; i++)
        {
            if (p_singularity != lightSingularites[i])
            {
                // Uses the Light overload, measuring between the two light components' positions
                // with singularityMergeRange.
                if (AreLightsInRangeAndInView(p_singularity.LightComponent, lightSingularites[i].LightComponent, singularityMergeRange))
                {
                    p_singularity.MergeWithOtherSingularity(lightSingularites[i]);

                }
            }
        }
    }

    #endregion
    #endregion

    #region Raycasting
    public bool AreLightsInRangeAndInView(Light p_from, Light p_to, float p_range)
    {
        // Distance is checked first so a linecast is cast only for pairs already in range; the
        // test is strict, so a pair exactly p_range apart fails.
        if (Vector3.Distance(p_from.transform.position, p_to.transform.position) < p_range)
        {
            if (AreLightsInView(p_from, p_to))
            {
                return true;
            }
            else return false;
        } 
        else return false;
    }
    public bool AreLightsInRangeAndInView(Transform p_from, Transform p_to, float p_range)
    {
        if (Vector3.Distance(p_from.position, p_to.position) < p_range)
        {
            if (AreLightsInView(p_from, p_to))
            {
                return true;
            }
            else return false;
        }
        else return false;
    }
    public bool AreLightsInView(Light p_from, Light p_to)
    {
        // Any hit on the block layer counts as blocked and trigger colliders are ignored; the red
        // line, kept for six seconds, marks the hit point in the scene view.
        if (Physics.Linecast(p_from.transform.position, p_to.transform.position, out RaycastHit raycastHit, (int)LayerMasks.MASK_Block, QueryTriggerInteraction.Ignore))
        {
            Debug.DrawLine(p_from.transform.position, raycastHit.point, Color.red, 6f);
            return false;
        }

        return true;
    }
    public bool AreLightsInView(Transform p_from, Transform p_to)
    {
        // Transform version of the same blocked-view test.
        if (Physics.Linecast(p_from.position, p_to.position, out RaycastHit raycastHit, (int)LayerMasks.MASK_Block, QueryTriggerInteraction.Ignore))
        {
            Debug.DrawLine(p_from.position, raycastHit.point, Color.red, 6f);
            return false;
        }

        return true;
    }
    #endregion
}
