/*
 * Repairs and reinforces foundation blocks that the local player aims at while holding the hammer,
 * and plays the hammer's swing and reinforce sounds. Each frame the code picks the first
 * foundation-type block among all raycast hits and passes it to a repair step and a reinforce
 * step. Repairing deducts the repair recipe's cost and heals the block directly. Reinforcing shows
 * a ghost of the armored mesh and asks the host to run ReinforceBlock; the host runs it itself and
 * tells the other players. OnSelect and OnDeSelect switch the shared BlockCreator on and off, and
 * remove the reinforce ghost.
 */
using FMODUnity;
using UnityEngine;
using Steamworks;

public class Hammer : MonoBehaviour {
	[SerializeField]
	private int blockRepairAmount;

	[SerializeField]
	private BlockCreator blockCreator;

    [EventRef]
    [SerializeField]
    private string eventRef_swing;

    [SerializeField]
	private ParticleController woodParticles;

	[SerializeField]
	private Item_Base repairItem;

	[SerializeField]
	private Item_Base reinforceItem;

	[SerializeField]
	private GhostDisplayer reinForceGhostPrefab;

	[EventRef]
	[SerializeField]
	private string eventRef_reinforce;

	private GhostDisplayer reinforceGhostObject;

	private Network_Player playerNetwork;

	private CanvasHelper canvas;

	private void Start() {
		this.canvas = ComponentManager<CanvasHelper>.Value;

		playerNetwork = GetComponentInParent<Network_Player>();

		// Detaching the particle root lets the wood particles stay where the hit happened instead
		// of moving with the holder.
		woodParticles.particleParent.SetParent(null);
    }

	private void Update() {
		if(!playerNetwork.IsLocalPlayer) {
			return;
		}

		HandleRepairingAndReinforcement();
    }

	public void OnSelect() {
        this.blockCreator.gameObject.SetActive(true);
        this.blockCreator.OnHammerSelect();
    }

	public void OnDeSelect() {
		blockCreator.OnHammerDeselect();
		blockCreator.SetGhostBlockVisibility(false);
        this.blockCreator.gameObject.SetActive(false);

		if(canvas != null) {
			canvas.displayTextManager.HideDisplayTexts();
		}

		if(reinforceGhostObject != null) {
			reinforceGhostObject.Remove();
		}
	}

	public void OnHammerStart() {
		RuntimeManager.PlayOneShotAttached(this.eventRef_swing, this.gameObject);
	}

	private void HandleRepairingAndReinforcement() {
		// While another tool holds the busy flag or a menu is open, nothing is targeted, and any
		// hint text is hidden.
		if (PlayerItemManager.IsBusy || CanvasHelper.ActiveMenu != MenuType.None) {
			this.canvas.displayTextManager.HideDisplayTexts();
			return;
		}

		RaycastHit[] raycastHits;
		Block targetBlock = null;

		if (Helper.HitAllAtCursor(out raycastHits, Player.UseDistance * 2f, LayerMasks.MASK_Block)) {
			// Only the first hit whose block has one of the listed indices is handled; other
			// blocks earlier in the hit list are skipped, and the loop stops once a match is
			// handled.
			foreach (RaycastHit raycastHit in raycastHits) {
				Block block = raycastHit.transform.GetComponentInParent<Block>();

				if (block != null) {
					int uniqueIndex = block.buildableItem.UniqueIndex;
					bool handled = false;

					switch (uniqueIndex) {
					case 2: //Foundation
					case 8: //Foundation with square
					case 189:
					case 382: //Foundation with fisher
					case 383: //Foundation with fisher
					case 387: //Foundation with fisher
					case 503: //Foundation with magnet, same as the normal one
						targetBlock = block;
						this.HandleRepairingOfBlock(block, raycastHit);
						this.HandleReinforcementOfBlock(block, raycastHit);
						handled = true;
						break;
					}

					if (handled) {
						break;
					}
				}
			}
		}

		// The ghost stays visible only while a foundation is targeted and the reinforce item is
		// the last buildable chosen in the build menu.
		if(targetBlock == null || blockCreator.buildMenu.lastSelectedBuildabe == null || blockCreator.buildMenu.lastSelectedBuildabe != reinforceItem) {
			if(this.reinforceGhostObject != null) {
				this.reinforceGhostObject.Hide();
			}
		}

		if(targetBlock == null) {
			this.canvas.displayTextManager.HideDisplayTexts();
		}
	}

