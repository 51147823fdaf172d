/*
 * Runs on the held throwable anchor. While a stand is connected, it marks the player busy and
 * keeps the anchor model on the right render layer. Without a stand, it lets the player hold
 * Interact to remove a fully anchored stand, or press Interact to connect a free stand. When the
 * anchor is thrown, it hands the thrown object to the stand and rebuilds a new held anchor from
 * the prefab.
 */
using UnityEngine;
using Steamworks;

/*
This script gets attached when the throwable item is spawned(throwable items have this script)
this should server as a referance to the throwable item what anchor to return back to
and other stuffs(like anchor object display or anchor point or anchor particle controller)
*/

public class Anchor_Throwable : MonoBehaviour {
	public Anchor_Throwable_Stand anchor_stand;
	public Throwable throwable;

	//Prefab of thrown anchor(either projectile prefab or normal anchor prefab)
	[SerializeField]
	private Anchor anchorPrefab;

	public Transform anchorParent;

	private Network_Player playerNetwork;

	private CanvasHelper canvas;

	private float holdRemoveValue = 0;

	private bool isShowingText;

	private void Awake() {
		if(this.throwable != null) {
			// OnThrow is subscribed once in Awake and is not unsubscribed here.
			this.throwable.setThrowableToSurface = false;
			this.throwable.Action_OnThrow += OnThrow;
		}
	}

	private void Start() {
		this.canvas = ComponentManager<CanvasHelper>.Value;
		this.playerNetwork = GetComponentInParent<Network_Player>();
	}

	private void OnDisable() {
		if(this.playerNetwork != null && this.playerNetwork.IsLocalPlayer) {
			// Clearing the flag here, and also in OnDestroy, keeps a disabled or destroyed anchor
			// from leaving the local player marked as busy.
			PlayerItemManager.throwableAnchorBusy = false;
		}
	}

	private void OnDestroy() {
		if(this.playerNetwork != null && this.playerNetwork.IsLocalPlayer) {
			PlayerItemManager.throwableAnchorBusy = false;
		}

		if(this.anchor_stand != null) {
			this.anchor_stand.DisconnectThrowableWithStand();
		}
	}

