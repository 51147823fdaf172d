/*
 * Runs a flooding hatch. Interacting starts the fill container filling, shows the water plane,
 * deactivates the linked enablers' objects, plays two sounds and moves the ladder collider away.
 * When the fill completes, the sounds and particles stop. HardStopEffectsViaRestore cuts the
 * effects immediately when state is restored.
 */
using UnityEngine;

public class LandmarkItem_WaterLoggedHatch : LandmarkItem_Quest
{
	public Collider ladderCollider;

	public FillContainerComponent fillComponent;

	[SerializeField]
	private GameObject waterPlane;

	[SerializeField]
	private ParticleSystem particles;

	public ObjectEnabler[] objEnablersToToggle;

	[SerializeField]
	private StudioEventEmitterSustain emitter_Hatch;

	[SerializeField]
	private StudioEventEmitterSustain emitter_WaterHitFloor;

	[HideInInspector]
	public Vector3 defaultLadderPos;

	private void Awake()
	{
		fillComponent.OnFilledCompletely += OnWaterFilled;
	}

	private void Start()
	{
		// This is captured once, so repeated hide calls offset from the same start instead of
		// stacking.
		defaultLadderPos = ladderCollider.transform.position;
	}

	private void OnWaterFilled()
	{
		emitter_Hatch?.Stop();
		emitter_WaterHitFloor.Stop();
		StopParticles();
	}

	public override RGD_LandmarkItem GetSave()
	{
		return new RGD_LandmarkItem_WaterLoggedHatch(this, this);
	}

	public void HardStopEffectsViaRestore()
	{
		emitter_Hatch?.StopHard();
		emitter_WaterHitFloor?.StopHard();
		// The particles stop one second later; Invoke looks the method up by its string name.
		Invoke("StopParticles", 1f);
	}

	public void StopParticles()
	{
		particles?.Stop();
	}

	public void StartFilling()
	{
		fillComponent.SetNormalizedValue(1f, instant: false);
		waterPlane.SetActiveSafe(true);
	}

	public void HatchInteract()
	{
		StartFilling();
		if (objEnablersToToggle != null)
		{
			ObjectEnabler[] array = objEnablersToToggle;
			foreach (ObjectEnabler objectEnabler in array)
			{
				objectEnabler.DeactivateAllObject(-999);
			}
		}
		emitter_Hatch?.Play();
		emitter_WaterHitFloor?.Play();
		HideLadderClimbColliderViaPosition();
	}

	public void HideLadderClimbColliderViaPosition()
	{
		// Moves the ladder 5 units along negative world Z from its start, for example (0,0,10) to
		// (0,0,5), rather than disabling the collider.
		ladderCollider.transform.position = defaultLadderPos - Vector3.forward * 5f;
	}
}
