/*
 * A placed bed lets the local player lie down and get up, and holds per-bed respawn fractions and
 * overnight regen and decay values. While the bed is looked at, OnIsRayed gates on placement,
 * menus and the player's state, then HandleAwake shows the sleep prompt; pressing Interact sends
 * Bed_Enter, and the host also puts its own player to sleep through its bed component.
 * AttachPlayer and DettachPlayer do the actual posing and releasing, and currentPlayer is the only
 * occupancy state behind Busy. Placed beds are registered with BedManager and removed again on
 * destroy.
 */
using UnityEngine;
using Steamworks;

[RequireComponent(typeof(RaycastInteractable))]
public class Bed : Block, IRaycastable
{
	#region INSPECTOR
	#region RESPAWN SETTINGS
	/// <summary>
	/// The inspector stores a percentage from 1 to 100, and the property returns it as a fraction,
	/// so 50 becomes 0.5; hunger and thirst below work the same way.
	/// </summary>
	public float HealthRespawnPercentage { get { return healthPercentage / 100; } }
	[Range(1, 100)]
	[SerializeField] float healthPercentage = 50;
	
	public float HungerRespawnPercentage { get { return hungerPercentage / 100; } }
	[Range(1, 100)]
	[SerializeField] float hungerPercentage = 50;
	
	public float ThirstRespawnPercentage { get { return thirstPercentage / 100; } }
	[Range(1, 100)]
	[SerializeField] float thirstPercentage = 50;
	#endregion 
	#region REGEN SETTINGS
	
	/// <summary>
	/// Regen and decay values are returned as stored, with no division by 100, unlike the respawn
	/// percentages above.
	/// </summary>
	public float HealthRegen { get { return healthRegen; } }
	[Range(0, 100)]
	[Header("Regen settings/night")]
	[SerializeField] float healthRegen = 0.6f;
	
	public float HungerDecay { get { return hungerDecay; }  }
	[Range(0, 100)]
	[SerializeField] float hungerDecay = 0.6f;
	
	public float ThirstDecay { get { return thirstDecay; } }
	[Range(0, 100)]
	[SerializeField] float thirstDecay = 0.6f;
	#endregion 
	
	[Header("Animation settings")]
	[SerializeField]
	private PlayerFullBodyAnimation fullbodyAnimation = PlayerFullBodyAnimation.None_0;
	public PlayerFullBodyAnimation FullbodyAnimation { get { return fullbodyAnimation; } }
	
	[Header("Respawn settings")]
	[SerializeField]
	Transform respawnPoint;
	public Transform RespawnPoint { get { return respawnPoint; } }

	[SerializeField]
	Transform sleepPoint;

	[SerializeField]
	BoxCollider interactBox;

	[SerializeField]
	GameObject sheetSleeping;

	[SerializeField]
	GameObject sheetNormal;
	#endregion
	#region MISC VARIABLES
	/// <summary>
	/// The player lying in this bed, or null when empty; Busy is derived from it, so both attach
	/// and detach must keep it in step.
	/// </summary>
	private Network_Player currentPlayer;
	
	public bool Busy { 
		get { return currentPlayer != null; }
	}

	/// <summary>
	/// Both references are cached in Start, so the prompt and interaction methods below assume
	/// Start has already run.
	/// </summary>
	private CanvasHelper canvas = null;
	private Network_Player localPlayer = null;

	/// <summary>
	/// Records whether this bed put up prompt text, so OnRayExit hides display texts only when this
	/// bed showed them.
	/// </summary>
	private bool showText;
	#endregion
	#region UNITY FUNCTIONS
	protected override void Start()
	{
		base.Start();

		canvas = ComponentManager<CanvasHelper>.Value;
		localPlayer = ComponentManager<Network_Player>.Value;
	}
	
	protected override void OnDestroy()
	{
		base.OnDestroy();

		BedManager.RemoveBed(this);

		// Releases any occupant, so a destroyed bed does not leave a player parented to the locked
		// pivot with movement disabled.
		if (Busy)
			DettachPlayer();
	}

	public override void OnFinishedPlacement ()
	{
		base.OnFinishedPlacement();
		// Beds join BedManager only once placement finishes, not while being positioned.
		BedManager.AddBed(this);
	}

