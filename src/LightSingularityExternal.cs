/*
 * Tracks one placed light and keeps it grouped with nearby lights into a pooled LightSingularity
 * through LightSingularityManager. Placement registers the light and then either joins the nearest
 * viable singularity or asks the manager to build one from the lights it can see;
 * UpdateLightConnectivity repeats that decision later and drops the light from its singularity
 * when range or line of sight is lost. IsSingularity and MorphedLightSingularity record membership
 * and are set together. OnBlockPlaced must run before the other methods, since it fetches the
 * manager they all use.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Linq;

public class LightSingularityExternal : MonoBehaviour
{
    LightSingularityManager lightManager;

    [SerializeField] private bool isSingularity; // Is this Light a Light Singularity itself?
    [SerializeField] private LightSingularity morphedLightSingularity; // Has been morphed into a Light Singularity object.

    public Transform lightOffsetPosition;

    // Incase this item is destroyed outside of gameplay (returning to map)
    private bool hasBeenPlaced;

    public float lightRange = 3f;
    public float intensity = 1.5f;
    public Color lightColor;

    public bool IsSingularity { get => isSingularity; set => isSingularity = value; }
    public LightSingularity MorphedLightSingularity { get => morphedLightSingularity; set => morphedLightSingularity = value; }

    public void OnBlockPlaced()
    {
        lightManager = ComponentManager<LightSingularityManager>.Value;
        hasBeenPlaced = true;
        OnPlaceLight();
    }

    /// <summary>
    /// lightManager is only assigned in OnBlockPlaced, so objects that were never placed leave
    /// before touching it.
    /// </summary>
    public void OnDestroy()
    {
        if (!hasBeenPlaced) { return; }
        
        lightManager.RemoveLight(this);
        if (MorphedLightSingularity != null)
        {
            // When this light is the singularity's last member the whole singularity is dropped
            // and returned to the pool; otherwise only this light leaves and the singularity is
            // recalculated for the rest.
            if (MorphedLightSingularity.GetExternals().Count == 1)
            {
                MorphedLightSingularity.RemoveExternalFromList(this);
                lightManager.RemoveLightSingularity(MorphedLightSingularity);
                MorphedLightSingularity = null;
            }
            else DisconnectFromSingularity();
        }
    }

    public void SetAsPartOfSingularity(bool p_value, LightSingularity p_singularity)
    {  
        IsSingularity = p_value;
        MorphedLightSingularity = p_singularity;
    }

    public void OnPlaceLight()
    {
        lightManager.AddLight(this);
        ChooseWhichLightToBecome();             
    }

    public void ChooseWhichLightToBecome()
    {

        // The Transform overload is used, so neighbours are matched by range plus a clear linecast
        // from lightOffsetPosition.
        List<GameObject> externals = lightManager.FindNearbyLights(lightOffsetPosition, lightManager.torchPlaceFindDistance, true);
        List<LightSingularity> singularites = lightManager.FilterOutSingularitiesFromExternals(externals);

        // With no singularity nearby, all lights found become a new one; when nothing is found,
        // CreateNewSingularityFromMultiple creates nothing.
        if (singularites.Count < 1)
        {
            lightManager.CreateNewSingularityFromMultiple(externals);
            return; 
        }
        else if (singularites.Count >= 1)
        {
            // Each pass hands the whole list to MergeLightToSingularity; when no enabled
            // singularity lies within singularityMergeRange and at least two lights were found, a
            // new singularity is built from them instead.
            for (int i = 0; i < singularites.Count; i++)
            {
                if (!lightManager.MergeLightToSingularity(this, singularites))
                {
                    if (externals.Count >= 2) lightManager.CreateNewSingularityFromMultiple(externals);
                }
            }           
            return;
        }
    }
    public void UpdateLightConnectivity()
    {
        List<GameObject> externals = lightManager.FindNearbyLights(lightOffsetPosition, lightManager.torchPlaceFindDistance, true);
        List<LightSingularity> singularites = lightManager.FilterOutSingularitiesFromExternals(externals);

        if (singularites.Count <= 0)
        {
            lightManager.CreateNewSingularityFromMultiple(externals); // MAKE A NEW ONE
            return;
        }
        else if (singularites.Count >= 0)
        {
            for (int i = 0; i < singularites.Count; i++)
            {
                // A light already in a singularity is only tested for range and line of sight to
                // it and detached on failure; a free light tries to merge as in
                // ChooseWhichLightToBecome.
                if (IsSingularity)
                {
                    if (!CheckConnectivityToMorphedSingularity())
                    {
                        DisconnectFromSingularity();
                    }
                }
                else
                {
                    if (!lightManager.MergeLightToSingularity(this, singularites))
                    {
                        if (externals.Count >= 2) lightManager.CreateNewSingularityFromMultiple(externals);
                    }
                }
            }                
            return;
        }
    }

    bool CheckConnectivityToMorphedSingularity()
    {
        // Measures from lightOffsetPosition to the singularity's transform, using
        // torchPlaceFindDistance as the range.
        if (lightManager.AreLightsInRangeAndInView(((Component)lightOffsetPosition).transform, ((Component)MorphedLightSingularity).transform, lightManager.torchPlaceFindDistance))
        {         
            return true;
        }
        return false;
    }
    void DisconnectFromSingularity()
    {
        // The singularity's position, furthest-member data, range and intensity are recomputed for
        // its remaining members before this light's own membership fields are cleared.
        MorphedLightSingularity.RemoveExternalFromList(this);
        MorphedLightSingularity.AverageOutSingularityPosition();
        MorphedLightSingularity.UpdateFurthestExternalInfo();
        MorphedLightSingularity.UpdateLightRangeToProper(9f);
        MorphedLightSingularity.UpdateLightIntensity(1.5f);
        MorphedLightSingularity = null;
        IsSingularity = false;      
    }
}
