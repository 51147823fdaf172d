/*
 * Runs each frame for the local player. It finds what the crosshair is on, sets the aim icon from
 * the target's tag, shows the pickup prompt and picks up on Interact. The raycast helper keeps the
 * previous frame's raycastables so it can send enter, exit and per-frame calls, and this is how
 * hold-to-collect PickupChanneling targets are driven. Pickups are routed by type to the animal,
 * item net, notebook note or plain item handler. Networked pickups are removed through
 * PickupObjectManager with the player's Steam ID; others are added to the inventory here and
 * returned to the pool.
 */
using System.Collections.Generic;
using UnityEngine;

public class Pickup : MonoBehaviour, SceneEventInterface
{
	/// <summary>
	/// Static, so one flag is shared by all instances; only the local player's Update sets it, and
	/// OnSceneEvent clears it on unload.
	/// </summary>
	public static bool isHoveringOverPickup;

	public LayerMask pickupMask;

	private PlayerInventory playerInventory;

	private PlayerAnimator playerAnimator;

	private DisplayTextManager displayTextManager;

	private bool showingText;

	private Network_Player playerNetwork;

	private PickupItem pickupItem;

	private PickupChanneling pickupChanneling;

	private SoundManager soundManager;

	private CanvasHelper canvas;

	/// <summary>
	/// Raycastables under the crosshair on the last frame, or null when there were none; compared
	/// against the current list to find enters and exits.
	/// </summary>
	private List<IRaycastable> latestRaycastables;

	private void Start()
	{
		playerNetwork = GetComponent<Network_Player>();
		playerAnimator = playerNetwork.Animator;
		playerInventory = playerNetwork.Inventory;
		displayTextManager = ComponentManager<DisplayTextManager>.Value;
		canvas = ComponentManager<CanvasHelper>.Value;
		soundManager = ComponentManager<SoundManager>.Value;
	}

	private void Update()
	{
		// Remote player objects carry this component too but never raycast or take input here.
		if (!playerNetwork.IsLocalPlayer)
		{
			return;
		}
		if (CanvasHelper.ActiveMenu != MenuType.None)
		{
			displayTextManager.HideDisplayTexts();
			return;
		}
		if (PlayerItemManager.throwableAnchorBusy)
		{
			return;
		}
		RaycastInteractable raycastInteractable = RaycastForRayInteractables();
		// Cleared every frame so that last frame's target can never be picked up.
		pickupItem = null;
		pickupChanneling = null;
		bool flag = false;
		if (raycastInteractable != null)
		{
			isHoveringOverPickup = true;
			if (raycastInteractable.CompareTag("Pickup_Shovel"))
			{
				// This child lookup only decides whether quest items get the shovel icon;
				// pickupItem is taken again from the target itself below.
				pickupItem = raycastInteractable.GetComponentInChildren<PickupItem>();
				if (pickupItem != null)
				{
					if (pickupItem.pickupItemType != PickupItemType.QuestItem)
					{
						canvas.SetAimSprite(AimSprite.Shovelable);
					}
				}
				else
				{
					canvas.SetAimSprite(AimSprite.Shovelable);
				}
			}
			else if (raycastInteractable.CompareTag("PickupHook"))
			{
				canvas.SetAimSprite(AimSprite.Mineable);
			}
			else if (raycastInteractable.CompareTag("Resource"))
			{
				ResourceRegenerative componentInChildren = raycastInteractable.transform.GetComponentInChildren<ResourceRegenerative>();
				if (componentInChildren != null)
				{
					canvas.SetAimSprite(componentInChildren.resource.aimAtSprite);
				}
			}
			else if (raycastInteractable.CompareTag("MacheteInteract"))
			{
				canvas.SetAimSprite(AimSprite.Macheteable);
			}
			else if (raycastInteractable.CompareTag("Tree"))
			{
				canvas.SetAimSprite(AimSprite.Choppable);
			}
			else
			{
				canvas.SetAimSprite(AimSprite.Default);
			}
			pickupItem = raycastInteractable.transform.GetComponent<PickupItem>();
			pickupChanneling = raycastInteractable.transform.GetComponent<PickupChanneling>();
			// Pickable only if the target itself has a PickupItem that allows pickup and is not
			// tagged NotPickupable.
			flag = pickupItem != null && pickupItem.canBePickedUp && !pickupItem.CompareTag("NotPickupable");
			// A channeled target with yield left shows the hold prompt instead of the press
			// prompt; item nets get no prompt but can still be collected with Interact.
			if (pickupChanneling != null && pickupChanneling.HasYield)
			{
				DisplayPickupName(true);
			}
			else if (flag && pickupItem.pickupItemType != PickupItemType.ItemNet)
			{
				DisplayPickupName();
			}
			else if (showingText)
			{
				showingText = false;
				displayTextManager.HideDisplayTexts();
			}
		}
		else
		{
			// Resets the icon once, on the first frame with no target.
			if (isHoveringOverPickup)
			{
				canvas.SetAimSprite(AimSprite.Default);
				isHoveringOverPickup = false;
			}
			if (showingText)
			{
				showingText = false;
				displayTextManager.HideDisplayTexts();
			}
		}
		if (flag && MyInput.GetButtonDown("Interact") && pickupItem != null)
		{
			PickupItemByType(pickupItem);
		}
	}