	#endregion
	#region BASIC BED/PLAYER INTERACTION
	/// <summary>
	/// Returns at once if the bed is occupied. Input, mouse look, held item, camera bob and buffs
	/// are changed only for the local player, while the controller, the sleeping flag, the
	/// animation, the parenting and the snap to sleepPoint apply to every player copy.
	/// </summary>
	public void AttachPlayer(Network_Player player)
	{
		if (Busy)
			return;

		SetSheetState(true);
		currentPlayer = player;

		if (player.IsLocalPlayer)
		{
			PlayerItemManager.IsBusy = true;
			currentPlayer.PersonController.SwitchControllerType(ControllerType.Ground);
			currentPlayer.PersonController.DetachFromLadders();
			currentPlayer.PersonController.IsMovementFree = false;
			currentPlayer.PlayerItemManager.SelectUsable(null);
			currentPlayer.PlayerScript.SetMouseLookScripts(false);
			currentPlayer.cameraBobAnimator.SetBool("InWater", false);
			currentPlayer.cameraBobAnimator.SetFloat("Speed", 0);
			currentPlayer.PersonController.enabled = false;
			currentPlayer.Stats.buffManager.ClearBuffs();
			PlayerItemManager.IsBusy = true;
		}

		currentPlayer.PersonController.controller.enabled = false;
		currentPlayer.BedComponent.Sleeping = true;
		currentPlayer.Animator.SetAnimation(FullbodyAnimation);
		// The player is parented under the locked pivot first, and the world position and rotation
		// are then copied from sleepPoint.
		currentPlayer.transform.SetParent(GameManager.Singleton.lockedPivot);

		currentPlayer.transform.position = sleepPoint.position;
		currentPlayer.transform.rotation = sleepPoint.rotation;

		currentPlayer.PersonController.ResetPlayerPivotToOriginal();
	}

	/// <summary>
	/// Does nothing when empty. Every client restores the player's animation, collider and
	/// movement, but only the local player is moved to RespawnPoint, unstuck and given their hotbar
	/// back. currentPlayer is cleared last because every earlier step dereferences it.
	/// </summary>
	public void DettachPlayer()
	{
		if (!Busy)
			return;

		SetSheetState(false);

		if (currentPlayer.UsingNoclip)
		{
			currentPlayer.flightCamera.Disable(false);
		}

		currentPlayer.BedComponent.Sleeping = false;
		currentPlayer.Animator.SetAnimation(PlayerFullBodyAnimation.None_0);
		currentPlayer.PlayerScript.incapacitatedCollider.enabled = false;
		currentPlayer.PersonController.IsMovementFree = true;
		currentPlayer.PersonController.enabled = true;

		if (currentPlayer.IsLocalPlayer)
		{
			PlayerItemManager.IsBusy = false;
			currentPlayer.PlayerScript.SetMouseLookScripts(true);

			currentPlayer.transform.position = RespawnPoint.position;
			
			currentPlayer.PlayerScript.MakeUnStuck();
			currentPlayer.Inventory.hotbar.ReselectCurrentSlot();
			currentPlayer.PersonController.ResetExternalVelocity();
		}

		currentPlayer.PersonController.controller.enabled = true;
		// Scale is forced back to one whatever the locked pivot parenting left.
		currentPlayer.transform.localScale = Vector3.one;
		
		currentPlayer.BedComponent.CurrentBed = null;
		currentPlayer = null;
	}