	private void HandleRepairingOfBlock(Block block, RaycastHit hit) {
		if(block.CanBeRepaired()) {
            // Example: a NormalizedHealth of 0.75 shows as "75% " followed by the localized health
            // term.
            this.canvas.displayTextManager.ShowText((block.NormalizedHealth * 100f) + "% " + Helper.GetTerm("Game/Health"));

			Item_Base currentBuildable = blockCreator.GetCurrentBlockType();
			bool quickRepair = MyInput.GetButtonDown("MMB");

            // Left click repairs only while the repair item is the selected buildable, but a
            // middle click repairs whatever is selected. Both need enough resources for the repair
            // recipe.
            if(((currentBuildable != null
                && currentBuildable.UniqueIndex == repairItem.UniqueIndex
                && MyInput.GetButtonDown("LMB"))
                || quickRepair)
                && blockCreator.HasEnoughResourcesToBuild(repairItem.settings_recipe.NewCost)) {
				this.woodParticles.SetPosition(hit.point);
				this.woodParticles.SetLookRotation(hit.normal);
				this.woodParticles.PlayParticles();
				this.playerNetwork.Animator.SetAnimation(PlayerAnimation.Trigger_ItemHitTrigger, false);

				this.playerNetwork.Inventory.RemoveCostMultiple(this.repairItem.settings_recipe.NewCost, false);

				block.Repair(this.blockRepairAmount);

				this.canvas.displayTextManager.HideDisplayTexts();
			}
		} else {
			this.canvas.displayTextManager.HideDisplayTexts();
		}
	}

	private void HandleReinforcementOfBlock(Block block, RaycastHit hit) {
		if(block.CanBeReinforced()) {
			Item_Base currentBuildable = blockCreator.GetCurrentBlockType();

			if(currentBuildable != null && currentBuildable.UniqueIndex == reinforceItem.UniqueIndex) {
				Block_Foundation blockFoundation = block as Block_Foundation;

				if(blockFoundation != null) {
					this.canvas.displayTextManager.ShowText(Helper.GetTerm("Game/SetFortified"));

					// The ghost is made once and then reused. Each frame it is moved onto the
					// aimed foundation's mesh and lifted 0.02 in local space, with its local
					// rotation reset.
					if(reinforceGhostObject == null) {
						this.reinforceGhostObject = Instantiate(this.reinForceGhostPrefab, block.transform.position, block.transform.rotation, block.transform);
					}

					this.reinforceGhostObject.meshFilter.sharedMesh = blockFoundation.armoredMesh;
					this.reinforceGhostObject.transform.SetParent(blockFoundation.meshRenderer.transform);
					this.reinforceGhostObject.transform.localPosition = new Vector3(0f, 0.02f, 0f);
					this.reinforceGhostObject.transform.localEulerAngles = Vector3.zero;
					this.reinforceGhostObject.Show();

					bool hasEnoughResources = blockCreator.HasEnoughResourcesToBuild(this.reinforceItem.settings_recipe.NewCost);

					if(hasEnoughResources && MyInput.GetButtonDown("LMB")) {
						Message_BlockCreator_SetReinforced msg = new Message_BlockCreator_SetReinforced(
							Messages.BlockCreator_SetReinforced,
							this.blockCreator,
							this.playerNetwork.steamID,
							block.ObjectIndex,
							true
							);

						// The host applies the change itself and then tells the other players; a
						// client only sends the request to the host.
						if(Raft_Network.IsHost) {
							this.ReinforceBlock(blockFoundation);

							playerNetwork.Network.RPC(msg, Target.Other, EP2PSend.k_EP2PSendReliable, NetworkChannel.Channel_Game);
						} else {
							this.playerNetwork.SendP2P(msg, EP2PSend.k_EP2PSendReliable, NetworkChannel.Channel_Game);
						}
						this.canvas.displayTextManager.HideDisplayTexts();
					}

					// The ghost's material shows whether the player can currently afford the
					// reinforcement.
					this.reinforceGhostObject.meshRenderer.sharedMaterial = hasEnoughResources ? this.reinforceGhostObject.validMaterial : this.reinforceGhostObject.invalidMaterial;
				}
			}
		} else if(this.reinforceGhostObject != null) {
			this.reinforceGhostObject.Hide();
		}
	}

	/// <summary>
	/// On the host, a null or already reinforced block is rejected with false. Elsewhere the change
	/// is applied without those checks. The animation and the cost deduction (skipped in god mode)
	/// happen only for the local player, but the sound plays for every player.
	/// </summary>
	public bool ReinforceBlock(Block block) {
		if (Raft_Network.IsHost) {
			if (block == null || block.Reinforced) {
				return false;
			}
		}

		block.Reinforced = true;
		block.SetHealth(block.MaxHealth);

		if (this.playerNetwork.IsLocalPlayer) {
			this.playerNetwork.Animator.SetAnimation(PlayerAnimation.Trigger_ItemHitTrigger, false);

			if(!Cheat.UseGodMode) {
				this.playerNetwork.Inventory.RemoveCostMultiple(this.reinforceItem.settings_recipe.NewCost, false);
			}
		}

		RuntimeManager.PlayOneShotAttached(this.eventRef_reinforce, this.gameObject);
		return true;
	}
}
