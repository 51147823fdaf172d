/*
 * Base for one weather. StartWeather records the start time, switches the sky to this weather's
 * profile and, unless the change is instant, waits out the sky transition and then the water
 * transition. GetNormalizedTime reports progress since that start as 0–1, and StopWeather does
 * nothing here.
 */
using System.Collections.Generic;
using UnityEngine.AzureSky;
using UnityEngine.Networking;
using FMODUnity;
using System.Collections;
using UnityEngine;
using static UnityEngine.UI.Image;
using static UnityEngine.GraphicsBuffer;

public class Weather : MonoBehaviour
{
    public SO_Weather so_weather;

    private float startTime;
    private static AzureSkyController azureSky;

    protected virtual void Awake() { }
    protected virtual void Start() {
        if (azureSky == null) {
            azureSky = ComponentManager<AzureSkyController>.Value;
        }
    }

    /// <summary>
    /// For example, 3 seconds after the start with a 12 second duration gives 0.25, and the result
    /// stays at 1 once the duration has passed.
    /// </summary>
    public float GetNormalizedTime(float transitionDuration) => Mathf.Clamp01((Time.time - startTime) / transitionDuration);
    public virtual IEnumerator StartWeather() {
        startTime = Time.time;
        if (azureSky == null) {
            azureSky = ComponentManager<AzureSkyController>.Value;
        }
        // Instant changes still blend the sky over half a second.
        azureSky.SetNewWeatherProfile(so_weather.skyProfile, WeatherManager.SetWeatherInstant ? .5f : so_weather.skyTransitionDuration);
        if (!WeatherManager.SetWeatherInstant) {
            yield return new WaitForSeconds(so_weather.skyTransitionDuration);
            yield return new WaitForSeconds(so_weather.waterTransitionDuration);
        }
    }
    public virtual IEnumerator StopWeather() { yield break; }
}
