/*
 * Switches a player character's visuals between first-person arms and a third-person full body,
 * picks hair styles, applies outfits and keeps the local camera's field of view in step with a
 * chosen style. Start sets up the animator and, for the local player, subscribes
 * ThirdPersonStateChange to the third-person toggle; that handler and the hat equipment both go
 * through ActivateHairStyle, which checks the current view mode. The mesh setters read the hazmat
 * suit state so the hazmat mesh replaces the normal one whenever a mesh is shown. playerNetwork is
 * looked up again in several methods, so they still work if called before Start has found it.
 */
using UnityEngine;
using static Helper;

public class CharacterModelModifications : MonoBehaviour
{
	public RuntimeAnimatorController thirdPersonController;

	public RuntimeAnimatorController firstPersonController;

	[SerializeField]
	Avatar avatar;

	public SkinnedMeshRenderer fullBodyMesh;

	[SerializeField]
	GameObject fullBodyMeshHazmat;

	[SerializeField]
	SkinnedMeshRenderer armMesh;

	[SerializeField]
	GameObject armMeshHazmat;

	public SkinnedMeshRenderer[] hairMeshes;

	[UnityEngine.Serialization.FormerlySerializedAs("colorSchemes")]
	public Outfit[] outfits;

	public HairStyleConnection[] hairStyles;

	public VoiceType voiceType = VoiceType.Maya;

	/// <summary>
	/// Remembered style for third person; ActivateHairStyle only overwrites it when asked to, so
	/// the Bald style used in first person doesn't replace it.
	/// </summary>
	HairStyle currentHairStyle = HairStyle.Full;
	public HairStyle CurrentHairStyle { get => currentHairStyle;}

	/// <summary>
	/// Read every frame by Update: CurrentSetting follows the graphics FOV slider, while Default
	/// pins the camera at 50.
	/// </summary>
	FOVStyle currentFOVStyle = FOVStyle.CurrentSetting;
	public ThirdPerson thirdPersonSettings;

	public Transform skeletonBone;

	public Transform headBone;

	public Transform leftHandItemHolder;

	public Transform rightHandItemHolder;

	public Transform cameraHolder;

	public Transform ropeConnectTransform;

	public Transform hatParent;

	Vector3 originalSkeletonPos = Vector3.zero;

	Vector3 originalCameraHolderPos = Vector3.zero;

	public BoxCollider incapacitatedCollider;
	public BoxCollider[] entityColliders;

	Network_Player playerNetwork;

	Settings settings;

	void CopyBodyMaterialToArm()
	{
		foreach(Outfit temp in outfits)
        {
			temp.fpArmMaterial = temp.bodyMaterial;
		}
	}

	// Start is called before the first frame update
	void Start()
	{
		settings = ComponentManager<Settings>.Value;

		playerNetwork = GetComponentInParent<Network_Player>();
		Animator animator = GetComponentInParent<Animator>();

		// A remote player gets the third-person controller, while the local player keeps its
		// current controller and only has its avatar replaced.
		if (playerNetwork != null && animator != null)
		{
			if (playerNetwork.IsLocalPlayer == false)
				animator.runtimeAnimatorController = thirdPersonController;

			animator.avatar = avatar;

			// The local player starts in first person with arms shown and Full hair recorded as
			// current; ActivateHairStyle keeps the hair hidden unless third person is on.
			if (playerNetwork.IsLocalPlayer)
			{
				playerNetwork.currentModel.thirdPersonSettings.OnThirdpersonModelChange += ThirdPersonStateChange;
				armMesh.gameObject.SetActive(true);
				fullBodyMesh.gameObject.SetActive(false);
			}
			else
			{
				fullBodyMesh.gameObject.SetActive(true);
				armMesh.gameObject.SetActive(false);
			}

			if (playerNetwork != null && playerNetwork.IsLocalPlayer)
			{
				ActivateHairStyle(HairStyle.Full, true);
			}
		}

        // Runs even when either lookup above fails, so cameraHolder and skeletonBone must always
        // be assigned.
        originalCameraHolderPos = cameraHolder.localPosition;
		originalSkeletonPos = skeletonBone.localPosition;
	}

	void Update()
	{
		if (playerNetwork == null)
		{
			playerNetwork = GetComponentInParent<Network_Player>();
		}

		// Only the local player's camera is driven, and the comparisons avoid writing the same
		// value every frame.
		if (settings != null && playerNetwork != null && playerNetwork.IsLocalPlayer == true)
		{
			switch (currentFOVStyle)
			{
				case FOVStyle.CurrentSetting:
					if(settings.graphicsBox.FOVSlider.value != playerNetwork.Camera.fieldOfView)
					    playerNetwork.Camera.fieldOfView = settings.graphicsBox.FOVSlider.value;
					break;
				case FOVStyle.Default:
					if (playerNetwork.Camera.fieldOfView != 50f)
					{
						playerNetwork.Camera.fieldOfView = 50f;
					}
					break;
			}
		}
	}