	public void DisplayPickupName(bool isChanneledItem = false)
	{
		// The item name reaches the prompt through LocalizationParameters.itemX rather than as an
		// argument.
		LocalizationParameters.itemX = pickupItem.PickupName;
		if (!isChanneledItem)
		{
			displayTextManager.ShowText(Helper.GetTerm("Game/PickUpX"), MyInput.Keybinds["Interact"].MainKey);
		}
		else
		{
			displayTextManager.ShowText(Helper.GetTerm("Game/HoldToPickupX"), MyInput.Keybinds["Interact"].MainKey);
		}
		showingText = true;
	}

	private RaycastInteractable RaycastForRayInteractables()
	{
		// Reach is 10% beyond Player.UseDistance, and trigger colliders count as hits.
		RaycastInteractable raycastInteractable = Helper.FindInteractable(Player.UseDistance * 1.1f, QueryTriggerInteraction.Collide);
		List<IRaycastable> list = null;
		if (raycastInteractable != null)
		{
			list = raycastInteractable.RaycastableObjects;
			// Entries from last frame that are missing from the new list get OnRayExit; for
			// example, last frame {A, B} and now {B, C} sends the exit to A.
			if (latestRaycastables.ContainsItems())
			{
				foreach (IRaycastable latestRaycastable in latestRaycastables)
				{
					if (list == null || !list.Contains(latestRaycastable))
					{
						latestRaycastable.OnRayExit();
					}
				}
			}
			if (list.ContainsItems())
			{
				foreach (IRaycastable item in list)
				{
					if (item != null)
					{
						// In the same example, C gets OnRayEnter because it is new, and both B and
						// C get OnIsRayed, which fires every frame while aimed at.
						if (!latestRaycastables.ContainsItems() || !latestRaycastables.Contains(item))
						{
							item.OnRayEnter();
						}
						item.OnIsRayed();
					}
				}
			}
		}
		else if (latestRaycastables.ContainsItems())
		{
			// With no hit, everything from last frame is exited.
			foreach (IRaycastable latestRaycastable2 in latestRaycastables)
			{
				if (latestRaycastable2 != null)
				{
					latestRaycastable2.OnRayExit();
				}
			}
		}
		// An empty list is stored as null so the next frame sees nothing as previously hovered.
		if (!list.ContainsItems())
		{
			latestRaycastables = null;
		}
		else
		{
			latestRaycastables = list;
		}
		return raycastInteractable;
	}

	/// <summary>
	/// forcePickup skips the canBePickedUp check in the animal and plain-item paths; item nets and
	/// notes ignore it.
	/// </summary>
	public void PickupItemByType(PickupItem pickupItem, bool forcePickup = false)
	{
		switch (pickupItem.pickupItemType)
		{
		case PickupItemType.DomesticAnimal:
			PickupDomestic(pickupItem, forcePickup);
			break;
		case PickupItemType.ItemNet:
			PickupItemNet(pickupItem as ItemNet);
			break;
		case PickupItemType.NoteBookNote:
			PickupNoteBookNote(pickupItem as NoteBookNotePickup);
			break;
		default:
			PickupItem(pickupItem, forcePickup);
			break;
		}
	}

	public void OnSceneEvent(SceneEvent sceneEvent)
	{
		if (sceneEvent == SceneEvent.Unload)
		{
			// The static flag outlives the scene, so it is reset here.
			isHoveringOverPickup = false;
		}
	}

	public bool GetIsHoveringOverPickup()
	{
		return isHoveringOverPickup;
	}

