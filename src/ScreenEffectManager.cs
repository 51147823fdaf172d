/*
 * Registers itself in Awake as the shared ScreenEffectManager, holds the poison and radiation
 * effect assets and three full-screen images, and passes camera-shake requests to the EZ Camera
 * Shake instance. A shake can be limited to when the local player is near its source. ScreenEffect
 * runs a fade coroutine on a MonoBehaviour the caller supplies. The coroutine raises an alpha,
 * holds it, then lowers it, and calls Tick every frame so that ScreenEffect_Image writes the alpha
 * into its Image colour.
 */
using System.Collections;
using System.Collections.Generic;
using EZCameraShake;
using UnityEngine;
using UnityEngine.UI;

public class ScreenEffectManager : MonoBehaviour
{
    public SO_ScreenEffect screenEffect_Poison;

    public SO_ScreenEffect screenEffect_Radiation;
    public ScreenEffect_Image screenImage_Blood;
    public ScreenEffect_Image screenImage_Poison;
    public ScreenEffect_Image screenImage_Radiation;

    private void Awake()
    {
        ComponentManager<ScreenEffectManager>.Value = this;
    }

    private void OnDestroy()
    {
        // Sets all three overlays to fully transparent when the manager is destroyed, whatever
        // alpha a fade had reached.
        screenImage_Blood.SetAlpha(0.0f);
        screenImage_Poison.SetAlpha(0.0f);
        screenImage_Radiation.SetAlpha(0.0f);
    }

    public void ShakeCamera(SO_CameraShaker cameraShakeAsset)
    {
        CameraShaker.Instance.Shake(cameraShakeAsset.ShakerInstance);
    }

    public void ShakeCamera(SO_CameraShaker cameraShakeAsset, Vector3 fromPosition, float maxDistance)
    {
        // If the local player is farther than maxDistance from fromPosition, nothing shakes.
        if (Helper.LocalPlayerIsWithinDistance(fromPosition, maxDistance))
            CameraShaker.Instance.Shake(cameraShakeAsset.ShakerInstance);
    }
}

[System.Serializable]
public class ScreenEffect
{
    [HideInInspector] public Coroutine coroutine;
    protected float alpha;

    public void Enable(MonoBehaviour coroutineBehaviour, SO_ScreenEffect screenEffectAsset)
    {
        // Only one fade may change the same alpha at a time. The alpha field is kept, so the new
        // run starts from the level where the old one stopped.
        if (coroutine != null)
        {
            coroutineBehaviour.StopCoroutine(coroutine);
            coroutine = null;
        }

        coroutine = coroutineBehaviour.StartCoroutine(EnableEffect(screenEffectAsset));
    }

    private IEnumerator EnableEffect(SO_ScreenEffect screenEffectAsset)
    {
        // If the effect is already at least 0.99 visible, there is no fade-in. The coroutine only
        // waits timeOnScreen again and then fades out, so a repeated hit extends the hold.
        var fadeIn = alpha < 0.99f;
        if (!fadeIn) yield return new WaitForSeconds(screenEffectAsset.timeOnScreen);

        while (true)
        {
            if (fadeIn)
            {
                // Once the fade-in passes 0.99, alpha snaps to exactly 1. The effect stays at 1
                // for timeOnScreen before the fade-out begins.
                if (alpha > 0.99f)
                {
                    alpha = 1.0f;
                    yield return new WaitForSeconds(screenEffectAsset.timeOnScreen);
                    fadeIn = false;
                }
                else
                {
                    // For example, a fadeInSpeed of 2 at 60 fps adds about 0.033 per frame, so the
                    // image reaches full in about half a second.
                    alpha += Time.deltaTime * screenEffectAsset.fadeInSpeed;
                    alpha = Mathf.Clamp(alpha, 0.0f, 1.0f);
                }
            }
            else
            {
                alpha -= Time.deltaTime * screenEffectAsset.fadeOutSpeed;
                alpha = Mathf.Clamp(alpha, 0.0f, 1.0f);

                // Below 0.05, alpha snaps to 0. Tick runs once more so the image really ends
                // transparent, and then the coroutine ends.
                if (alpha < 0.05f)
                {
                    alpha = 0.0f;
                    Tick();
                    break;
                }
            }

            Tick();

            yield return null;
        }
    }

    /// <summary>
    /// Called every frame with the current alpha. The base does nothing.
    /// </summary>
    protected virtual void Tick()
    {
    }
}

[System.Serializable]
public class ScreenEffect_Image : ScreenEffect
{
    public Image image;

    /// <summary>
    /// Changes only the alpha channel and keeps the image's RGB tint. It does nothing if no Image
    /// is assigned.
    /// </summary>
    public void SetAlpha(float alpha)
    {
        if (image != null)
        {
            var col = image.color;
            col.a = alpha;
            image.color = col;
        }
    }

    protected override void Tick()
    {
        base.Tick();
        SetAlpha(alpha);
    }
}
