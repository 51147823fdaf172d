/*
 * Watches a set of quest slots and turns the generator room on once every slot is at its max
 * state: particles, light, fan animation, lamp material, start sound and a pulsing "_Lights"
 * shader value. The state is checked again on enable, after each slot interaction, and after a
 * save load on the host or a late world receipt on a client. A slot interaction that completes the
 * challenge finishes a quest by RPC unless it is flagged atStart. Completion latches, because
 * nothing here sets challengeComplete back to false.
 */
using System;
using FMODUnity;
using UnityEngine;

public class GeneratorChallenge : MonoBehaviour
{
	private void Awake()
	{
		for (int i = 0; i < this.childSlots.Length; i++)
		{
			this.childSlots[i].OnInteract += this.OnChildInteract;
		}
		if (Raft_Network.IsHost)
		{
			SaveAndLoad.LoadComplete += this.UpdateChallengeState;
		}
		else
		{
			Raft_Network.OnWorldReceivedLate += this.UpdateChallengeState;
		}
		// This check runs right away as well as on the load events, so a generator that is already
		// repaired shows as on from the start.
		this.UpdateChallengeState();
		// A property block overrides "_Lights" for this renderer only and leaves the shared
		// material unchanged; it starts at 0, which means dark.
		this.lightsMPB = new MaterialPropertyBlock();
		this.lightsRenderer.GetPropertyBlock(this.lightsMPB);
		this.lightsMPB.SetFloat("_Lights", 0f);
		this.lightsRenderer.SetPropertyBlock(this.lightsMPB);
	}

	private void OnDestroy()
	{
		SaveAndLoad.LoadComplete -= this.UpdateChallengeState;
		Raft_Network.OnWorldReceivedLate -= this.UpdateChallengeState;
	}

	private void OnEnable()
	{
		this.UpdateChallengeState();
	}

	private void Update()
	{
		if (!this.challengeComplete)
		{
			return;
		}
		// The light first eases toward 1 at rate 1. With a deltaTime of 0.02 it closes 2% of the
		// gap each frame and passes 0.9 after about 114 frames. From then on it eases at rate 10
		// toward a target between 0.35 and 0.65, and a new target is drawn each time the timer
		// fires.
		if (this.changeLightTimer.DoUpdate(Time.deltaTime, true))
		{
			this.lightTargetValue = UnityEngine.Random.Range(0.35f, 0.65f);
		}
		float targetValue = this.hasLightsBeenMaxed ? this.lightTargetValue : 1f;
		float lerpSpeed = this.hasLightsBeenMaxed ? 10f : 1f;
		this.lightValue = Mathf.Lerp(this.lightValue, targetValue, Time.deltaTime * lerpSpeed);
		if (this.lightValue > 0.9f)
		{
			this.hasLightsBeenMaxed = true;
		}
		this.lightsRenderer.GetPropertyBlock(this.lightsMPB);
		this.lightsMPB.SetFloat("_Lights", this.lightValue);
		this.lightsRenderer.SetPropertyBlock(this.lightsMPB);
	}

	private void OnChildInteract(int objectStateIndex, bool atStart, Network_Player player, bool success)
	{
		this.UpdateChallengeState();
		// An interaction flagged atStart still updates the visuals, but it does not finish the
		// quest.
		if (this.challengeComplete && !atStart)
		{
			QuestProgressTracker.FinishQuestRPC(this.questToCompleteOnDone);
		}
	}

	private void UpdateChallengeState()
	{
		if (this.AllChildrenAtMaxStateIndex())
		{
			this.challengeComplete = true;
		}
		GameObject gameObject = this.particleParent;
		if (gameObject != null)
		{
			gameObject.SetActiveSafe(this.challengeComplete);
		}
		Light light = this.clawroomLight;
		if (light != null)
		{
			light.gameObject.SetActiveSafe(this.challengeComplete);
		}
		if (this.challengeComplete)
		{
			StudioEventEmitter studioEventEmitter = this.eventEmitter_generatorOn;
			if (studioEventEmitter != null)
			{
				studioEventEmitter.Play();
			}
			this.fanAnimator.SetBool("Active", true);
			if (this.clawroomLampRenderer != null)
			{
				this.clawroomLampRenderer.sharedMaterial = this.clawroomLampEmissiveMaterial;
				return;
			}
		}
		else
		{
			if (this.eventEmitter_generatorOn != null)
			{
				// While incomplete, this sets the global FMOD parameter "AmbientSFX" to 0; the
				// emitter check only controls whether that happens.
				RuntimeManager.StudioSystem.setParameterByName("AmbientSFX", 0f, false);
			}
			this.fanAnimator.SetBool("Active", false);
			if (this.clawroomLampRenderer != null)
			{
				this.clawroomLampRenderer.sharedMaterial = this.clawroomLampNormalMaterial;
			}
		}
	}

	private bool AllChildrenAtMaxStateIndex()
	{
		foreach (QuestInteractable questInteractable in this.childSlots)
		{
			if (!questInteractable.IsAtMaxStateIndex)
			{
				return false;
			}
		}
		return true;
	}

	[SerializeField]
	private QuestInteractable[] childSlots;

	[SerializeField]
	private GameObject particleParent;

	[SerializeField]
	private Renderer lightsRenderer;

	[SerializeField]
	private TimerEventer changeLightTimer;

	[SerializeField]
	private Animator fanAnimator;

	[SerializeField]
	private Light clawroomLight;

	[SerializeField]
	private Renderer clawroomLampRenderer;

	[SerializeField]
	private Material clawroomLampNormalMaterial;

	[SerializeField]
	private Material clawroomLampEmissiveMaterial;

	[SerializeField]
	private QuestType questToCompleteOnDone = QuestType.TangaroaGeneratorRepaired;

	[SerializeField]
	private StudioEventEmitter eventEmitter_generatorOn;

	private bool challengeComplete;

	private MaterialPropertyBlock lightsMPB;

	private float lightValue;

	private float lightTargetValue;

	private bool hasLightsBeenMaxed;
}
