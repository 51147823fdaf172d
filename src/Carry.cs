/*
 * Makes an object something a player can pick up and carry. While the local player looks at it
 * within use distance, OnIsRayed shows a carry prompt and raises OnStartCarry on Interact. While
 * the local player carries it, Update shows a drop prompt, raises OnStopCarry on Interact or
 * death, and calls HandleBeingCarried. The two events only announce the request; StartCarrying and
 * StopCarrying are the separate public calls that change who carries it and toggle its colliders.
 * A 0.2 s cooldown after each start or drop keeps one press from both picking up and dropping.
 */
using System;
using UnityEngine;

public class Carry : MonoBehaviour, IRaycastable {
	public Action<Network_Player> OnStartCarry;

	public Action<Network_Player, bool> OnStopCarry;

	public Network_Player carryingPlayer;

	public Rigidbody body;

	[SerializeField]
	private Collider[] colliders;

	[SerializeField]
	private PlayerAnimation carryAnimation;

	public CarryObjectType carryObjectType;

	protected DisplayTextManager textManager;

	/// <summary>
	/// Counts down in Update; while it is positive, the pickup prompt is hidden and carried-object
	/// handling is paused. Set to 0.2 s on each start or drop.
	/// </summary>
	private float cooldownTimer;

	private Network_Player localPlayer;

	private bool allowCarry = true;

	private bool allowDisplayText = true;

	public bool canJumpWhenCarried = true;

	public bool enableDropIfRaycastingOther = true;

	public bool AllowCarry {
		get {
			return allowCarry;
		}
		set {
			allowCarry = value;
		}
	}

	public bool AllowDisplayText {
		get {
			return allowDisplayText;
		}
		set {
			allowDisplayText = value;
		}
	}

	public bool IsBeingCarried {
		get {
			return carryingPlayer != null;
		}
	}

	private void Awake() {
		WorldShiftManager.OnWorldShift += OnWorldShift;
	}

	private void Start() {
		CanvasHelper canvasHelper = ComponentManager<CanvasHelper>.Value;
		if (canvasHelper != null) {
			textManager = canvasHelper.displayTextManager;
		}
	}

	private void Update() {
		// While the cooldown runs, the carried-object branch below is skipped, so the Interact
		// press that began a carry is not also read as a drop.
		if (cooldownTimer > 0f) {
			cooldownTimer -= Time.deltaTime;
		}
		else if (carryingPlayer != null && carryingPlayer.IsLocalPlayer) {
			if (AllowDisplayText) {
				ShowStopCarryText();
			}
			else {
				textManager.HideDisplayTexts();
			}
			if (carryingPlayer != null) {
				// Death raises OnStopCarry with true instead of handling input.
				if (carryingPlayer.PlayerScript.IsDead) {
					if (OnStopCarry != null) {
						OnStopCarry(carryingPlayer, true);
					}
					textManager.HideDisplayTexts();
					return;
				}
				// HandleCarryInput invokes OnStopCarry without a null check, so it runs only when
				// a handler is attached.
				if (OnStopCarry != null) {
					HandleCarryInput();
				}
			}
			// Checked again so HandleBeingCarried only runs if carryingPlayer is still set after
			// input handling.
			if (carryingPlayer != null) {
				HandleBeingCarried();
			}
		}
	}

	private void OnDestroy() {
		WorldShiftManager.OnWorldShift -= OnWorldShift;
	}

	public void OnIsRayed() {
		if (textManager == null || !AllowCarry) {
			return;
		}
		// The prompt is hidden rather than shown during the cooldown, while already carried, when
		// a menu is open, beyond Player.UseDistance, or while the item manager is busy.
		if (cooldownTimer > 0f || carryingPlayer != null || CanvasHelper.ActiveMenu != 0 || !Helper.LocalPlayerIsWithinDistance(base.transform.position, Player.UseDistance) || PlayerItemManager.IsBusy) {
			textManager.HideDisplayTexts();
			return;
		}
		ShowCarryText();
		if (localPlayer == null) {
			localPlayer = ComponentManager<Network_Player>.Value;
		}
		// Only a local player whose CarryingComponent holds nothing can start a carry.
		if (OnStartCarry != null && localPlayer != null && localPlayer.CarryingComponent != null && !localPlayer.CarryingComponent.IsCarrying && MyInput.GetButtonDown("Interact")) {
			OnStartCarry(ComponentManager<Network_Player>.Value);
			cooldownTimer = 0.2f;
		}
	}

