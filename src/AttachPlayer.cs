/*
 * Attaches one player at a time to this object. StartCarryingPlayer parents the player under
 * firstPersonParent and disables their controller; for the local player it also handles input,
 * camera look and the held item as configured. While the player is attached, Update keeps them
 * pinned to the first- or third-person parent, syncs their animations, and releases them on death.
 * StopCarryingPlayer undoes these settings and places the player at a release point.
 */
using System;
using UnityEngine;

public class AttachPlayer : MonoBehaviour
{
	[Serializable]
	public class CameraSettings
	{
		public bool enabled;

		public bool isChild;

		public bool keepRotationOnEnter;

		public float localRotationOnEnter;

		public bool keepRotationOnExit;

		public float localRotationOnExit;
	}

	public System.Action<Network_Player> OnStartCarryPlayer;

	public System.Action<Network_Player> OnStopCarryPlayer;

	public Transform firstPersonParent;

	public Transform thirdPersonParent;

	public Transform stopCarryPlayerTransform;

	public Vector3 stopCarryPlayerOffset;

	public string animationBoolParameter = string.Empty;

	public PlayerFullBodyAnimation fullBodyAnimation;

	public bool autoUpdatePositionToParents = true;

	public bool disableMouseLook = true;

	public bool disableCameraBob = true;

	public bool disablePlayerCollider;

	public bool hideItemInHand;

	public bool setPlayerIsBusy = true;

	public bool dropPlayerCarriedObject = false;

	[SerializeField]
	private CameraSettings cameraX;

	[HideInInspector]
	public Network_Player carriedPlayer;

	/// <summary>
	/// Carrying is defined only by carriedPlayer being non-null. Because StopCarryingPlayer clears
	/// it last, this stays true for the whole release.
	/// </summary>
	public bool HasPlayerAttached => carriedPlayer != null;

	public void OnDestroy()
	{
		if (GameManager.IsQuittingGame)
		{
			return;
		}
		// Animations are reset here, and the release below passes manipulatePosition false, so the
		// player keeps their current world position.
		if (carriedPlayer != null)
		{
			if (!string.IsNullOrEmpty(animationBoolParameter))
			{
				carriedPlayer.Animator.anim.SetBool(animationBoolParameter, value: false);
			}
			if (fullBodyAnimation != PlayerFullBodyAnimation.None_0)
			{
				carriedPlayer.Animator.SetAnimation(PlayerFullBodyAnimation.None_0);
			}
		}
		StopCarryingPlayer(manipulatePosition: false);
	}

	public void Update()
	{
		if (!HasPlayerAttached)
		{
			return;
		}
		if (carriedPlayer.PlayerScript.IsDead)
		{
			StopCarryingPlayer(manipulatePosition: true);
			return;
		}
		if (autoUpdatePositionToParents)
		{
			// Remote players, and a local player in third-person view, use thirdPersonParent when
			// it is set; a local first-person player uses firstPersonParent.
			Transform parent = firstPersonParent;
			if ((!carriedPlayer.IsLocalPlayer || carriedPlayer.currentModel.thirdPersonSettings.ThirdPersonModel) && thirdPersonParent != null)
			{
				parent = thirdPersonParent;
			}
			carriedPlayer.transform.SetParentSafe(parent);
			// Position and rotation are zeroed only when the player actually has a parent, which
			// pins them to it every frame.
			if (carriedPlayer.transform.parent != null)
			{
				carriedPlayer.transform.localPosition = Vector3.zero;
				carriedPlayer.transform.localEulerAngles = Vector3.zero;
				if (parent == thirdPersonParent)
				{
					carriedPlayer.playerPivot.localEulerAngles = Vector3.zero;
				}
			}
		}
		// One view test drives both the animation bool and the full-body animation. They are on
		// for remote players and third-person view, and off in the local first-person view.
		bool flag = !carriedPlayer.IsLocalPlayer || carriedPlayer.currentModel.thirdPersonSettings.ThirdPersonModel;
		if (!string.IsNullOrEmpty(animationBoolParameter) && carriedPlayer.Animator.anim.GetBool(animationBoolParameter) != flag)
		{
			carriedPlayer.Animator.anim.SetBool(animationBoolParameter, flag);
		}
		if (fullBodyAnimation != PlayerFullBodyAnimation.None_0)
		{
			carriedPlayer.Animator.SetAnimation(flag ? fullBodyAnimation : PlayerFullBodyAnimation.None_0);
		}
	}