	/// <summary>
	/// Grants items in priority order. A valid itemInstance is added alone and the method returns
	/// at once, skipping the dropper and specific pickups. Otherwise every yield entry is added,
	/// then any random dropper items, then each specific pickup's own grant.
	/// </summary>
	public void AddItemToInventory(PickupItem item)
	{
		if (!(item == null))
		{
			if (item.itemInstance != null && item.itemInstance.Valid)
			{
				playerInventory.AddItem(item.itemInstance);
				return;
			}
			else if (item.yieldHandler != null)
			{
				if (item.yieldHandler.Yield.Count != 0)
				{
					foreach (Cost item2 in item.yieldHandler.Yield)
					{
						playerInventory.AddItem(item2.item.UniqueName, item2.amount);
					}
				}
			}
			else if (item != null && !(item is QuestItemPickup))
			{
				Debug.Log("Yield handler is null" + item.gameObject.name, base.gameObject);
			}
			if (item.dropper != null)
			{
				Item_Base[] randomItems = item.dropper.GetRandomItems();
				for (int i = 0; i < randomItems.Length; i++)
				{
					if (randomItems[i] != null)
					{
						playerInventory.AddItem(randomItems[i].UniqueName);
					}
				}
			}
			if (item.specificPickups == null)
			{
				return;
			}
			foreach (Pickup_Specific specificPickup in item.specificPickups)
			{
				specificPickup.PickupSpecific(playerInventory);
			}
		}
	}

	public void PickupItem(PickupItem pickup, bool forcePickup = false, bool triggerHandAnimation = true)
	{
		if (forcePickup || pickup.canBePickedUp)
		{
			if (triggerHandAnimation)
			{
				playerAnimator.SetAnimation(PlayerAnimation.Trigger_GrabItem, false);
			}
			// Networked pickups are removed through PickupObjectManager with this player's Steam
			// ID, and this method adds nothing to the inventory itself; stopTrackUseRPC decides
			// which removal call is used.
			if (pickup.networkID != null)
			{
				if (pickup.networkID.stopTrackUseRPC)
				{
					PickupObjectManager.RemovePickupItemNetwork(pickup.networkID, playerNetwork.steamID);
				}
				else
				{
					PickupObjectManager.RemovePickupItem(pickup.networkID, playerNetwork.steamID);
				}
			}
			else
			{
				// Without a network ID, the item is granted here and its object handed back to the
				// pool manager.
				AddItemToInventory(pickup);
				PoolManager.ReturnObject(pickup.gameObject);
			}
			displayTextManager.HideDisplayTexts();
		}
	}

	private void PickupDomestic(PickupItem pickup, bool forcePickup = false)
	{
		if (!forcePickup && !pickup.canBePickedUp)
		{
			return;
		}
		playerAnimator.SetAnimation(PlayerAnimation.Trigger_GrabItem, false);
		if (pickup.networkID != null)
		{
			// The networked animal becomes an item instance of the item at index 257 with amount
			// 1, which is what AddItemToInventory takes first when that instance is valid.
			pickup.itemInstance = new ItemInstance(ItemManager.GetItemByIndex(257), 1, 1, "");
			// The state machine may sit on the pickup or above it, so the parent chain is searched
			// second; the text from a TextWriterObject beneath it is stored in exclusiveString.
			AI_StateMachine_Domestic aI_StateMachine_Domestic = pickup.GetComponent<AI_StateMachine_Domestic>();
			if (aI_StateMachine_Domestic == null)
			{
				aI_StateMachine_Domestic = pickup.GetComponentInParent<AI_StateMachine_Domestic>();
			}
			pickup.itemInstance.exclusiveString = aI_StateMachine_Domestic.transform.GetComponentInChildren<TextWriterObject>().GetText();
			if (pickup.networkID.stopTrackUseRPC)
			{
				PickupObjectManager.RemovePickupItemNetwork(pickup.networkID, playerNetwork.steamID);
			}
			else
			{
				PickupObjectManager.RemovePickupItem(pickup.networkID, playerNetwork.steamID);
			}
		}
		else
		{
			AddItemToInventory(pickup);
			PoolManager.ReturnObject(pickup.gameObject);
		}
		displayTextManager.HideDisplayTexts();
	}

	private void PickupItemNet(ItemNet itemNet)
	{
		// An empty net does nothing: no animation and no transfer.
		if (itemNet.itemCollector.collectedItems.Count > 0)
		{
			playerAnimator.SetAnimation(PlayerAnimation.Trigger_GrabItem, false);
			itemNet.itemCollector.AddCollectedItemsToPlayer(playerNetwork);
		}
	}

	private void PickupNoteBookNote(NoteBookNotePickup note, bool triggerHandAnimation = true)
	{
		if (triggerHandAnimation)
		{
			playerAnimator.SetAnimation(PlayerAnimation.Trigger_GrabItem, false);
		}
		soundManager.PlayUI_MoveItem();
		// The note's network object is removed only when it has an ID, but the notebook unlock
		// below always runs.
		if (note.networkID != null)
		{
			if (note.networkID.stopTrackUseRPC)
			{
				PickupObjectManager.RemovePickupItemNetwork(note.networkID, playerNetwork.steamID);
			}
			else
			{
				PickupObjectManager.RemovePickupItem(note.networkID, playerNetwork.steamID);
			}
		}
		note.noteBook.UnlockSpecificNoteNetworked(note.noteIndex, true);
	}
}
