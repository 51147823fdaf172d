/*
 * Fades a LightFlickering script's overall multiplier toward full at night and toward zero by day,
 * reduced by the camera's distance from the light. The sky controller and camera transform are
 * static and shared by every instance. They are cleared on the AIDriver_Clear scene event and
 * fetched again lazily in Update and SetLightIntensity.
 */
using UnityEngine;
using UnityEngine.AzureSky;

public class NightLightController : MonoBehaviour, SceneEventInterface
{
    [SerializeField]
    int fullIntensityDistance = 5;
    [SerializeField]
    int zeroIntensityDistance = 8;
    [SerializeField]
    float lerpSpeed = 0.25f;

    /// <summary>
    /// Night is hour &gt; start or hour &lt; end, so the window wraps midnight: 21.0 and 3.0 count
    /// as night, 12.0 does not.
    /// </summary>
    float nightTimeStart = 19.5f;
    float nightTimeEnd = 4.5f;

    public LightFlickering flickeringScript;

    float distanceModifier;

    static AzureSkyController skyController;

    static Transform mainCameraTransform;

    void Start()
    {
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
            // Widens the bed times by an hour on each side: canSleepAfterTime 20 and wakeUpTime 6
            // give night from 19 to 7.
            nightTimeStart = bedManager.canSleepAfterTime - 1;
            nightTimeEnd = bedManager.wakeUpTime + 1;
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
            // Returns right after fetching, so the light stays unchanged for this frame.
            return;
        }

        if (skyController.timeOfDay.hour > nightTimeStart || skyController.timeOfDay.hour < nightTimeEnd)
        {
            SetLightIntensity(1f);
        }
        else
        {
            SetLightIntensity(0f);
        }
    }

    void SetLightIntensity(float targetValue)
    {
        if (mainCameraTransform == null)
        {
            Network_Player localPlayer = ComponentManager<Network_Player>.Value;
            if (localPlayer != null)
            {
                mainCameraTransform = localPlayer.Camera.transform;
            }
            // Skips the fade for this frame after looking up the camera.
            return;
        }

        float distance = Vector3.Distance(transform.position, mainCameraTransform.position);
        if (distance <= fullIntensityDistance)
        {
            distanceModifier = 1;
        }
        else
        {
            // Linear falloff between the two distances. With 5 and 8, a distance of 6.5 gives t =
            // 0.5 and a modifier of 0.5. A distance of 9 gives t above 1, which is clamped to 0.
            float t = (distance - fullIntensityDistance) / (zeroIntensityDistance - fullIntensityDistance);
            distanceModifier = Mathf.Clamp(1 - t, 0, 1);
        }

        // MoveTowards limits the change to lerpSpeed per second, so at 0.25 a fade from 0 to 1
        // takes four seconds.
        flickeringScript.overallMultiplier = Mathf.Clamp01(Mathf.MoveTowards(flickeringScript.overallMultiplier, targetValue * distanceModifier, Time.deltaTime * lerpSpeed));
    }

}
