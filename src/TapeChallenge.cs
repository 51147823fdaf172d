/*
 * Runs an electrified-water hazard until every tape interactable reaches its max state, then
 * switches the hazard off. While the challenge is incomplete, Update drives an Intervaller on the
 * water's clock. The Intervaller's activate and deactivate callbacks turn the water shader value,
 * sound, particles and light affector on and off. Completion is checked again on each interaction,
 * after a save load on the host or a late world receipt on a client, and once in Awake. The first
 * change to complete disables the damage area, clears the electricity and raises
 * OnChallengeCompleted.
 */
using System;
using FMODUnity;
using UnityEngine;

public class TapeChallenge : MonoBehaviour
{
	public bool ChallengeComplete
	{
		get
		{
			return this.challengeComplete;
		}
		set
		{
			// Side effects happen only on a change from false to true. Setting true again, or
			// setting false, just stores the value; setting false restarts the cycle in Update,
			// but the damage area stays disabled.
			if (value && !this.challengeComplete)
			{
				if (this.damageArea != null)
				{
					this.damageArea.enabled = false;
				}
				this.SetWaterElectricityState(false);
				Action onChallengeCompleted = this.OnChallengeCompleted;
				if (onChallengeCompleted != null)
				{
					onChallengeCompleted();
				}
			}
			this.challengeComplete = value;
		}
	}

	private void Awake()
	{
		this.intervaller_electricity.OnIntervalActivate += delegate()
		{
			this.SetWaterElectricityState(true);
		};
		this.intervaller_electricity.OnIntervalDeactivate += delegate()
		{
			this.SetWaterElectricityState(false);
		};
		this.player = ComponentManager<Network_Player>.Value;
		for (int i = 0; i < this.tapeInteractables.Length; i++)
		{
			this.tapeInteractables[i].OnInteract += this.OnInteractUpdateState;
		}
		if (Raft_Network.IsHost)
		{
			SaveAndLoad.LoadComplete += this.UpdateChallengeState;
		}
		else
		{
			Raft_Network.OnWorldReceivedLate += this.UpdateChallengeState;
		}
		// This check runs right away, so an already completed challenge starts with the
		// electricity off.
		this.UpdateChallengeState();
	}

	private void Start()
	{
		this.water = ComponentManager<Network_Water>.Value;
	}

	public void Update()
	{
		if (this.ChallengeComplete)
		{
			return;
		}
		// With either reference missing, this logs on every frame and the cycle does not advance.
		if (!(this.intervaller_electricity != null) || !(this.water != null))
		{
			Debug.Log("intervaller or water ref is null", base.gameObject);
			return;
		}
		// The cycle follows the water's own time rather than frame time.
		this.intervaller_electricity.DoUpdate(this.water.WaterTime);
	}

	private void UpdateChallengeState()
	{
		if (this.AllInteractablesAtMaxIndex())
		{
			this.ChallengeComplete = true;
		}
	}

	private void SetWaterElectricityState(bool electric)
	{
		if (this.player == null)
		{
			this.player = ComponentManager<Network_Player>.Value;
		}
		if (this.electricityWaterRenderer != null)
		{
			// The block is created lazily because Awake can reach this method through the
			// ChallengeComplete setter.
			if (this.materialPropertyBlock == null)
			{
				this.materialPropertyBlock = new MaterialPropertyBlock();
			}
			this.electricityWaterRenderer.GetPropertyBlock(this.materialPropertyBlock);
			this.materialPropertyBlock.SetFloat("_ElectricityAmount", electric ? 1f : 0f);
			this.electricityWaterRenderer.SetPropertyBlock(this.materialPropertyBlock);
		}
		if (electric)
		{
			// Effects play only when the player's height is within playSoundMaxPlayerYDistance of
			// the emitter. With the default of 5, a player at y 2 and an emitter at y -4 are 6
			// apart, so nothing plays, even though the shader is already set to electric.
			if (this.player != null && Mathf.Abs(this.player.transform.position.y - this.emitter_ElectricityWater.transform.position.y) < this.playSoundMaxPlayerYDistance)
			{
				if (this.emitter_ElectricityWater != null)
				{
					StudioEventEmitter studioEventEmitter2 = this.emitter_ElectricityWater;
					if (studioEventEmitter2 != null)
					{
						studioEventEmitter2.PlaySafe();
					}
				}
				if (this.particle_electricity != null)
				{
					this.particle_electricity.Play();
				}
				this.environmentLightAffector.PlayAffector(EnvironmentLightAffector.AffectorID.ElectricityWater);
				return;
			}
		}
		else
		{
			if (this.particle_electricity != null)
			{
				this.particle_electricity.Stop();
			}
			StudioEventEmitter studioEventEmitter3 = this.emitter_ElectricityWater;
			if (studioEventEmitter3 != null)
			{
				studioEventEmitter3.StopSafe();
			}
			// Turning the hazard off stops all affectors on the environment light affector, not
			// just the water one.
			this.environmentLightAffector.StopAffectors();
		}
	}

	private void OnInteractUpdateState(int objectStateIndex, bool atStart, Network_Player player, bool success)
	{
		this.UpdateChallengeState();
	}

	private bool AllInteractablesAtMaxIndex()
	{
		foreach (QuestInteractable questInteractable in this.tapeInteractables)
		{
			if (!questInteractable.IsAtMaxStateIndex)
			{
				return false;
			}
		}
		return true;
	}

	/// <summary>
	/// This is raised once each time the challenge changes from incomplete to complete.
	/// </summary>
	public Action OnChallengeCompleted;

	[SerializeField]
	private float playSoundMaxPlayerYDistance = 5f;

	[SerializeField]
	private EnvironmentLightAffector environmentLightAffector;

	[SerializeField]
	private QuestInteractable[] tapeInteractables;

	[SerializeField]
	private ParticleSystem particle_electricity;

	[SerializeField]
	private MeshRenderer electricityWaterRenderer;

	[SerializeField]
	private DamageArea damageArea;

	public Intervaller intervaller_electricity;

	[SerializeField]
	private StudioEventEmitter emitter_ElectricityWater;

	private Network_Water water;

	private MaterialPropertyBlock materialPropertyBlock;

	private Network_Player player;

	private bool challengeComplete;
}
