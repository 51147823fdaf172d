/*
 * Extends the electrified base with an igloo's response. Whenever the base class refreshes its
 * visuals, the animator state, a door open or close sound, the emission intensity and the lights
 * all follow HasElectricity.
 */
using UnityEngine;

public class MeshPathBase_Igloo : MeshPathBase_Electricity
{
	[SerializeField] private Animator iglooAnimator;
	[SerializeField] private Renderer iglooRenderer;
	[SerializeField] private Light[] iglooLights;

	[SerializeField]
	private FMODUnity.StudioEventEmitter emitter_openDoor;
	[SerializeField]
	private FMODUnity.StudioEventEmitter emitter_closeDoor;

	private MaterialPropertyBlock emissionBlock;

	protected override void RefreshElectricityVisuals()
	{
		base.RefreshElectricityVisuals();

		if (iglooAnimator != null)
		{
			iglooAnimator.SetInteger("StateIndex", HasElectricity ? 1 : 0);
			// Door sounds play only when an animator is assigned.
			if (HasElectricity)
			{
				if (emitter_openDoor != null)
					emitter_openDoor.Play();
			}
			else
			{
				if (emitter_closeDoor != null)
					emitter_closeDoor.Play();
			}
		}

		if (iglooRenderer != null)
		{
			// Emission intensity is 12 when powered and 0 otherwise.
			SetIglooEmission(HasElectricity ? 12 : 0);
		}

		SetLampsEnabled(hasElectricity);
	}

	private void SetIglooEmission(int emission)
	{
		if (emissionBlock == null)
			emissionBlock = new MaterialPropertyBlock();

		iglooRenderer.GetPropertyBlock(emissionBlock, 0);
		emissionBlock.SetFloat("_EmissionIntensity", emission);
		iglooRenderer.SetPropertyBlock(emissionBlock);
	}

	private void SetLampsEnabled(bool enabled)
	{
		if (iglooLights != null)
			foreach (var igloolight in iglooLights)
				igloolight.enabled = enabled;
	}
}