	/// <summary>
	/// Returns false without changing anything when a player is already carried. Death is
	/// subscribed so the player is released if they die. Controller, collider and parenting changes
	/// apply to any player, while input and camera changes apply only to the local player.
	/// </summary>
	public bool StartCarryingPlayer(Network_Player playerToAttach, bool manipulatePosition = true)
	{
		if (carriedPlayer != null)
		{
			return false;
		}
		playerToAttach.Stats.OnDeath += HandleAttachedPlayerDeath;
		carriedPlayer = playerToAttach;
		if (!string.IsNullOrEmpty(animationBoolParameter))
		{
			carriedPlayer.Animator.anim.SetBool(animationBoolParameter, value: true);
		}
		if (fullBodyAnimation != PlayerFullBodyAnimation.None_0)
		{
			carriedPlayer.Animator.SetAnimation(fullBodyAnimation);
		}
		if (playerToAttach.IsLocalPlayer)
		{
			playerToAttach.PlayerNetworkManager.IsAttached = true;
			playerToAttach.PersonController.SwitchControllerType(ControllerType.Ground);
			playerToAttach.PersonController.ResetPlayerPivotToOriginal();
			if (disableMouseLook)
			{
				playerToAttach.PlayerScript.SetMouseLookScripts(canLook: false);
			}
			else if (cameraX.enabled && cameraX.isChild)
			{
				playerToAttach.PlayerScript.mouseLookXScript.isChild = true;
				if (!cameraX.keepRotationOnEnter)
				{
					playerToAttach.PlayerScript.mouseLookXScript.SetTargetRotX(cameraX.localRotationOnEnter, applyInstantly: false);
				}
				else
				{
					playerToAttach.PlayerScript.mouseLookXScript.SetTargetRotXToCurrentRotation();
				}
			}
			if (disableCameraBob)
			{
				playerToAttach.cameraBobAnimator.SetBool("InWater", value: false);
				playerToAttach.cameraBobAnimator.SetFloat("Speed", 0f);
			}
			if (hideItemInHand)
			{
				playerToAttach.PlayerItemManager.SelectUsable(null);
			}
			if (dropPlayerCarriedObject && playerToAttach.CarryingComponent.IsCarrying)
			{
				playerToAttach.CarryingComponent.CarriedObject.OnStopCarry?.Invoke(playerToAttach, arg2: true);
			}
			// The busy flag follows setPlayerIsBusy; on release it is recomputed rather than
			// forced to false.
			PlayerItemManager.IsBusy = setPlayerIsBusy;
		}
		playerToAttach.PersonController.enabled = false;
		playerToAttach.PersonController.IsMovementFree = false;
		playerToAttach.PersonController.waterFloat.setToSurface = false;
		if (disablePlayerCollider)
		{
			playerToAttach.PersonController.controller.enabled = false;
		}
		playerToAttach.transform.SetParent(firstPersonParent);
		if (manipulatePosition)
		{
			playerToAttach.transform.localPosition = Vector3.zero;
		}
		// Without manipulatePosition the player keeps their world position under the new parent,
		// but rotation is zeroed either way.
		playerToAttach.transform.localEulerAngles = Vector3.zero;
		playerToAttach.playerPivot.localEulerAngles = Vector3.zero;
		OnStartCarryPlayer?.Invoke(playerToAttach);
		return true;
	}

	/// <summary>
	/// Does nothing when no player is carried. OnStopCarryPlayer fires first, while carriedPlayer
	/// is still set, and then the settings from StartCarryingPlayer are reversed.
	/// </summary>
	public void StopCarryingPlayer(bool manipulatePosition = true, bool manipulateEuler = true)
	{
		if (!HasPlayerAttached)
		{
			return;
		}
		OnStopCarryPlayer?.Invoke(carriedPlayer);
		carriedPlayer.Stats.OnDeath -= HandleAttachedPlayerDeath;
		if (!string.IsNullOrEmpty(animationBoolParameter))
		{
			carriedPlayer.Animator.anim.SetBool(animationBoolParameter, value: false);
		}
		if (fullBodyAnimation != PlayerFullBodyAnimation.None_0)
		{
			carriedPlayer.Animator.SetAnimation(PlayerFullBodyAnimation.None_0);
		}
		carriedPlayer.transform.SetParent(null);
		// The release position prefers stopCarryPlayerTransform, then a non-zero
		// stopCarryPlayerOffset from this object. With neither set, the player stays where
		// unparenting left them.
		if (manipulatePosition)
		{
			if (stopCarryPlayerTransform != null)
			{
				carriedPlayer.transform.position = stopCarryPlayerTransform.position;
			}
			else if (stopCarryPlayerOffset != Vector3.zero)
			{
				carriedPlayer.transform.position = base.transform.position + stopCarryPlayerOffset;
			}
		}
		if (manipulateEuler)
		{
			carriedPlayer.transform.eulerAngles = Vector3.zero;
		}
		// The controller's network position is set to wherever the player ended up, before the
		// controller is re-enabled.
		carriedPlayer.PersonController.SetNetworkPosition(carriedPlayer.transform.position);
		carriedPlayer.PersonController.IsMovementFree = true;
		carriedPlayer.PersonController.enabled = true;
		if (disablePlayerCollider)
		{
			carriedPlayer.PersonController.controller.enabled = true;
		}
		if (carriedPlayer.IsLocalPlayer)
		{
			carriedPlayer.PlayerNetworkManager.IsAttached = false;
			PlayerItemManager.IsBusy = PlayerItemManager.ShouldItBeBusy();
			if (disableMouseLook)
			{
				carriedPlayer.PlayerScript.SetMouseLookScripts(canLook: true);
			}
			else
			{
				if (cameraX.enabled && cameraX.isChild)
				{
					carriedPlayer.PlayerScript.mouseLookXScript.isChild = false;
				}
				if (cameraX.enabled)
				{
					if (cameraX.keepRotationOnExit)
					{
						carriedPlayer.PlayerScript.mouseLookXScript.SetTargetRotXToCurrentRotation();
					}
					else
					{
						carriedPlayer.PlayerScript.mouseLookXScript.SetTargetRotX(cameraX.localRotationOnExit, applyInstantly: false);
					}
					carriedPlayer.PlayerScript.mouseLookXScript.ApplyRotations();
				}
			}
			if (hideItemInHand)
			{
				carriedPlayer.Inventory.hotbar.ReselectCurrentSlot();
			}
			carriedPlayer.PersonController.DetachFromLadders();
		}
		carriedPlayer = null;
	}

	/// <summary>
	/// This death callback is subscribed in StartCarryingPlayer and releases the player with
	/// position adjustment, as the dead-player check in Update does.
	/// </summary>
	private void HandleAttachedPlayerDeath()
	{
		if (HasPlayerAttached)
		{
			StopCarryingPlayer(manipulatePosition: true);
		}
	}
}