	public void OnRayEnter() {
	}

	public void OnRayExit() {
		if (textManager != null) {
			textManager.HideDisplayTexts();
		}
	}

	private void OnWorldShift(Vector3 shift) {
		// Only root objects are shifted; parented ones follow their parent.
		if (base.transform.parent == null) {
			base.transform.position -= shift;
		}
	}

	/// <summary>
	/// Empty hook, called each frame the local player carries the object, after input handling.
	/// </summary>
	protected virtual void HandleBeingCarried() {
	}

	protected virtual void HandleCarryInput() {
		if (MyInput.GetButtonDown("Interact")) {
			// Ignores the press when dropping is disabled while the carrier hovers over another
			// pickup; ShouldDisplayDropText uses the same test to hide the prompt.
			if (!enableDropIfRaycastingOther && carryingPlayer != null && carryingPlayer.PickupScript.GetIsHoveringOverPickup()) {
				return;
			}
			OnStopCarry(carryingPlayer, false);
			textManager.HideDisplayTexts();
			cooldownTimer = 0.2f;
		}
	}

	public void StartCarrying(Network_Player player) {
		if (!(player == null)) {
			cooldownTimer = 0.2f;
			carryingPlayer = player;
			player.PlayerItemManager.HideItemInHand();
			player.CarryingComponent.CarriedObject = this;
			// IsBusy is static, so while set it hides the prompt in OnIsRayed for every carriable
			// object.
			if (player.IsLocalPlayer) {
				PlayerItemManager.IsBusy = true;
			}
			if (carryAnimation != PlayerAnimation.None) {
				player.Animator.SetAnimation(carryAnimation, false);
			}
			DisableCollider();
		}
	}

	public void StopCarrying(Network_Player player) {
		if (!(player == null)) {
			carryingPlayer = null;
			player.CarryingComponent.CarriedObject = null;
			if (player.IsLocalPlayer) {
				PlayerItemManager.IsBusy = false;
				// The hotbar slot is reselected only when StartCarrying played a carry animation.
				if (carryAnimation != PlayerAnimation.None) {
					player.Inventory.hotbar.ReselectCurrentSlot();
				}
				if (textManager != null) {
					textManager.HideDisplayTexts();
				}
			}
			EnableCollider();
		}
	}

	/// <summary>
	/// Only clears the carrier and re-enables colliders; unlike StopCarrying, it leaves the
	/// player's CarryingComponent and IsBusy untouched.
	/// </summary>
	public void AbortCarry() {
		EnableCollider();
		carryingPlayer = null;
	}

	public void EnableCollider() {
		if (colliders != null) {
			Collider[] array = colliders;
			foreach (Collider collider in array) {
				collider.enabled = true;
			}
		}
	}

	public void DisableCollider() {
		if (colliders != null) {
			Collider[] array = colliders;
			foreach (Collider collider in array) {
				collider.enabled = false;
			}
		}
	}

	private void ShowCarryText() {
		textManager.ShowText(Helper.GetTerm("Game/CarryAnimal", false), MyInput.Keybinds["Interact"].MainKey, 0, 1, false);
	}

	protected virtual void ShowStopCarryText() {
		if (ShouldDisplayDropText()) {
			textManager.ShowText(Helper.GetTerm("Game/DropAnimal", false), MyInput.Keybinds["Interact"].MainKey, 0, 0, false);
		}
	}

	protected bool ShouldDisplayDropText() {
		if (!enableDropIfRaycastingOther && carryingPlayer != null && carryingPlayer.PickupScript.GetIsHoveringOverPickup()) {
			return false;
		}
		return true;
	}
}
