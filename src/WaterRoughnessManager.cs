/*
 * Drives the blend weights of the water profiles from the current weather and derives a 0–1
 * roughness from them. On the host, Update builds target weights from the weather each frame; on
 * other clients it uses the last list passed to SetWeightMessage. LerpWater then moves the blend
 * weights toward the targets, sums each profile's wind speed times its target weight into
 * Roughness, refreshes the blend and passes the roughness to the sound manager.
 */
using System;
using System.Collections.Generic;
using FMODUnity;
using UltimateWater;
using UnityEngine;

public class WaterRoughnessManager : MonoBehaviour
{
    private static float roughness;
    public static bool RoughForAnimals => Roughness > 0.6f;
    public static float Roughness {
        get => roughness;
        // Stores the value divided by 14 and clamped to 0–1, e.g. a summed wind speed of 7 gives
        // 0.5; RoughForAnimals is true above 0.6, which is a wind sum above 8.4.
        set => roughness = Mathf.Clamp01(value / maxRoughness);
    }

    private static float maxRoughness = 14f;

    public WaterProfile antiBobProfile;
    WaterProfileBlend waterProfileBlend;
    SoundManager soundManager;

    private List<float> weightsCache = new List<float>();
    public List<float> WaterProfileWeights => waterProfileBlend._Weights;

    List<float> weightMessage;
    void Awake() {
        if (waterProfileBlend == null) {
            waterProfileBlend = FindObjectOfType<WaterProfileBlend>();
        }
    }

    void Start()
    {
        soundManager = ComponentManager<SoundManager>.Value;
    }

    // Update is called once per frame
    void Update()
    {
        if (!Raft_Network.IsHost) {
            LerpWater(weightMessage);
            return;
        }

        List<float> weights = GetWaterWeightsFromWeather();
        LerpWater(weights);
    }

    private List<float> GetWaterWeightsFromWeather() {
        // Trims or grows the reused list to the profile count and zeroes it, so no new list is
        // allocated each frame.
        if (weightsCache.Count > waterProfileBlend._Profiles.Count) {
            weightsCache.RemoveRange(waterProfileBlend._Profiles.Count, weightsCache.Count - waterProfileBlend._Profiles.Count);
        }

        for (int i = 0; i < waterProfileBlend._Profiles.Count; i++) {
            if (i < weightsCache.Count) {
                weightsCache[i] = 0;
            }
            else {
                weightsCache.Add(0);
            }
        }

        Weather currentWeather = ComponentManager<WeatherManager>.Value.GetCurrentWeather();
        if (currentWeather == null) {
            // With no weather yet this returns null, which LerpWater treats as nothing to do this
            // frame.
            return null;
        }
        for (int i = 0; i < waterProfileBlend._Profiles.Count; i++) {
            WaterProfile profile = waterProfileBlend._Profiles[i];

            // The motion-sickness setting overrides the weather: only the anti-bob profile gets
            // full weight.
            if (GeneralSettingsBox.MotionSickness) {
                if (profile == antiBobProfile) {
                    weightsCache[i] = 1;
                } else {
                    weightsCache[i] = 0;
                }
                continue;
            }
            if (profile == currentWeather.so_weather.waterProfile) {
                if (WeatherManager.SetWeatherInstant) {
                    weightsCache[i] = 1;
                } else {
                    // The current weather's profile fades in with normalized time, e.g. 5 seconds
                    // into a 10 second transition gives 0.5.
                    weightsCache[i] = currentWeather.GetNormalizedTime(currentWeather.so_weather.waterTransitionDuration);
                }
                continue;
            }

            if (WeatherManager.SetWeatherInstant) {
                weightsCache[i] = 0;
                continue;
            }

            if (profile == antiBobProfile) {
                weightsCache[i] = 0;
                continue;
            }

            // A profile that still has weight fades out as the complement of that time, 0.5 in the
            // same example; a profile at zero stays at zero.
            if (waterProfileBlend._Weights[i] > 0) {
                weightsCache[i] = 1 - currentWeather.GetNormalizedTime(currentWeather.so_weather.waterTransitionDuration);
            }
            else {
                weightsCache[i] = 0;
            }
        }

        return weightsCache;
    }

    private void LerpWater(List<float> weights) {
        if (weights == null) {
            return;
        }
        if (WeatherManager.SetWeatherInstant) {
            float _roughness = 0;
            var waterWeights = waterProfileBlend._Weights;
            // The targets are indexed by the blend's own weight count, so the target list must be
            // at least that long.
            for (int i = 0; i < waterWeights.Count; i++) {
                _roughness += waterProfileBlend._Profiles[i].Data.WindSpeed * weights[i];
                waterWeights[i] = weights[i];
            }
            Roughness = _roughness;
        }
        else {
            float _roughness = 0;
            var waterWeights = waterProfileBlend._Weights;
            for (int i = 0; i < waterWeights.Count; i++) {
                // Roughness is summed from the target weights, not the blended ones, so it follows
                // the new weather at once, while each blend weight moves at most deltaTime per
                // frame, a full swap from 0 to 1 taking one second.
                _roughness += waterProfileBlend._Profiles[i].Data.WindSpeed * weights[i];
                waterWeights[i] = Mathf.MoveTowards(waterWeights[i], weights[i], Time.deltaTime);
            }
            Roughness = _roughness;
        }
        // Calls the blend's OnValidate after its weights were edited directly.
        waterProfileBlend.OnValidate();

        if (soundManager != null) {
            soundManager.SetOceanRoughness(Roughness);
        }
    }

    public void SetWeightMessage(List<float> weightMessage) {
        this.weightMessage = weightMessage;
    }
}
