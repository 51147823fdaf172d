/*
 * Drives a Light's intensity directly each frame, with no smoothing. At night the target is the
 * light's starting intensity, by day it is zero, and it is reduced with camera distance. The light
 * is switched off once its intensity is 0.05 or less. Like the flickering controller, it shares
 * static sky and camera references, clears them on AIDriver_Clear and fetches them again lazily.
 */
using UnityEngine;
using UnityEngine.AzureSky;

public class NightLightControllerV2 : MonoBehaviour, SceneEventInterface
{
    [SerializeField]
    int fullIntensityDistance = 5;
    [SerializeField]
    int zeroIntensityDistance = 8;
    [SerializeField]
    float lerpSpeed = 0.25f;

    float nightTimeStart = 19.5f;
    float nightTimeEnd = 4.5f;

    static AzureSkyController skyController;

    static Transform mainCameraTransform;

    Light light;

    float startIntensity = 1;

    void Start()
    {
        light = GetComponent<Light>();
        // Read once, before Update starts overwriting light.intensity, so it holds the authored
        // night value.
        startIntensity = light.intensity;

        if (skyController == null)
        {
            skyController = ComponentManager<AzureSkyController>.Value;
        }

        if (mainCameraTransform == null)
        {
            mainCameraTransform = Camera.main.transform;
        }

        BedManager bedManager = ComponentManager<BedManager>.Value;
        if (bedManager != null)
        {
            nightTimeStart = bedManager.canSleepAfterTime - 1;
            // Night ends exactly at wakeUpTime here; only its start moves an hour earlier.
            nightTimeEnd = bedManager.wakeUpTime;
        }
    }

    #region SceneEventInterface

    public void OnSceneEvent(SceneEvent sceneEvent)
    {
        switch (sceneEvent)
        {
            case SceneEvent.AIDriver_Clear:
                mainCameraTransform = null;
                skyController = null;
                break;
            default:
                break;
        }
    }

    #endregion

    void Update()
    {
        if (skyController == null)
        {
            skyController = ComponentManager<AzureSkyController>.Value;
            return;
        }

        if (skyController.timeOfDay.hour > nightTimeStart || skyController.timeOfDay.hour < nightTimeEnd)
        {
            SetLightIntensity(startIntensity);
        }
        else
        {
            SetLightIntensity(0f);
        }
    }

    void SetLightIntensity(float targetLightValue)
    {
        if (mainCameraTransform == null)
        {
            Network_Player localPlayer = ComponentManager<Network_Player>.Value;
            if (localPlayer != null)
            {
                mainCameraTransform = localPlayer.Camera.transform;
            }

            return;
        }

        float targetValue = targetLightValue;
        // Distance is checked only for a positive target, so by day the target stays 0.
        if (targetLightValue > 0)
        {
            float distance = Vector3.Distance(transform.position, mainCameraTransform.position);
            if (distance > fullIntensityDistance)
            {
                // With 5 and 8 and a start intensity of 2, a distance of 6.5 gives t = 0.5 and an
                // intensity of 1. The value is not clamped, so at 8 or beyond it is 0 or less and
                // the check below disables the light.
                float t = (distance - fullIntensityDistance) / (zeroIntensityDistance - fullIntensityDistance);
                targetValue = targetLightValue * (1 - t);
            }
        }

        if (light != null)
        {
            light.intensity = targetValue;

            light.SetEnabledSafe(light.intensity > 0.05f);
        }
    }
}