	private void Update() {
		if(!this.playerNetwork.IsLocalPlayer) {
			return;
		}

		// The flag is cleared every frame and set again only while a stand is connected, so it
		// always reflects the current frame.
		PlayerItemManager.throwableAnchorBusy = false;

		if(this.anchor_stand != null) { //If we have anchor stand, means that throwable has standAnchor equipped
			PlayerItemManager.IsBusy = true;
			PlayerItemManager.throwableAnchorBusy = true;

			int layerMask = LayerMasks.MASK_Default.value;

			if(this.playerNetwork.IsLocalPlayer && !this.playerNetwork.currentModel.thirdPersonSettings.ThirdPersonModel && this.throwable.InHand) {
				// First-person players render the held anchor with the hand camera; third-person
				// models, and anchors not in hand, use the default layer.
				layerMask = LayerMasks.MASK_HandCamera.value;
			}

			//Old is that when stand connected with throwable, hand camera renders it. But this creates some sort of issue which engine renders it first, so
			//wait till camera is looking at it(when you move it to inventory).
			if(this.throwable != null && this.throwable.throwableObject != null) {
				this.throwable.throwableObject.gameObject.SetLayerSafe(layerMask);
			}
		} else {//There is no anchor stand, so continue showing interact with a stand text
			if(CanvasHelper.ActiveMenu != MenuType.None || PlayerItemManager.IsBusy) {
				return;
			}

			RaycastHit hit;

			// The stand component is read from the hit transform itself, so the tagged object must
			// carry the Anchor_Throwable_Stand.
			if(Helper.HitAtCursor(out hit, Player.UseDistance, LayerMasks.MASK_Item) && hit.transform.tag == "ThrowableAnchor") {
				Anchor_Throwable_Stand stand = hit.transform.GetComponent<Anchor_Throwable_Stand>();

				if(stand.FullyAnchored) {
					this.canvas.displayTextManager.ShowText(Helper.GetTerm("Game/Remove"), MyInput.Keybinds["Interact"].MainKey, 0, 0, true);
					this.isShowingText = true;

					if(MyInput.GetButton("Interact")) {
						// Progress adds up frame time while Interact is held, so the stand is
						// removed after one second of continuous holding; releasing the button
						// resets the progress.
						this.holdRemoveValue += Time.deltaTime;

						this.canvas.SetLoadCircle(this.holdRemoveValue);

						if(this.holdRemoveValue >= 1f) {
							this.canvas.SetLoadCircle(false);
							this.canvas.displayTextManager.HideDisplayTexts();

							this.isShowingText = false;

							stand.DestroyStand();
						}
					} else if(this.holdRemoveValue > 0) {
						this.canvas.SetLoadCircle(false);

						this.holdRemoveValue = 0f;
					}
				} else if(this.anchor_stand == null && !stand.IsBusy() && !stand.HasThrownAnchor) {
					this.canvas.displayTextManager.ShowText(Helper.GetTerm("Game/PickUp"), MyInput.Keybinds["Interact"].MainKey, 0, 0, false);
					this.isShowingText = true;

					if(MyInput.GetButtonDown("Interact")) {
						this.canvas.displayTextManager.HideDisplayTexts();

						this.isShowingText = false;

						Message_NetworkBehaviour_SteamID msg = new Message_NetworkBehaviour_SteamID(
							Messages.ConnectThrowableAnchorStand, stand, playerNetwork.Network.GetIDFromPlayer(playerNetwork));

						// The host first tells the other players and then connects locally; a
						// client only sends the request to the host.
						if(Raft_Network.IsHost) {
							playerNetwork.Network.RPC(msg,
							Target.Other, EP2PSend.k_EP2PSendReliable, NetworkChannel.Channel_Game);

							stand.ConnectStandWithThrowable(this.playerNetwork);
						} else {
							this.playerNetwork.SendP2P(
							msg,
							EP2PSend.k_EP2PSendReliable, NetworkChannel.Channel_Game
						);
						}
					}
				}
				else {
					this.isShowingText = false;
					this.canvas.displayTextManager.HideDisplayTexts();
				}
			} else {
				if(this.holdRemoveValue > 0) {
					this.canvas.SetLoadCircle(false);
					this.holdRemoveValue = 0;
				}

				// The text is hidden only if this component showed it, so texts shown by other
				// tools stay visible.
				if (this.isShowingText) {
					this.isShowingText = false;
					this.canvas.displayTextManager.HideDisplayTexts();
				}
			}
		}
	}

	private void OnThrow() {
		this.playerNetwork.Animator.anim.SetBool("HookThrow", false);
		this.playerNetwork.Animator.anim.SetBool("HookInHand", false);

		//Fires when the throwable is actually thrown, set the throwable anchor to it's origin
		if(this.anchor_stand == null) {
			Debug.LogError("Anchor stand is null(missing)", this.gameObject);
		}

		if(this.throwable == null) {
			Debug.LogError("Throwable is null", this.gameObject);
		} else if (this.throwable.throwableObject == null) {
			Debug.LogError("Throwable object is null", this.gameObject);
		}

		// The stand receives the thrown object's Anchor before throwableObject is replaced below.
		// The stand reference is then cleared, so this runs only once for each connection.
		this.anchor_stand.OnThrowableThrow(this.throwable.throwableObject.GetComponent<Anchor>());
		this.anchor_stand = null; //Make this null so the above is not called multiple times

		//Ragdoll the held anchor to inventorys hand
		Anchor anchorInHand = Instantiate(this.anchorPrefab, anchorParent.position, Quaternion.identity, anchorParent);

		this.throwable.throwableObject = anchorInHand.transform;
		this.throwable.throwableObjectBody = anchorInHand.transform.GetComponent<Rigidbody>();
		this.throwable.waterFloat = anchorInHand.transform.GetComponent<WaterFloatDravelin2>();
		this.throwable.CanThrow = true;
		this.throwable.throwableObjectBody.isKinematic = true;

		this.throwable.PickupThrowable(true);
		this.throwable.ResetCanThrow();
	}
}
