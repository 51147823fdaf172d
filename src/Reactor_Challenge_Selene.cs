/*
 * Completes the reactor once every crank challenge is complete, or when the reactor quest was
 * already finished in a loaded save or a received world. Completion runs once. It finishes the
 * quest, opens the door after 2 seconds, fades the lights, fades the water to clean colors, stops
 * the radiation particles and changes the reactor sounds. The host waits for the save load and a
 * client waits for the late world sync. Both handlers are removed in OnDestroy.
 */
using System.Collections;
using UnityEngine;

public class Reactor_Challenge_Selene : MonoBehaviour_ID_Network
{
    [SerializeField] private Fight_Challenge_Selene[] cranks;
    [SerializeField] private QuestType questToCompleteWholeReactor = QuestType.TemperanceReactorComplete;
    [SerializeField] private QuestInteractable interactableDoor;
    [SerializeField] private ParticleSystem coolingParticle;
    [SerializeField] private ParticleSystem radiationBubblingParticles;
    [SerializeField] private EnvironmentLightAffector radiationLightAffector;
    [SerializeField] private MeshRenderer radiatedWaterRenderer;
    [SerializeField] private Color radiatedColor;
    [SerializeField] private Color radiatedFresnel;
    [SerializeField] private Color radiatedFoam;
    [SerializeField] private Color radiatedEmission;
    [SerializeField] private Color cleanColor;
    [SerializeField] private Color cleanFresnel;
    [SerializeField] private Color cleanFoam;
    [SerializeField] private Color cleanEmission;
    [SerializeField] private float fadeWaterTime = 5f;
    [SerializeField] private float fadeLightTime = 2f;

    [SerializeField] private FMODUnity.StudioEventEmitter emitter_reactorBottom;
    [SerializeField] private FMODUnity.StudioEventEmitter emitter_reactorTop;
    [SerializeField] private FMODUnity.StudioEventEmitter emitter_coolDown;

    private bool isCompleted;
    private MaterialPropertyBlock matProp;

    private void Awake()
    {
        foreach (var crank in cranks)
        {
            // Each crank's completion rechecks all cranks; the crank passed in is not used.
            crank.OnCompletion += (Fight_Challenge_Selene completedCrank) =>
            {
                UpdateChallengeState();
            };
        }

        if (Raft_Network.IsHost)
        {
            SaveAndLoad.LoadComplete += OnLoadOrWorldRecieved;
        }
        else
        {
            Raft_Network.OnWorldReceivedLate += OnLoadOrWorldRecieved;
        }

        // Catches cranks that are already complete at Awake. With an empty cranks array the check
        // passes and the reactor completes at once.
        UpdateChallengeState();
    }
    protected override void OnDestroy()
    {
        base.OnDestroy();
        SaveAndLoad.LoadComplete -= OnLoadOrWorldRecieved;
        Raft_Network.OnWorldReceivedLate -= OnLoadOrWorldRecieved;
    }

    /// <summary>
    /// Manual trigger that only works in play mode and otherwise logs a message.
    /// </summary>
    public void TEMPEDITOR_COMPLETE()
    {
        if (Application.isPlaying)
        {
            CompleteReactorChallenge();
        }
        else
        {
            Debug.Log("Game needs to be in play mode");
        }
    }

    private void OnLoadOrWorldRecieved()
    {
        if (QuestProgressTracker.HasFinishedQuest(questToCompleteWholeReactor))
        {
            CompleteReactorChallenge();
        }
    }
    private void UpdateChallengeState()
    {
        if (IsAllCranksCompleted())
        {
            CompleteReactorChallenge();
        }
    }

    private bool IsAllCranksCompleted()
    {
        foreach (var crank in cranks)
        {
            if (!crank.isCompleted)
            {
                return false;
            }
        }
        return true;
    }

    private void CompleteReactorChallenge()
    {
        // Guards against repeat runs, since cranks, loading and the manual trigger can all reach
        // this method.
        if (isCompleted)
        {
            return;
        }
        isCompleted = true;
        // Save challenge completion
        QuestProgressTracker.FinishQuest(questToCompleteWholeReactor);
        // Visuals
        coolingParticle.Play();
        // Calls DoorOpen by name after 2 seconds.
        Invoke("DoorOpen", 2f);
        FadeOutReactorLights();
        CoroutineManager.Singleton.AddCoroutine(FadeWaterToBlue());
        DisableAllRadiationEmission();
        if (emitter_reactorBottom != null)
        {
            emitter_reactorBottom.SetParameter("reactor", 1f);
        }
        if (emitter_reactorTop != null)
        {
            emitter_reactorTop.TriggerQue();
        }

        // The cool-down sound is skipped while a save is loading, so a reactor restored as already
        // complete does not play it.
        if (!SaveAndLoad.IsGameLoading)
        {
            if (emitter_coolDown != null)
            {
                emitter_coolDown.Play();
            }
        }
    }

    private void FadeOutReactorLights()
    {
        radiationLightAffector.TurnOffAffectorsSoft(fadeLightTime);
    }

    /// <summary>
    /// With fadeWaterTime 5, 2.5 seconds in gives progress 0.5, halfway between the radiated and
    /// clean colors. The loop writes the exact clean colors at progress 1 before stopping. A
    /// fadeWaterTime of 0 makes progress clamp to 1, so the fade finishes in one pass.
    /// </summary>
    private IEnumerator FadeWaterToBlue()
    {
        if (matProp == null)
        {
            matProp = new MaterialPropertyBlock();
        }

        float timer = 0f;

        while (true)
        {
            timer += Time.deltaTime;
            float progress = Mathf.Clamp01(timer / fadeWaterTime);

            radiatedWaterRenderer.GetPropertyBlock(matProp);
            matProp.SetColor("_Color", Color.Lerp(radiatedColor, cleanColor, progress));
            matProp.SetColor("_FresnelColor", Color.Lerp(radiatedFresnel, cleanFresnel, progress));
            matProp.SetColor("_FoamColor", Color.Lerp(radiatedFoam, cleanFoam, progress));
            matProp.SetColor("_Emission", Color.Lerp(radiatedEmission, cleanEmission, progress));
            radiatedWaterRenderer.SetPropertyBlock(matProp);

            if (progress >= 1f)
            {
                break;
            }

            yield return null;
        }
    }

    /// <summary>
    /// Turns off emission on the root system and on every particle system found in its children.
    /// </summary>
    private void DisableAllRadiationEmission()
    {
        // Main ParticleSystem component
        DisableRadiationParticleEmission(radiationBubblingParticles);
        // Child components
        var allParticleSystems = radiationBubblingParticles.GetComponentsInChildren<ParticleSystem>();
        foreach (var particleSystem in allParticleSystems)
        {
            DisableRadiationParticleEmission(particleSystem);
        }
    }

    private void DisableRadiationParticleEmission(ParticleSystem ps)
    {
        if (ps == null)
        {
            return;
        }
        // The emission module is a handle to the live system, so setting enabled on the local copy
        // changes the particles.
        var emissionModule = ps.emission;
        emissionModule.enabled = false;
    }

    /// <summary>
    /// Only the host advances the door, and only while it is not already at its last state, so a
    /// repeat call does not move it again.
    /// </summary>
    private void DoorOpen()
    {
        if (Raft_Network.IsHost && !interactableDoor.IsAtMaxStateIndex)
        {
            interactableDoor.SendOnInteractNetwork(null, true);
        }
    }
}
