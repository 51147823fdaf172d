/*
 * Weather that adds particles and a sound which follow the local player. StartWeather runs the
 * base transition first, then shows and plays the particles, enables the underwater helper and the
 * sound, and after a further 3 seconds (skipped when instant) turns on prewarm. StopWeather undoes
 * this at once and hides the particle object after 1.5 times the first system's start lifetime, so
 * live particles can die out. Region updates stop or resume the particles while the weather is
 * active.
 */
using System.Collections;
using UltimateWater;
using UnityEngine;

public class Weather_Particle : Weather, SceneEventInterface {
    [SerializeField]
    private Vector3 localOffsetFromPlayer = Vector3.zero;

    [SerializeField] private ParticleController particleController;
    [SerializeField] private ActivateUnderWater activeUnderWaterScript;
    [SerializeField] private FMODUnity.StudioEventEmitter eventEmitter;

    private bool isActive;

    Network_Player localPlayer;

    protected override void Awake() {
        base.Awake();
        // Particles start out stopped; StartWeather turns them on.
        particleController.StopParticles();
    }
    protected override void Start()
    {
        base.Start();
        localPlayer = ComponentManager<Network_Player>.Value;

        WeatherManager.OnWeatherRegionUpdated += OnRegionChanged;
    }

    void OnDestroy()
    {
        WeatherManager.OnWeatherRegionUpdated -= OnRegionChanged;
    }

    private void Update()
    {
        if (!isActive) {
            return;
        }

        if (particleController != null && localPlayer != null)
        {
            // While active, the particles are placed at the offset in the player's local space
            // each frame, so they turn with the player.
            particleController.transform.position = localPlayer.transform.TransformPoint(localOffsetFromPlayer);
        }
    }

    public void OnSceneEvent(SceneEvent sceneEvent) {
        if (sceneEvent == SceneEvent.ChangingMainSceneStart) {
            if (eventEmitter != null) {
                eventEmitter.Stop();
            }
        }
    }

    private void OnRegionChanged() {
        // Acts only while this weather is active, so a region change cannot start the particles of
        // an inactive weather.
        if (isActive) {
            if (WeatherManager.IsInNoWeatherParticleRegion) {
                particleController.StopParticles();
            } else {
                particleController.PlayParticles();
            }
        }
    }

    public override IEnumerator StartWeather() {
        if (localPlayer == null) {
            localPlayer = ComponentManager<Network_Player>.Value;
        }
        // Set before the base transition, so Update follows the player and region changes apply
        // during the wait.
        isActive = true;
        yield return base.StartWeather();
        if (!particleController.gameObject.activeInHierarchy) {
            particleController.gameObject.SetActive(true);
        }
        particleController.PlayParticles();
        activeUnderWaterScript.activeScript = true;
        if (eventEmitter != null) {
            eventEmitter.Play();
        }

        if (!WeatherManager.SetWeatherInstant) {
            yield return new WaitForSeconds(3f);
        }
        
        particleController.SetPrewarmState(true);
    }

    public override IEnumerator StopWeather() {
        isActive = false;
        activeUnderWaterScript.activeScript = false;
        particleController.SetPrewarmState(false);
        particleController.StopParticles();

        CancelInvoke(nameof(HideParticles));
        // For example, a constant start lifetime of 4 seconds hides the object after 6 seconds;
        // any earlier pending hide is cancelled first.
        Invoke(nameof(HideParticles), particleController.particleSystems[0].main.startLifetime.constant * 1.5f);
        if (eventEmitter != null) {
            eventEmitter.TriggerQue();
        }
        yield break;
    }
    private void HideParticles() {
        particleController.gameObject.SetActive(false);
    }
}