	void ThirdPersonStateChange(bool newThirdPersonState)
	{
		// Hair is left alone while the hazmat suit is on. First person hides the hair by choosing
		// Bald, and third person restores the remembered style without changing it.
		if (playerNetwork.HazmatSuit.Equipped == true)
		{
			return;
		}

		if (newThirdPersonState == false)
		{
			ActivateHairStyle(HairStyle.Bald, false);
		}
		else
		{
			ActivateHairStyle(currentHairStyle, false);
		}
	}

	public bool ApplyOutfit(int outfitIndex)
	{
		// Out-of-range indices and empty entries return false; with 3 outfits, both index 3 and
		// index -1 are rejected.
		if (outfitIndex >= outfits.Length || outfitIndex < 0)
			return false;

		Outfit thisOutfit = outfits[outfitIndex];

		if (thisOutfit == null)
			return false;

		thisOutfit.ApplyOutfit(fullBodyMesh, armMesh, hairMeshes);
		return true;
	}

	public void ActivateHairStyle(HairStyle style, bool useAsCurrentHairStyle)
	{
		if (playerNetwork == null)
		{
			playerNetwork = GetComponentInParent<Network_Player>();
		}

		// Every style is switched off first, and if two entries share a style, the last one wins.
		// The match is shown only for remote players or a local player in third person, but it can
		// still become current, so it reappears on a later switch to third person.
		HairStyleConnection activate = null;

		foreach(HairStyleConnection temp in hairStyles)
		{
			if (temp.hairStyle == style)
			{
				activate = temp;
			}

			temp.SetState(false);
		}

		if (playerNetwork.IsLocalPlayer == false || playerNetwork.currentModel.thirdPersonSettings.ThirdPersonModel == true)
		{
			if (activate != null)
			{
				activate.SetState(true);
			}
		}

		if (useAsCurrentHairStyle == true && activate != null)
		{
			currentHairStyle = activate.hairStyle;
		}
	}

	public void SetFOVStyle(FOVStyle style)
	{
		if (currentFOVStyle != style)
		{
			currentFOVStyle = style;
		}
	}

	public void UpdateArmAndBodyMesh()
	{
		if(playerNetwork == null)
		{
			playerNetwork = GetComponentInParent<Network_Player>();
		}

		// Remote players always show the full body; the local player shows the full body in third
		// person and the arms in first person.
		if (playerNetwork.IsLocalPlayer == false)
		{
			SetFullBodyMeshState(true);
			SetArmMeshState(false);
		}
		else
		{
			if (thirdPersonSettings.ThirdPersonModel == true)
			{
				SetFullBodyMeshState(true);
				SetArmMeshState(false);
			}
			else
			{
				SetFullBodyMeshState(false);
				SetArmMeshState(true);
			}
		}
	}

	public void SetFullBodyMeshState(bool state)
	{
		if (playerNetwork == null)
		{
			playerNetwork = GetComponentInParent<Network_Player>();
		}

		// Showing turns on exactly one of the hazmat or normal mesh, and hiding turns both off.
		if (state == true)
		{
			bool hazmat = playerNetwork.HazmatSuit.Equipped;

			fullBodyMeshHazmat.gameObject.SetActiveSafe(hazmat);
			fullBodyMesh.gameObject.SetActiveSafe(!hazmat);
		}
		else
		{
			fullBodyMeshHazmat.gameObject.SetActiveSafe(false);
			fullBodyMesh.gameObject.SetActiveSafe(false);
		}
	}

	public void SetArmMeshState(bool state)
	{
		if (playerNetwork == null)
		{
			playerNetwork = GetComponentInParent<Network_Player>();
		}

		// Follows the same rule as the body: one of the two arm meshes is shown, depending on the
		// hazmat suit, or neither.
		if (state == true)
		{
			bool hazmat = playerNetwork.HazmatSuit.Equipped;

			armMeshHazmat.gameObject.SetActiveSafe(hazmat);
			armMesh.gameObject.SetActiveSafe(!hazmat);
		}
		else
		{
			armMesh.gameObject.SetActiveSafe(false);
			armMeshHazmat.gameObject.SetActiveSafe(false);
		}
	}
}

public enum VoiceType
{
	Regular,
	Maya
}
