/*
 * Sets Unity's ambient light and reflections each frame and publishes a global shader darkness
 * value. Ambient colors come from the sky controller's current day profile unless the player
 * stands in subregions with environment probes. On each region update, the probes' colors are
 * blended by the player's distance to each region and stored. LateUpdate then moves the
 * RenderSettings colors toward that target and sets the reflection mode and intensity. After that
 * it turns the resulting sky brightness, or the probe region's particle modifier, into the
 * LightMultiply shader value.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.AzureSky;
using System;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using UnityEngine.Rendering;

public class SkyManager : MonoBehaviour
{
    [SerializeField]
    float lerpAmbientSpeed = 3f;
    [Range(0, 1)]
    [SerializeField]
    float defaultReflectionIntensity = 1;
    [Range(0, 1)]
    [SerializeField]
    float maxNightReflectionIntensity = 1;

    public AzureSkyController skyController;
    /// <summary>
    /// Refreshed every frame from the sky gradients; also the default color group that probe
    /// blending mixes with.
    /// </summary>
    EnvironmentProbe_ColorGroup currentSkyColorGroup = new EnvironmentProbe_ColorGroup();
    /// <summary>
    /// Null means no probe applies at the player's position and the plain sky colors are used.
    /// </summary>
    EnvironmentProbe_ColorGroup lastCalculatedEnvironmentColorGroup;
    SubregionComponent_EnvironmentProbe lastCalculatedEnvironmentProbeRegion;

    public static bool UsingCustomEnvironmentLight = false;

    public static ReflectionType ReflectionMode = ReflectionType.Resolution8;

    static int[] ReflectionResolutions = new int[] { 0, 8, 16, 32 };
    /// <summary>
    /// The integer value of ReflectionMode indexes this table, so the enum must map to 0–3.
    /// </summary>
    public static int DesiredReflectionResolution { get { return ReflectionResolutions[(int)ReflectionMode]; } }

    private void Awake()
    {
        // Probe blending is recalculated only when the region manager reports an update, not every
        // frame.
        RegionManager.OnRegionUpdate += OnRegionUpdate;
    }

    private void LateUpdate()
    {
        HandleEnvironmentLight();
        // Runs after HandleEnvironmentLight so the darkness reads this frame's blended ambient sky
        // color.
        CalculateRegionShaderDarkness();
    }

    private void HandleEnvironmentLight()
    {
        //This can be defined by either current sky controller gradient, environment probe or default sky gradient
        //The environment probe should thus take precedent over the sky gradient

        //fog color follows the ambient skylight

        //Update default ambient light color from sky controlller (for now)
        var _lightingProfile = skyController.currentDayProfile.lighting;
        if (_lightingProfile != null)
        {
            currentSkyColorGroup.skyColor = skyController.GetGradientValue(_lightingProfile.ambientSkyGradientColor, _lightingProfile.ambientSkyGradientColorIndex);
            currentSkyColorGroup.equatorColor = skyController.GetGradientValue(_lightingProfile.equatorGradientColor, _lightingProfile.equatorGradientColorIndex);
            currentSkyColorGroup.groundColor = skyController.GetGradientValue(_lightingProfile.groundGradientColor, _lightingProfile.groundGradientColorIndex);
        }

        // Set again here as well as in OnRegionUpdate, so the flag always matches whether a
        // blended group is present.
        UsingCustomEnvironmentLight = lastCalculatedEnvironmentColorGroup != null;

        //These are locals to prevent assigning them very frame
        //we don't own the colors we're getting from the environment light anyway
        Color envSkyColor = UsingCustomEnvironmentLight ? lastCalculatedEnvironmentColorGroup.skyColor : currentSkyColorGroup.skyColor;
        Color envSkyEquatorColor = UsingCustomEnvironmentLight ? lastCalculatedEnvironmentColorGroup.equatorColor : currentSkyColorGroup.equatorColor;
        Color envSkyGroundColor = UsingCustomEnvironmentLight ? lastCalculatedEnvironmentColorGroup.groundColor : currentSkyColorGroup.groundColor;
        // With lerpAmbientSpeed 3 at 60 fps, the factor is about 0.05, so each frame closes
        // roughly 5% of the remaining gap to the target.
        RenderSettings.ambientSkyColor = Color.Lerp(RenderSettings.ambientSkyColor, envSkyColor, Time.deltaTime * lerpAmbientSpeed);
        RenderSettings.ambientEquatorColor = Color.Lerp(RenderSettings.ambientEquatorColor, envSkyEquatorColor, Time.deltaTime * lerpAmbientSpeed);
        RenderSettings.ambientGroundColor = Color.Lerp(RenderSettings.ambientGroundColor, envSkyGroundColor, Time.deltaTime * lerpAmbientSpeed);

        //Only calculate reflection intensity when we don't force it off
        if (Cheat.ForceReflectionsOff)
        {
            // Each RenderSettings value is written only when it differs, so unchanged frames leave
            // it alone.
            if (RenderSettings.defaultReflectionMode != DefaultReflectionMode.Skybox)
            {
                RenderSettings.defaultReflectionMode = DefaultReflectionMode.Skybox;
            }
            if (RenderSettings.reflectionIntensity != 1)
            {
                RenderSettings.reflectionIntensity = 1;
            }
        }
        else
        {
            if (RenderSettings.defaultReflectionMode != DefaultReflectionMode.Custom)
            {
                RenderSettings.defaultReflectionMode = DefaultReflectionMode.Custom;
            }

            // With reflection rendering at Resolution0 the sky controller's own intensity is the
            // base; at any other resolution the serialized default is used.
            float newReflectionIntesity = (ReflectionMode == ReflectionType.Resolution0 ? skyController.reflectionIntensity : defaultReflectionIntensity);

            if(UsingCustomEnvironmentLight)
            {
                //if reflection render is disabled we use a different multiplier
                if (ReflectionMode == ReflectionType.Resolution0)
                {
                    newReflectionIntesity *= lastCalculatedEnvironmentColorGroup.reflectionModifierNone;
                } else
                {
                    newReflectionIntesity *= lastCalculatedEnvironmentColorGroup.reflectionModifier;
                }
                
            }

            // At bed time an intensity above the night cap is blended toward the cap as the night
            // goes on, and reaches it when the normalized night time is 1.
            if(newReflectionIntesity > maxNightReflectionIntensity && BedManager.BedTime())
            {
                newReflectionIntesity = Mathf.Lerp(newReflectionIntesity, maxNightReflectionIntensity, BedManager.GetNormalizedNightTime());
            }

            if(RenderSettings.reflectionIntensity != newReflectionIntesity)
            {
                RenderSettings.reflectionIntensity = newReflectionIntesity;
            }
        }        
    }

    public static float normalizedDistanceToZone = 0;

    //Converts Accurate sky color to shader darkness
    void CalculateRegionShaderDarkness()
    {
        float newDarkness = 0;

        // With no probe region, darkness is the HSV brightness of the current ambient sky color;
        // otherwise the probe's particle intensity modifier is used directly.
        if(lastCalculatedEnvironmentProbeRegion == null)
        {
            //Convert (calculated) ambient sky color into shader darkness
            float hue, saturation, brightness = 0;
            Color.RGBToHSV(RenderSettings.ambientSkyColor, out hue, out saturation, out brightness);

            newDarkness = brightness;
        } else
        {
            newDarkness = lastCalculatedEnvironmentProbeRegion.probeSettings.particleIntensityModifier;
        }

        Shader.SetGlobalFloat("LightMultiply", newDarkness);
    }





    void OnRegionUpdate()
    {
        Transform playerTransform = Network_Player.LocalPlayerCameraTransform;
        if(playerTransform != null)
        {
            // The current sky colors act as the default group, and the timeline time picks each
            // probe's custom colors for this moment.
            lastCalculatedEnvironmentColorGroup = CalculateLightFromPosition(playerTransform.position, currentSkyColorGroup, skyController.TimelineGradientTime);
            UsingCustomEnvironmentLight = lastCalculatedEnvironmentColorGroup != null;
        }
    }

    public void EnterZone()
    {
    }

    public void ExitZone()
    {
    }

    EnvironmentProbe_ColorGroup CalculateLightFromPosition(Vector3 position, EnvironmentProbe_ColorGroup defaultColorGroup, float currentTime)
    {
        // Gathers one weighted entry per probe subregion that has a positive importance at the
        // position.
        List<EnvironmentProbe_ColorWeight> allprobeColors = new List<EnvironmentProbe_ColorWeight>();
        allprobeColors.Clear();

        float totalDistanceImportance = 0;

        lastCalculatedEnvironmentProbeRegion = null;
        bool didHaveEnvironmentProbe = false;
        foreach(Subregion subRegion in RegionManager.CurrentSubregions)
        {
            var environmentComponent = subRegion.GetSubRegionComponent<SubregionComponent_EnvironmentProbe>();

            if(!didHaveEnvironmentProbe)
            {
                // A subregion without a probe clears the stored probe region only while no probe
                // has been seen yet, so any probe found later in the loop still wins.
                if(environmentComponent == null)
                {
                    lastCalculatedEnvironmentProbeRegion = null;
                }
            }
            

            if (environmentComponent != null)
            {
                didHaveEnvironmentProbe = true;

                // The last probe subregion in iteration order is kept, even when its importance at
                // the position is zero.
                lastCalculatedEnvironmentProbeRegion = environmentComponent;

                //get the importance of this environment probe and add it to the total
                //this is to get a value to normalize the blend later
                float importance = subRegion.regionArea.GetNormalizedDistanceToPoint(position);
                if (importance > 0)
                {
                    totalDistanceImportance += importance;

                    //save all importances so we can normalize them
                    EnvironmentProbe_ColorWeight colorWeight = new EnvironmentProbe_ColorWeight(
                        //Get color based on current time of this probe or use default color if we've opted for that
                        environmentComponent.probeSettings.customAmbientColors ? environmentComponent.GetSkyColor(currentTime) : (defaultColorGroup.skyColor * environmentComponent.probeSettings.ambientModifier),
                        environmentComponent.probeSettings.customAmbientColors ? environmentComponent.GetEquatorColor(currentTime) : (defaultColorGroup.equatorColor * environmentComponent.probeSettings.ambientModifier),
                        environmentComponent.probeSettings.customAmbientColors ? environmentComponent.GetGroundColor(currentTime) : (defaultColorGroup.groundColor * environmentComponent.probeSettings.ambientModifier),
                        environmentComponent.probeSettings.reflectionMultiplier,
                        environmentComponent.probeSettings.reflectionMultiplierNone,
                        //color modifier based on the distance from the point to this region
                        importance
                        );

                    allprobeColors.Add(colorWeight);
                }
            }
        }

        // No probe has influence here, so null is returned, which switches HandleEnvironmentLight
        // back to the plain sky colors.
        if (totalDistanceImportance == 0)
        {
            return null;
        }

        //Add default sky color so the regions with an environment probe don't completely destroy the outside world
        if (totalDistanceImportance < 1)
        {
            // The sky fills the leftover weight: one probe with importance 0.3 adds a sky entry
            // with weight 0.7 and reflection modifiers of 1.
            allprobeColors.Add(new EnvironmentProbe_ColorWeight(defaultColorGroup.skyColor, defaultColorGroup.equatorColor, defaultColorGroup.groundColor, 1, 1, 1 - totalDistanceImportance));
        }

        //Get Fully averaged color
        return AverageColorsWeightBased(allprobeColors.ToArray());
    }

    /// <summary>
    /// One entry is returned as is. For several, each weighted channel is scaled to 0–255 and
    /// squared. The sums are divided by the number of entries, the square root is taken, and the
    /// result is passed to Helper.MapValue with the bounds 0, 255, 0 and 1.
    /// </summary>
    EnvironmentProbe_ColorGroup AverageColorsWeightBased(params EnvironmentProbe_ColorWeight[] colorWeights)
    {
         //Only use the sum mechanic when needed
        if(colorWeights.Length == 1)
        {
            // A single entry skips the square and root steps and is taken as its
            // ColorGroupWeighted.
            return colorWeights[0].ColorGroupWeighted;
        }

        EnvironmentProbe_ColorGroup weightedColorGroup = new EnvironmentProbe_ColorGroup(Color.black, Color.black, Color.black, 1, 1);

        float sumReflection = 0;
        float sumReflectionNone = 0;

        //Use the summation technique without division for less calculations
        foreach (EnvironmentProbe_ColorWeight colorWeight in colorWeights)
        {
            sumReflection += colorWeight.ReflectionModifierWeighted;
            sumReflectionNone += colorWeight.ReflectionModifierNoneWeighted;


            // Example: weighted red values of 0.2 and 0.4 become 51 and 102, and squared they give
            // 2601 and 10404, so the sum is 13005.
            weightedColorGroup.skyColor.r += Mathf.Pow(255 * colorWeight.SkyColorWeighted.r, 2);
            weightedColorGroup.skyColor.g += Mathf.Pow(255 * colorWeight.SkyColorWeighted.g, 2);
            weightedColorGroup.skyColor.b += Mathf.Pow(255 * colorWeight.SkyColorWeighted.b, 2);
            weightedColorGroup.equatorColor.r += Mathf.Pow(255 * colorWeight.EquatorColorWeighted.r, 2);
            weightedColorGroup.equatorColor.g += Mathf.Pow(255 * colorWeight.EquatorColorWeighted.g, 2);
            weightedColorGroup.equatorColor.b += Mathf.Pow(255 * colorWeight.EquatorColorWeighted.b, 2);
            weightedColorGroup.groundColor.r += Mathf.Pow(255 * colorWeight.GroundColorWeighted.r, 2);
            weightedColorGroup.groundColor.g += Mathf.Pow(255 * colorWeight.GroundColorWeighted.g, 2);
            weightedColorGroup.groundColor.b += Mathf.Pow(255 * colorWeight.GroundColorWeighted.b, 2);
        }

        //Average the reflections
        weightedColorGroup.reflectionModifier = Mathf.Clamp01(sumReflection / colorWeights.Length);
        // Reflection modifiers are plain means over the entry count, clamped to 0–1.
        weightedColorGroup.reflectionModifierNone = Mathf.Clamp01(sumReflectionNone / colorWeights.Length);


        // Color division also divides alpha, so alpha is set back to 1 after each color below.
        weightedColorGroup.skyColor /= (colorWeights.Length);
        weightedColorGroup.equatorColor /= (colorWeights.Length);
        weightedColorGroup.groundColor /= (colorWeights.Length);

        // Continuing the example, 13005 / 2 = 6502.5, and its square root is about 80.6 on the
        // 0–255 scale before MapValue.
        weightedColorGroup.skyColor.r = Helper.MapValue(0, 255, Mathf.Sqrt(weightedColorGroup.skyColor.r), 0, 1);
        weightedColorGroup.skyColor.g = Helper.MapValue(0, 255, Mathf.Sqrt(weightedColorGroup.skyColor.g), 0, 1);
        weightedColorGroup.skyColor.b = Helper.MapValue(0, 255, Mathf.Sqrt(weightedColorGroup.skyColor.b), 0, 1);
        weightedColorGroup.skyColor.a = 1;

        weightedColorGroup.equatorColor.r = Helper.MapValue(0, 255, Mathf.Sqrt(weightedColorGroup.equatorColor.r), 0, 1);
        weightedColorGroup.equatorColor.g = Helper.MapValue(0, 255, Mathf.Sqrt(weightedColorGroup.equatorColor.g), 0, 1);
        weightedColorGroup.equatorColor.b = Helper.MapValue(0, 255, Mathf.Sqrt(weightedColorGroup.equatorColor.b), 0, 1);
        weightedColorGroup.equatorColor.a = 1;

        weightedColorGroup.groundColor.r = Helper.MapValue(0, 255, Mathf.Sqrt(weightedColorGroup.groundColor.r), 0, 1);
        weightedColorGroup.groundColor.g = Helper.MapValue(0, 255, Mathf.Sqrt(weightedColorGroup.groundColor.g), 0, 1);
        weightedColorGroup.groundColor.b = Helper.MapValue(0, 255, Mathf.Sqrt(weightedColorGroup.groundColor.b), 0, 1);
        weightedColorGroup.groundColor.a = 1;


        return weightedColorGroup;
    }
}

/// <summary>
/// Plain holder for the three ambient colors and the two reflection multipliers; the parameterless
/// constructor leaves every color at all zeros and both modifiers at 0.
/// </summary>
[Serializable]
public class EnvironmentProbe_ColorGroup
{
    public Color skyColor;
    public Color equatorColor;
    public Color groundColor;

    public float reflectionModifier;
    public float reflectionModifierNone;

    public EnvironmentProbe_ColorGroup() { }

    public EnvironmentProbe_ColorGroup(Color skyColor, Color equatorColor, Color groundColor, float reflectionModifier, float reflectionModifierNone)
    {
        this.skyColor = skyColor;
        this.equatorColor = equatorColor;
        this.groundColor = groundColor;

        this.reflectionModifier = reflectionModifier;
        this.reflectionModifierNone = reflectionModifierNone;
    }
}