	/// <summary>
	/// Acts only when the local player is the sleeper. Outside a slumber, and while not waiting to
	/// respawn, it shows the stop prompt plus reasons why sleep cannot start, in text slots 1 and
	/// 2. Interact or Cancel sends Bed_Exit: the host broadcasts it and stops sleeping at once,
	/// while a client only messages the host.
	/// </summary>
	public void HandleAsleep()
	{
		if (currentPlayer == null || !currentPlayer.IsLocalPlayer)
			return;

		if (!BedManager.Slumbering && !localPlayer.PlayerScript.waitingForRespawn)
		{
			showText = true;

			canvas.displayTextManager.ShowText(
				Helper.GetTerm("Game/StopSleep"),
				MyInput.Keybinds["Interact"].MainKey,
				0,
				0,
				true
			);

			if (!BedManager.BedTime())
				canvas.displayTextManager.ShowText(Helper.GetTerm("Game/CantSleepDay"), 1);

			if (!BedManager.AllPlayersSleeping())
				canvas.displayTextManager.ShowText(Helper.GetTerm("Game/CantSleepPlayers"), 2);

			
			if (MyInput.GetButtonDown("Interact") || MyInput.GetButtonDown("Cancel"))
			{
				canvas.displayTextManager.HideDisplayTexts();
				showText = false;

				if(Raft_Network.IsHost)
                {
					localPlayer.Network.RPC(new Message_NetworkBehaviour(Messages.Bed_Exit, localPlayer), Target.Other, EP2PSend.k_EP2PSendReliable, NetworkChannel.Channel_Game);
					localPlayer.BedComponent.StopSleep();
				}
				else
				{
					localPlayer.SendP2P(new Message_NetworkBehaviour(Messages.Bed_Exit, localPlayer), EP2PSend.k_EP2PSendReliable, NetworkChannel.Channel_Game);
				}
			}
		}
		else
		{
			canvas.displayTextManager.HideDisplayTexts();
			showText = false;
		}
	}

	/// <summary>
	/// An occupied bed hides its prompt and offers nothing. Otherwise the sleep prompt shows while
	/// the local player is in range.
	/// </summary>
	private void HandleAwake()
	{
		if(Busy)
		{
			showText = false;
			canvas.displayTextManager.HideDisplayTexts();

			return;
		}

		// Range is measured from the world-space centre of interactBox, not from the bed's origin.
		if (Helper.LocalPlayerIsWithinDistance(interactBox.transform.TransformPoint(interactBox.center), Player.UseDistance))
		{
			showText = true;

			canvas.displayTextManager.ShowText(
				Helper.GetTerm("Game/Sleep"),
				MyInput.Keybinds["Interact"].MainKey,
				0,
				0,
				false
			);

			if (MyInput.GetButtonDown("Interact"))
			{
				canvas.displayTextManager.HideDisplayTexts();

				// The message carries ObjectIndex so that receivers can find this bed.
				Message_Bed_Enter msg = new Message_Bed_Enter(Messages.Bed_Enter, localPlayer, ObjectIndex);

                if (Raft_Network.IsHost)
                {
					localPlayer.Network.RPC(msg, Target.Other, EP2PSend.k_EP2PSendReliable, NetworkChannel.Channel_Game);
					localPlayer.BedComponent.Sleep(this);
                }
                else
                {
					localPlayer.SendP2P(msg, EP2PSend.k_EP2PSendReliable, NetworkChannel.Channel_Game);
				}
			}
		}
		else
        {
			canvas.displayTextManager.HideDisplayTexts();
			showText = false;
		}
	}
	#endregion
	#region HELPER FUNCTIONS
	/// <summary>
	/// Shows one sheet model and hides the other; either may be unassigned.
	/// </summary>
	private void SetSheetState(bool playerSleeping)
	{
		if (sheetSleeping != null)
			sheetSleeping.SetActiveSafe(playerSleeping);

		if (sheetNormal != null)
			sheetNormal.SetActiveSafe(!playerSleeping);
	}
	#endregion

	#region RAYCAST INTERACTABLES
	public void OnIsRayed()
	{
		// Unplaced beds still being positioned ignore rays.
		if (!hasBeenPlaced)
			return;

		if (PlayerItemManager.IsBusy || CanvasHelper.ActiveMenu != MenuType.None)
			return;

		// The player must be awake and must be neither carrying nor being carried; a missing
		// component blocks the prompt.
		if(localPlayer != null && localPlayer.BedComponent != null && localPlayer.RessurectComponent != null &&
			!localPlayer.BedComponent.Sleeping && !localPlayer.RessurectComponent.IsCarrying && !localPlayer.RessurectComponent.BeingCarried)
			HandleAwake();
	}

	public void OnRayEnter()
	{
	}

	/// <summary>
	/// Clears only text this bed showed, leaving other prompts alone.
	/// </summary>
	public void OnRayExit()
	{
		if (showText)
		{
			canvas.displayTextManager.HideDisplayTexts();
			showText = false;
		}
	}
	#endregion
}
