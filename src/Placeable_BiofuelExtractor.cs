/*
 * Extractor variant that adds a honey tank as its third input. It consumes a fixed amount of honey
 * per processing step and blocks while honey is short or the output is full. Update drives both
 * the base processing and the smoke, hose and drip effects from the same CanProcessTanks result.
 */
using FMODUnity;
using UnityEngine;

public class Placeable_BiofuelExtractor : Placeable_Extractor
{
	public Tank honeyTank;

	[SerializeField]
	private int honeyDrainAtMerge = 1;

	[SerializeField]
	private float dripRate = 0.5f;

	[SerializeField]
	private FillContainerComponent fillContainer_honey;

	[SerializeField]
	private ParticleSystem smokeParticles;

	[SerializeField]
	private ParticleSystem dripParticles;

	[SerializeField]
	private ParticleSystem smokeParticlesExhaust;

	[SerializeField]
	private Renderer rendererAnimatedHose;

	[SerializeField]
	private StudioEventEmitter emitter_drip;

	[SerializeField]
	private float dripTimer;

	private MaterialPropertyBlock animatedHoseProperty;

	protected override void OnBlockPlaced()
	{
		// The guard keeps a repeated placement call from subscribing the honey handler twice, and
		// the tank is slotted in before base placement runs.
		if (!hasBeenPlaced)
		{
			allTanks[2] = honeyTank;
			honeyTank.OnTankAmountChange += HoneyTankChangedCall;
		}
		base.OnBlockPlaced();
	}

	protected override void OnDestroy()
	{
		base.OnDestroy();
		honeyTank.OnTankAmountChange -= HoneyTankChangedCall;
	}

	protected override void Update()
	{
		base.Update();
		bool flag = CanProcessTanks();
		HandleParticles(flag);
	}

	private void HoneyTankChangedCall()
	{
		if (fillContainer_honey != null)
		{
			fillContainer_honey.SetNormalizedValue(honeyTank.NormalizedTankAmount);
		}
	}

	protected override bool CanProcessTanks()
	{
		// Example: with honeyDrainAtMerge at 1, honey at 0.5 or a full output tank stops
		// processing before the base checks run.
		if (honeyTank.CurrentTankAmount >= honeyDrainAtMerge && !outputTank.IsFull)
		{
			return base.CanProcessTanks();
		}
		return false;
	}

	protected override void ProcessTanks()
	{
		base.ProcessTanks();
		// Honey is drained after the base step, by the same amount that CanProcessTanks required.
		honeyTank.ModifyTank(null, -honeyDrainAtMerge);
	}

	protected override void HandleSounds(bool isActive)
	{
		base.HandleSounds(isActive);
		if (isActive && dripParticles != null && emitter_drip != null)
		{
			// While active, one drip particle and one drip sound fire every dripRate seconds,
			// which is 0.5 by default.
			dripTimer += Time.deltaTime;
			if (dripTimer >= dripRate)
			{
				dripTimer = 0f;
				dripParticles.Emit(1);
				emitter_drip.Play();
			}
		}
	}

	private void HandleParticles(bool particleState)
	{
		if (particleState)
		{
			if (smokeParticles != null)
			{
				smokeParticles.PlaySafe();
			}
			if (smokeParticlesExhaust != null)
			{
				smokeParticlesExhaust.PlaySafe();
			}
			if (rendererAnimatedHose != null)
			{
				// The property block is created once and reused, and reading it first keeps any
				// other per-renderer values already set on the hose.
				if (animatedHoseProperty == null)
				{
					animatedHoseProperty = new MaterialPropertyBlock();
				}
				rendererAnimatedHose.GetPropertyBlock(animatedHoseProperty);
				animatedHoseProperty.SetFloat("_Waves", 3.71f);
				rendererAnimatedHose.SetPropertyBlock(animatedHoseProperty);
			}
			return;
		}
		if (smokeParticles != null)
		{
			smokeParticles.StopSafe();
		}
		if (smokeParticlesExhaust != null)
		{
			smokeParticlesExhaust.StopSafe();
		}
		if (rendererAnimatedHose != null)
		{
			if (animatedHoseProperty == null)
			{
				animatedHoseProperty = new MaterialPropertyBlock();
			}
			rendererAnimatedHose.GetPropertyBlock(animatedHoseProperty);
			animatedHoseProperty.SetFloat("_Waves", 0f);
			rendererAnimatedHose.SetPropertyBlock(animatedHoseProperty);
		}
	}

	public override RGD Serialize_Save()
	{
		// An unplaced extractor produces no save data from either save method.
		if (!hasBeenPlaced)
		{
			return null;
		}
		return new RGD_Block_BiofuelExtractor(this);
	}

	public override RGD_Extractor GetSave()
	{
		if (!hasBeenPlaced)
		{
			return null;
		}
		return new RGD_BiofuelExtactor(this);
	}
}
