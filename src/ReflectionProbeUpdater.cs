/*
 * Periodically re-renders a reflection probe into a cube render texture, blends the new result
 * with the previous one over time, and publishes the blend as the scene's custom reflection
 * cubemap. Update starts a render into renderTextureTMP. Each timerInterval it copies a finished
 * render into one of two textures chosen by renderTextureIndex, then starts a coroutine that
 * blends the older texture into the newer one through renderTextureCombined and copies the result
 * into cubemapCurrent. All textures are rebuilt when the desired resolution changes. In
 * Simple_NoRefresh mode, rendering stops and cubemapSimple is used instead.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.Rendering;

[RequireComponent(typeof(ReflectionProbe))]
public class ReflectionProbeUpdater : MonoBehaviour {
    /// <summary>
    /// Background colour the probe clears to while custom environment light is active.
    /// </summary>
    [SerializeField]
    private Color solidColor;

    /// <summary>
    /// Seconds between attempts to take a finished probe render; a render not finished by then
    /// waits for the next interval.
    /// </summary>
    [SerializeField]
    private float timerInterval = 1f;

    /// <summary>
    /// Seconds the blend from the old cubemap to the new one takes, used as the divisor in
    /// LerpCubeMap.
    /// </summary>
    [SerializeField] 
    private float lerpCubeTime = 1f;

    [SerializeField]
    private Cubemap cubemapSimple;

    [SerializeField]
    private Cubemap cubemapCurrent;

    /// <summary>
    /// The serialized render textures and cubemap are replaced by new ones in SetResolution during
    /// Awake.
    /// </summary>
    [SerializeField]
    private RenderTexture renderTexture0;

    [SerializeField]
    private RenderTexture renderTexture1;

    [SerializeField]
    private RenderTexture renderTextureTMP;

    [SerializeField]
    private RenderTexture renderTextureCombined;

    public GameObject reflectionSphere;

    private ReflectionProbe probe;
    private Coroutine lerpCoroutine;
    /// <summary>
    /// -1 means a fresh render must be started on the next Update; any other value is the ID of the
    /// pending RenderProbe call.
    /// </summary>
    private int probeRenderID = -1;
    /// <summary>
    /// 0 selects renderTexture0 and any other value selects renderTexture1 as the target for the
    /// next finished render.
    /// </summary>
    private int renderTextureIndex;
    private float timer;

    private void Awake() {
        probe = GetComponent<ReflectionProbe>();
        // The resolution is read once here so that the textures and the probe resolution exist
        // before the first Update.
        SetResolution(SkyManager.DesiredReflectionResolution);
    }

    private void OnDisable() {
        StopLerpCoroutine();
    }

    private void Update() {
        // Stops any running blend but leaves the pending render ID and the current custom
        // reflection as they are.
        if (Cheat.ForceReflectionsOff) {
            if (lerpCoroutine != null) {
                StopCoroutine(lerpCoroutine);
                lerpCoroutine = null;
            }

            return;
        }

        if (SkyManager.ReflectionMode != ReflectionType.Simple_NoRefresh) {
            var res = SkyManager.DesiredReflectionResolution;

            // Without the res >= 8 guard, a value below 8 would be clamped to 8 in SetResolution
            // and differ again the next frame, which would rebuild the textures every frame.
            if (res >= 8 && probe.resolution != res) {
                ReleaseTextures();
                // Forces a fresh render, since any pending render ID refers to the released
                // temporary texture.
                probeRenderID = -1;
                SetResolution(res);
            }

            // With custom environment light, the probe renders against solidColor instead of the
            // skybox.
            if (SkyManager.UsingCustomEnvironmentLight) {
                if (probe.clearFlags != ReflectionProbeClearFlags.SolidColor) {
                    probe.clearFlags = ReflectionProbeClearFlags.SolidColor;
                }

                probe.backgroundColor = solidColor;
            } else {
                if (probe.clearFlags != ReflectionProbeClearFlags.Skybox) {
                    probe.clearFlags = ReflectionProbeClearFlags.Skybox;
                }
            }

            // While the probe is disabled, the timer and the pending render stay unchanged until
            // it is enabled again.
            if (!probe.enabled) {
                return;
            }

            // This is queried before the branch, so on a fresh start it checks the -1 ID and its
            // result is unused.
            var finsished = probe.IsFinishedRendering(probeRenderID);

            if (probeRenderID == -1) {
                renderTextureIndex = 0;
                probeRenderID = probe.RenderProbe(renderTextureTMP);
            } else {
                timer += Time.deltaTime;

                // Example: with timerInterval 1, a render that finishes after 0.3 s is taken at
                // the 1 s tick, while one that finishes at 1.2 s waits for the 2 s tick, because
                // the timer resets either way.
                if (timer >= timerInterval) {
                    timer = 0f;

                    // Copies the finished temporary render into the texture chosen by
                    // renderTextureIndex, starts the blend toward it, then starts the next render
                    // into the same temporary texture.
                    if (finsished && probeRenderID != 0) {
                        probeRenderID = 0;
                        var renderTexture = renderTextureIndex == 0 ? renderTexture0 : renderTexture1;
                        Graphics.CopyTexture(renderTextureTMP, renderTexture);
                        RenderCubeMap();
                        ExtensionMethods.IncrementCycle(ref renderTextureIndex, 1, 0, 1);
                        probeRenderID = probe.RenderProbe(renderTextureTMP);
                    }
                }
            }
        } else {
            // Drops the pending render so that a return to a refreshing mode starts fresh, stops
            // any blend, and keeps the reflection set to cubemapSimple.
            probeRenderID = -1;

            if (lerpCoroutine != null) {
                StopCoroutine(lerpCoroutine);
                lerpCoroutine = null;
            }

            if (RenderSettings.customReflection != cubemapSimple) {
                RenderSettings.customReflection = cubemapSimple;
            }
        }
    }

    /// <summary>
    /// Builds four cube render textures of the given size plus a matching Cubemap and sets the
    /// probe resolution; values below 8 become 8. Existing textures are not released here; Update
    /// calls ReleaseTextures before it.
    /// </summary>
    private void SetResolution(int resolution) {
        if (resolution < 8) {
            resolution = 8;
        }

        renderTexture0 = new RenderTexture(resolution, resolution, 24, RenderTextureFormat.ARGB32);
        renderTexture0.dimension = TextureDimension.Cube;
        renderTexture0.antiAliasing = 1;
        renderTexture0.useMipMap = true;
        renderTexture0.autoGenerateMips = true;
        renderTexture0.useDynamicScale = false;
        renderTexture0.wrapMode = TextureWrapMode.Clamp;
        renderTexture0.filterMode = FilterMode.Bilinear;
        renderTexture0.anisoLevel = 0;

        renderTexture1 = new RenderTexture(resolution, resolution, 24, RenderTextureFormat.ARGB32);
        renderTexture1.dimension = TextureDimension.Cube;
        renderTexture1.antiAliasing = 1;
        renderTexture1.useMipMap = true;
        renderTexture1.autoGenerateMips = true;
        renderTexture1.useDynamicScale = false;
        renderTexture1.wrapMode = TextureWrapMode.Clamp;
        renderTexture1.filterMode = FilterMode.Bilinear;
        renderTexture1.anisoLevel = 0;

        renderTextureTMP = new RenderTexture(resolution, resolution, 24, RenderTextureFormat.ARGB32);
        renderTextureTMP.dimension = TextureDimension.Cube;
        renderTextureTMP.antiAliasing = 1;
        renderTextureTMP.useMipMap = true;
        renderTextureTMP.autoGenerateMips = true;
        renderTextureTMP.useDynamicScale = false;
        renderTextureTMP.wrapMode = TextureWrapMode.Clamp;
        renderTextureTMP.filterMode = FilterMode.Bilinear;
        renderTextureTMP.anisoLevel = 0;

        renderTextureCombined = new RenderTexture(resolution, resolution, 24, RenderTextureFormat.ARGB32);
        renderTextureCombined.dimension = TextureDimension.Cube;
        renderTextureCombined.antiAliasing = 1;
        renderTextureCombined.useMipMap = true;
        renderTextureCombined.autoGenerateMips = true;
        renderTextureCombined.useDynamicScale = false;
        renderTextureCombined.wrapMode = TextureWrapMode.Clamp;
        renderTextureCombined.filterMode = FilterMode.Bilinear;
        renderTextureCombined.anisoLevel = 0;

        probe.resolution = resolution;
        cubemapCurrent = new Cubemap(resolution, TextureFormat.RGBA32, true);
    }

    private void ReleaseTextures() {
        // The blend is stopped first because the coroutine writes into these textures and
        // cubemapCurrent every frame.
        StopLerpCoroutine();
        foreach (var rt in new[] { renderTexture0, renderTexture1, renderTextureTMP, renderTextureCombined }) {
            if (rt != null) {
                rt.Release();
                Destroy(rt);
            }
        }

        if (cubemapCurrent != null) {
            Destroy(cubemapCurrent);
        }
    }

    private void RenderCubeMap() {
        // Restarting the blend means only one coroutine writes to renderTextureCombined at a time.
        StopLerpCoroutine();
        lerpCoroutine = StartCoroutine(LerpCubeMap());
    }

    /// <summary>
    /// The coroutine runs up to its first yield inside StartCoroutine, so the texture pair is
    /// chosen before Update advances renderTextureIndex. With index 0, it blends from
    /// renderTexture1 to the just-filled renderTexture0.
    /// </summary>
    private IEnumerator LerpCubeMap() {
        var startTime = Time.time;
        var startTexture = renderTextureIndex == 1 ? renderTexture0 : renderTexture1;
        var endTexture = renderTextureIndex == 0 ? renderTexture0 : renderTexture1;
        
        var normalizedTime = 0f;

        while (normalizedTime <= 1f) {
            // Example: with lerpCubeTime 1, the blend is 25% new at 0.25 s after the start;
            // Clamp01 holds it at 1 once the time passes lerpCubeTime, and the break ends the loop
            // after the final frame is written.
            normalizedTime = Mathf.Clamp01((Time.time - startTime) / lerpCubeTime);
            ReflectionProbe.BlendCubemap(startTexture, endTexture, normalizedTime, renderTextureCombined);
            Graphics.CopyTexture(renderTextureCombined, cubemapCurrent);
            RenderSettings.customReflection = cubemapCurrent;

            if (normalizedTime >= 1f) {
                break;
            }

            yield return null;
        }
    }

    private void StopLerpCoroutine() {
        if (lerpCoroutine != null) {
            StopCoroutine(lerpCoroutine);
            lerpCoroutine = null;
        }
    }
}
