/*
 * Plays a particle burst and a sound when the object's height crosses the water level between two
 * frames, separately for rising and for sinking. The level is the water height from a
 * WaterPointGetter when one is assigned, otherwise a fixed value.
 */
using UnityEngine;
using UnityEngine.SocialPlatforms.Impl;
using FMODUnity;

public class WaterSplash : MonoBehaviour
{
    [SerializeField] private WaterPointGetter waterPointGetter;
    [SerializeField] private float customWaterLevel;
    [SerializeField] private bool onWayDown = true;
    [SerializeField] private bool onWayUp = true;
    [SerializeField] ParticleSystem particleSystem;
    [EventRef] [SerializeField] private string eventRef_upSound;
    [SerializeField] [EventRef] private string eventRef_downSound;
    private float previousPosition;

    void LateUpdate()
    {
        var waterLevel = customWaterLevel;
        if (waterPointGetter != null) {
            waterLevel = waterPointGetter.GetWaterPoint(transform.position);
        }

        // Both checks compare the previous height strictly, so a frame that ends exactly on the
        // level fires neither splash on the following frame.
        if (onWayUp && (transform.position.y >= waterLevel && (previousPosition < waterLevel))) {
            if (particleSystem != null) {
                particleSystem.Play();
            }
            RuntimeManager.PlayOneShotSafe(eventRef_upSound, transform.position);
        }

        if (onWayDown && (transform.position.y <= waterLevel) && (previousPosition > waterLevel)) {
            if (particleSystem != null) {
                particleSystem.Play();
            }
            RuntimeManager.PlayOneShotSafe(eventRef_downSound, transform.position);
        }

        previousPosition = transform.position.y;
    }

}
