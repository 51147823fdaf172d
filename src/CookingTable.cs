/*
 * Runs a networked cooking station. Its child slots hold ingredients, and the host chooses the
 * recipe, times the cook and sends each state change to the other peers. Once OnBlockPlaced has
 * run, looking at the table and pressing interact either starts cooking when no recipe is set or
 * lets a player holding the pickup item take one portion. A client sends each action to the host,
 * while the host applies it locally and relays it by RPC; Deserialize applies these actions when
 * the messages arrive. State lives in currentRecipe, cookTimer and finishedPortions: a recipe with
 * zero portions means cooking, a recipe with portions means food is ready, and no recipe means
 * idle.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using FMODUnity;
using Steamworks;
using UnityEngine;

[RequireComponent(typeof(RaycastInteractable))]
public class CookingTable : MonoBehaviour_ID_Network, IRaycastable
{
	/// <summary>
	/// Stops every effect on load so none shows before HandleParticles starts driving them from
	/// state; any effect field may be unassigned, hence the null checks.
	/// </summary>
	protected virtual void Awake()
	{
		if (this.particle_complete != null)
		{
			this.particle_complete.StopSafe();
		}
		if (this.particle_completeBuff != null)
		{
			this.particle_completeBuff.StopSafe();
		}
		if (this.particle_completeFailedRecipe != null)
		{
			this.particle_completeFailedRecipe.StopSafe();
		}
		if (this.particle_active != null)
		{
			this.particle_active.StopSafe();
		}
	}

	/// <summary>
	/// Most other members depend on this having run. It sets hasBeenPlaced, registers the table for
	/// network messages and caches the network, local player and text manager that later calls use.
	/// Slots are initialised here so that their insert and pickup events reach this table.
	/// </summary>
	protected virtual void OnBlockPlaced()
	{
		this.hasBeenPlaced = true;
		NetworkIDManager.AddNetworkID(this, typeof(CookingTable));
		this.network = ComponentManager<Raft_Network>.Value;
		this.localPlayer = ComponentManager<Network_Player>.Value;
		this.displayText = ComponentManager<DisplayTextManager>.Value;
		this.gooModel.SetActive(false);
		this.finishedModel.SetActive(false);
		this.InitializeSlots();
		this.RetrieveAllRecipes();
	}

	/// <summary>
	/// Only the host advances the timer here. Clients learn that cooking is done from the
	/// CookingPot_Finish RPC sent below.
	/// </summary>
	protected virtual void Update()
	{
		if (!this.hasBeenPlaced)
		{
			return;
		}
		this.HandleBoilSound();
		this.HandleParticles();
		if (Raft_Network.IsHost && this.IsCooking())
		{
			this.cookTimer += Time.deltaTime;
			if (this.cookTimer >= this.CurrentRecipe.CookTime)
			{
				// The message is built from the still-current recipe before FinishCooking runs, so
				// peers receive the index of the recipe that just finished.
				Message_CookingPot_Recipe message_CookingPot_Recipe = new Message_CookingPot_Recipe(Messages.CookingPot_Finish, this.network.NetworkIDManager, base.ObjectIndex, (int)this.CurrentRecipe.RecipeIndex);
				this.network.RPC(message_CookingPot_Recipe, Target.Other, EP2PSend.k_EP2PSendReliable, NetworkChannel.Channel_Game);
				this.FinishCooking();
			}
		}
	}

	/// <summary>
	/// Undoes the registration made in OnBlockPlaced so messages no longer route to this table.
	/// </summary>
	protected override void OnDestroy()
	{
		base.OnDestroy();
		NetworkIDManager.RemoveNetworkID(this, typeof(CookingTable));
	}

	/// <summary>
	/// Called while the player looks at the table. It shows the prompt for the current state and
	/// reads the interact key in the same frame.
	/// </summary>
	public void OnIsRayed()
	{
		if (!this.hasBeenPlaced)
		{
			return;
		}
		// An open menu, a busy item or being out of use range hides any prompt instead of acting.
		if (CanvasHelper.ActiveMenu != MenuType.None || PlayerItemManager.IsBusy || !Helper.LocalPlayerIsWithinDistance(base.transform.position, Player.UseDistance))
		{
			this.displayText.HideDisplayTexts();
			return;
		}
		// A set recipe means cooking or finished food. HandlePickupFood does nothing while cooking
		// because it requires remaining portions.
		if (this.currentRecipe == null)
		{
			this.HandleStartCooking();
			return;
		}
		this.HandlePickupFood();
	}

	public void OnRayEnter()
	{
	}

	public void OnRayExit()
	{
		if (!this.hasBeenPlaced)
		{
			return;
		}
		if (this.displayText != null)
		{
			this.displayText.HideDisplayTexts();
		}
	}

	/// <summary>
	/// Event handler wired in InitializeSlots. The host inserts the item at once and relays the
	/// message; a client only sends the request to the host and leaves its slot unchanged here.
	/// </summary>
	private void OnSlotInsertItem(Network_Player player, CookingTable_Slot slot, ItemInstance itemInstance)
	{
		// A missing player is sent as CSteamID.Nil.
		CSteamID steamID = (player == null) ? CSteamID.Nil : player.steamID;
		Message_CookingPot_Slot message_CookingPot_Slot = new Message_CookingPot_Slot(Messages.CookingPot_Insert, this.network.NetworkIDManager, base.ObjectIndex, steamID, slot.Index, itemInstance);
		if (Raft_Network.IsHost)
		{
			slot.InsertItem(player, itemInstance);
			this.network.RPC(message_CookingPot_Slot, Target.Other, EP2PSend.k_EP2PSendReliable, NetworkChannel.Channel_Game);
			return;
		}
		this.network.SendP2P(this.network.HostID, message_CookingPot_Slot, EP2PSend.k_EP2PSendReliable, NetworkChannel.Channel_Game);
	}

	/// <summary>
	/// Same as OnSlotInsertItem but for removal: the host removes and relays, and a client only
	/// forwards the request.
	/// </summary>
	private void OnSlotPickupItem(Network_Player player, CookingTable_Slot slot, ItemInstance itemInstance)
	{
		CSteamID steamID = (player == null) ? CSteamID.Nil : player.steamID;
		Message_CookingPot_Slot message_CookingPot_Slot = new Message_CookingPot_Slot(Messages.CookingPot_Pickup, this.network.NetworkIDManager, base.ObjectIndex, steamID, slot.Index, itemInstance);
		if (Raft_Network.IsHost)
		{
			slot.RemoveItem(player);
			this.network.RPC(message_CookingPot_Slot, Target.Other, EP2PSend.k_EP2PSendReliable, NetworkChannel.Channel_Game);
			return;
		}
		this.network.SendP2P(this.network.HostID, message_CookingPot_Slot, EP2PSend.k_EP2PSendReliable, NetworkChannel.Channel_Game);
	}

	/// <summary>
	/// Compares by UniqueIndex, so any instance of the same item type counts as already placed.
	/// </summary>
	public bool IngredientIsAlreadyPlaced(Item_Base ingredient)
	{
		foreach (CookingTable_Slot cookingTable_Slot in this.slots)
		{
			if (cookingTable_Slot.HasItem && cookingTable_Slot.CurrentItem.UniqueIndex == ingredient.UniqueIndex)
			{
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Starting needs no leftover portions and at least one filled slot; the subclasses add power
	/// or fuel conditions.
	/// </summary>
	public virtual bool CanStartCooking()
	{
		return this.finishedPortions == 0u && this.GetIngredientCount() != 0u;
	}

	/// <summary>
	/// Means a recipe is set but no portions exist yet. Subclasses narrow this further, which also
	/// pauses the host timer in Update while their extra conditions fail.
	/// </summary>
	protected virtual bool IsCooking()
	{
		return this.CurrentRecipe != null && this.Portions == 0u;
	}

	/// <summary>
	/// The host picks the recipe from its own slots and sends the index with the start RPC. A
	/// client sends -1, and the host resolves the recipe when the message reaches its Deserialize.
	/// </summary>
	private void HandleStartCooking()
	{
		if (!this.CanStartCooking())
		{
			return;
		}
		this.displayText.ShowText(Helper.GetTerm("Game/StartCooking", false), MyInput.Keybinds["Interact"].MainKey, 0, 0, true);
		if (MyInput.GetButtonDown("Interact"))
		{
			Message_CookingPot_Recipe message_CookingPot_Recipe = new Message_CookingPot_Recipe(Messages.CookingPot_Start, this.network.NetworkIDManager, base.ObjectIndex, -1);
			if (Raft_Network.IsHost)
			{
				if (Raft_Network.IsHost)
				{
					// GetRecipeFromIngredients returns fallbackRecipe when no recipe matches the
					// ingredients.
					this.CurrentRecipe = this.GetRecipeFromIngredients();
					message_CookingPot_Recipe.recipeIndex = (int)this.CurrentRecipe.RecipeIndex;
				}
				// Peers start from the index sent here rather than matching their own ingredients.
				this.network.RPC(message_CookingPot_Recipe, Target.Other, EP2PSend.k_EP2PSendReliable, NetworkChannel.Channel_Game);
				this.StartCooking(this.CurrentRecipe);
			}
			else
			{
				this.network.SendP2P(this.network.HostID, message_CookingPot_Recipe, EP2PSend.k_EP2PSendReliable, NetworkChannel.Channel_Game);
			}
			this.displayText.HideDisplayTexts();
		}
	}

	/// <summary>
	/// Offers pickup only while finished portions remain and the selected hotbar item matches
	/// pickupFoodItem by UniqueIndex. Otherwise it shows the requirement text, naming that item
	/// when one is set.
	/// </summary>
	private void HandlePickupFood()
	{
		if (this.currentRecipe == null)
		{
			return;
		}
		if (this.finishedPortions <= 0u)
		{
			return;
		}
		ItemInstance selectedHotbarItem = this.localPlayer.Inventory.GetSelectedHotbarItem();
		if (selectedHotbarItem != null && selectedHotbarItem.Valid && selectedHotbarItem.UniqueIndex == this.pickupFoodItem.UniqueIndex)
		{
			this.displayText.ShowText("Pickup " + this.currentRecipe.Result.settings_Inventory.DisplayName, MyInput.Keybinds["Interact"].MainKey, 0, 0, true);
			if (MyInput.GetButtonDown("Interact"))
			{
				// The message carries the local player's id; on the host, GetMessagePlayer uses
				// the sender's connection id instead.
				Message_NetworkBehaviour_ID_SteamID message_NetworkBehaviour_ID_SteamID = new Message_NetworkBehaviour_ID_SteamID(Messages.CookingPot_PickupFood, this.network.NetworkIDManager, base.ObjectIndex, this.localPlayer.steamID);
				if (Raft_Network.IsHost)
				{
					this.network.RPC(message_NetworkBehaviour_ID_SteamID, Target.Other, EP2PSend.k_EP2PSendReliable, NetworkChannel.Channel_Game);
					this.PickupFood(this.localPlayer);
				}
				else
				{
					this.network.SendP2P(this.network.HostID, message_NetworkBehaviour_ID_SteamID, EP2PSend.k_EP2PSendReliable, NetworkChannel.Channel_Game);
				}
				this.displayText.HideDisplayTexts();
			}
		}
		else if ((this.pickupFoodItem != null && selectedHotbarItem == null) || !selectedHotbarItem.Valid || (selectedHotbarItem != null && selectedHotbarItem.Valid && selectedHotbarItem.UniqueIndex != this.pickupFoodItem.UniqueIndex))
		{
			bool localized = false;
			if (this.pickupFoodItem != null)
			{
				// The item name is handed over through LocalizationParameters.itemX, and localized
				// becomes true only when a name was supplied.
				LocalizationParameters.itemX = this.pickupFoodItem.settings_Inventory.DisplayName;
				localized = true;
			}
			this.displayText.ShowText(Helper.GetTerm(this.localization_requiresHeldPickupItem, localized), 0, true, 0);
		}
		else
		{
			this.displayText.HideDisplayTexts();
		}
	}

	/// <summary>
	/// Keeps the looping emitter in step with IsCooking, calling Play or Stop only on a change so
	/// the loop is not restarted every frame.
	/// </summary>
	private void HandleBoilSound()
	{
		if (this.eventEmitter_cooking != null)
		{
			if (this.eventEmitter_cooking.IsPlaying() && !this.IsCooking())
			{
				this.eventEmitter_cooking.Stop();
				return;
			}
			if (!this.eventEmitter_cooking.IsPlaying() && this.IsCooking())
			{
				this.eventEmitter_cooking.Play();
			}
		}
	}

	/// <summary>
	/// Chooses effects from state. While cooking, only the active effect plays. When food is ready,
	/// the complete effect plays, plus the failed-recipe effect for fallbackRecipe or the buff
	/// effect for buff recipes. When idle, all effects stop.
	/// </summary>
	private void HandleParticles()
	{
		if (this.IsCooking())
		{
			if (this.particle_active != null)
			{
				this.particle_active.PlaySafe();
			}
			if (this.particle_complete != null)
			{
				this.particle_complete.StopSafe();
			}
			if (this.particle_completeFailedRecipe != null)
			{
				this.particle_completeFailedRecipe.StopSafe();
			}
			if (this.particle_completeBuff != null)
			{
				this.particle_completeBuff.StopSafe();
				return;
			}
		}
		else if (this.CurrentRecipe != null && this.Portions > 0u)
		{
			if (this.particle_active != null)
			{
				this.particle_active.StopSafe();
			}
			// A reference comparison: only the exact fallbackRecipe asset counts as a failed
			// recipe.
			if (this.CurrentRecipe == this.fallbackRecipe)
			{
				if (this.particle_complete != null)
				{
					this.particle_complete.PlaySafe();
				}
				if (this.particle_completeFailedRecipe != null)
				{
					this.particle_completeFailedRecipe.PlaySafe();
					return;
				}
			}
			else
			{
				if (this.currentRecipe.IsBuff && this.particle_completeBuff != null)
				{
					this.particle_completeBuff.PlaySafe();
				}
				if (this.particle_complete != null)
				{
					this.particle_complete.PlaySafe();
					return;
				}
			}
		}
		else
		{
			if (this.particle_active != null)
			{
				this.particle_active.StopSafe();
			}
			if (this.particle_complete != null)
			{
				this.particle_complete.StopSafe();
			}
			if (this.particle_completeFailedRecipe != null)
			{
				this.particle_completeFailedRecipe.StopSafe();
			}
			if (this.particle_completeBuff != null)
			{
				this.particle_completeBuff.StopSafe();
			}
		}
	}

	/// <summary>
	/// Returns false for a null recipe or when CanStartCooking fails, so a relayed start is refused
	/// on a peer whose state does not allow it. Otherwise it resets the timer and portions, plays
	/// each slot's throw animation and delays the animator and start sound by startAnimDelay
	/// seconds.
	/// </summary>
	protected virtual bool StartCooking(SO_CookingTable_Recipe recipe)
	{
		if (recipe == null)
		{
			return false;
		}
		if (!this.CanStartCooking())
		{
			return false;
		}
		this.CurrentRecipe = recipe;
		this.cookTimer = 0f;
		this.finishedPortions = 0u;
		foreach (CookingTable_Slot cookingTable_Slot in this.slots)
		{
			cookingTable_Slot.ThrowItemIntoPotAnimation();
		}
		base.StartCoroutine(this.SetAnimationState(true, this.startAnimDelay));
		return true;
	}

	/// <summary>
	/// Waits delay seconds, plays the start or stop one-shot when that event reference is set, then
	/// sets the Cooking animator flag.
	/// </summary>
	private IEnumerator SetAnimationState(bool state, float delay)
	{
		yield return new WaitForSeconds(delay);
		if (state && this.eventRef_startCooking != string.Empty)
		{
			RuntimeManager.PlayOneShot(this.eventRef_startCooking, base.transform.position);
		}
		else if (this.eventRef_stopCooking != string.Empty)
		{
			RuntimeManager.PlayOneShot(this.eventRef_stopCooking, base.transform.position);
		}
		this.anim.SetBool("Cooking", state);
		yield break;
	}

	/// <summary>
	/// Setting finishedPortions to the recipe's portion count ends IsCooking and makes the food
	/// available. It then shows the goo or finished model and stops the cooking animation at once.
	/// The achievement is skipped when the result's UniqueIndex is 203.
	/// </summary>
	protected virtual void FinishCooking()
	{
		if (this.currentRecipe.Result.UniqueIndex != 203)
		{
			AchievementHandler.UnlockAchievement(AchievementType.ach_cookedRecipe);
		}
		this.finishedPortions = this.currentRecipe.Portions;
		this.SetFinishedFoodModel();
		base.StartCoroutine(this.SetAnimationState(false, 0f));
	}

	/// <summary>
	/// Can run on several peers for the same pickup. Only the picking player's own machine swaps
	/// one pickupFoodItem for one result, but every call lowers the count. Example: a 3-portion
	/// recipe allows three pickups, and the third clears the recipe and hides both models, making
	/// the table idle.
	/// </summary>
	private bool PickupFood(Network_Player player)
	{
		if (this.finishedPortions == 0u || this.CurrentRecipe == null || player == null)
		{
			return false;
		}
		if (player.IsLocalPlayer)
		{
			player.Inventory.RemoveItem(this.pickupFoodItem.UniqueName, 1);
			player.Inventory.AddItem(this.currentRecipe.Result.UniqueName, 1);
		}
		player.Animator.SetAnimation(PlayerAnimation.Trigger_GrabItem, false);
		this.finishedPortions -= 1u;
		if (this.finishedPortions == 0u)
		{
			this.CurrentRecipe = null;
			this.gooModel.SetActive(false);
			this.finishedModel.SetActive(false);
		}
		return true;
	}

	/// <summary>
	/// Loads the recipe assets once into a static array shared by all tables.
	/// </summary>
	private void RetrieveAllRecipes()
	{
		if (CookingTable.allRecipes == null)
		{
			CookingTable.allRecipes = Resources.LoadAll<SO_CookingTable_Recipe>("SO_CookingRecipes");
		}
	}

	/// <summary>
	/// Linear search by RecipeIndex. A negative index, such as the -1 in a client's start request,
	/// gives null.
	/// </summary>
	private SO_CookingTable_Recipe GetRecipeFromIndex(int recipeIndex)
	{
		if (recipeIndex < 0)
		{
			return null;
		}
		this.RetrieveAllRecipes();
		foreach (SO_CookingTable_Recipe so_CookingTable_Recipe in CookingTable.allRecipes)
		{
			if ((long)((ulong)so_CookingTable_Recipe.RecipeIndex) == (long)recipeIndex)
			{
				return so_CookingTable_Recipe;
			}
		}
		return null;
	}

	/// <summary>
	/// Returns the first valid recipe of this table's cookingType whose ingredient check passes for
	/// the filled slots, in load order, or fallbackRecipe when none passes.
	/// </summary>
	private SO_CookingTable_Recipe GetRecipeFromIngredients()
	{
		this.RetrieveAllRecipes();
		if (CookingTable.allRecipes == null)
		{
			return this.fallbackRecipe;
		}
		Item_Base[] ingredients = this.GetCurrentIngredients().ToArray();
		foreach (SO_CookingTable_Recipe so_CookingTable_Recipe in CookingTable.allRecipes)
		{
			if (so_CookingTable_Recipe.IsValid && so_CookingTable_Recipe.RecipeType == this.cookingType && so_CookingTable_Recipe.DoesIngredientsCompleteRecipe(ingredients))
			{
				return so_CookingTable_Recipe;
			}
		}
		return this.fallbackRecipe;
	}

	/// <summary>
	/// Collects the base item of each filled slot in slot order, skipping empty slots.
	/// </summary>
	private List<Item_Base> GetCurrentIngredients()
	{
		List<Item_Base> list = new List<Item_Base>();
		foreach (CookingTable_Slot cookingTable_Slot in this.slots)
		{
			if (cookingTable_Slot.HasItem)
			{
				list.Add(cookingTable_Slot.CurrentItem.baseItem);
			}
		}
		return list;
	}

	/// <summary>
	/// Finds slots among the children. The event subscriptions route slot interactions to the
	/// networking handlers above.
	/// </summary>
	private void InitializeSlots()
	{
		this.slots = base.GetComponentsInChildren<CookingTable_Slot>();
		if (this.slots != null)
		{
			for (int i = 0; i < this.slots.Length; i++)
			{
				CookingTable_Slot cookingTable_Slot = this.slots[i];
				if (!(cookingTable_Slot == null))
				{
					cookingTable_Slot.Initialize(this);
					cookingTable_Slot.OnInsertItem += this.OnSlotInsertItem;
					cookingTable_Slot.OnPickupItem += this.OnSlotPickupItem;
				}
			}
		}
	}

	/// <summary>
	/// Matches each slot's own Index value rather than its array position. It returns null for a
	/// negative index or before any slots exist.
	/// </summary>
	private CookingTable_Slot GetSlotFromIndex(int slotIndex)
	{
		if (slotIndex < 0)
		{
			return null;
		}
		if (this.slots == null)
		{
			return null;
		}
		for (int i = 0; i < this.slots.Length; i++)
		{
			if (this.slots[i].Index == slotIndex)
			{
				return this.slots[i];
			}
		}
		return null;
	}

	/// <summary>
	/// On the host, the sender's connection id identifies the player; clients use the id carried in
	/// the message.
	/// </summary>
	private Network_Player GetMessagePlayer(CSteamID messageSteamID, CSteamID remoteID)
	{
		return this.network.GetPlayerFromID(Raft_Network.IsHost ? remoteID : messageSteamID);
	}

	/// <summary>
	/// Counts filled slots; a count of zero blocks CanStartCooking.
	/// </summary>
	private uint GetIngredientCount()
	{
		uint num = 0u;
		foreach (CookingTable_Slot cookingTable_Slot in this.slots)
		{
			if (cookingTable_Slot.HasItem)
			{
				num += 1u;
			}
		}
		return num;
	}

	/// <summary>
	/// Exactly one model shows: goo for the fallback recipe and the finished model for any other
	/// recipe.
	/// </summary>
	private void SetFinishedFoodModel()
	{
		this.gooModel.SetActive(this.CurrentRecipe == this.fallbackRecipe);
		this.finishedModel.SetActive(this.CurrentRecipe != this.fallbackRecipe);
	}

	/// <summary>
	/// Only a placed table saves its cooking state; an unplaced one uses the base save data.
	/// </summary>
	public override RGD Serialize_Save()
	{
		if (this.hasBeenPlaced)
		{
			return new RGD_Block_CookingPot(base.GetComponent<Block>(), new RGD_CookingPot(this));
		}
		return base.Serialize_Save();
	}

	/// <summary>
	/// Restores the timer, portions and recipe, then derives the visuals: the finished models when
	/// portions remain, and the Cooking flag when a recipe is set with no portions. A saved index
	/// matching no recipe leaves the table idle, and slot entries with unknown indices are skipped.
	/// </summary>
	public virtual void RestoreCookingPot(RGD_CookingPot rgdCookingPot)
	{
		if (rgdCookingPot == null)
		{
			return;
		}
		this.CookTimer = rgdCookingPot.cookTimer;
		this.Portions = rgdCookingPot.portions;
		this.CurrentRecipe = this.GetRecipeFromIndex(rgdCookingPot.recipeIndex);
		if (this.CurrentRecipe != null && this.Portions > 0u)
		{
			this.SetFinishedFoodModel();
		}
		this.anim.SetBool("Cooking", this.CurrentRecipe != null && this.Portions <= 0u);
		if (rgdCookingPot.rgdSlots != null)
		{
			for (int i = 0; i < rgdCookingPot.rgdSlots.Length; i++)
			{
				RGD_CookingPot_Slot rgd_CookingPot_Slot = rgdCookingPot.rgdSlots[i];
				CookingTable_Slot slotFromIndex = this.GetSlotFromIndex(rgd_CookingPot_Slot.slotIndex);
				if (slotFromIndex != null)
				{
					rgd_CookingPot_Slot.RestoreSlot(slotFromIndex);
				}
			}
		}
	}

	/// <summary>
	/// Slot insert and pickup check the slot's current state first, so a duplicate or stale request
	/// changes nothing and returns false. A start on the host re-resolves the recipe from its own
	/// slots whatever index arrived; a client uses the index it was sent.
	/// </summary>
	public override bool Deserialize(Message_NetworkBehaviour msg, CSteamID remoteID)
	{
		Messages type = msg.Type;
		switch (type)
		{
		case Messages.CookingPot_Insert:
		{
			Message_CookingPot_Slot message_CookingPot_Slot = msg as Message_CookingPot_Slot;
			CookingTable_Slot slotFromIndex = this.GetSlotFromIndex(message_CookingPot_Slot.slotIndex);
			Network_Player playerFromID = this.GetMessagePlayer(message_CookingPot_Slot.SteamID, remoteID);
			if (slotFromIndex != null && !slotFromIndex.HasItem)
			{
				slotFromIndex.InsertItem(playerFromID, message_CookingPot_Slot.rgdItemInstance.GetRealInstance());
				return true;
			}
			break;
		}
		case Messages.CookingPot_Pickup:
		{
			Message_CookingPot_Slot message_CookingPot_Slot2 = msg as Message_CookingPot_Slot;
			CookingTable_Slot slotFromIndex2 = this.GetSlotFromIndex(message_CookingPot_Slot2.slotIndex);
			Network_Player playerFromID2 = this.GetMessagePlayer(message_CookingPot_Slot2.SteamID, remoteID);
			if (slotFromIndex2 != null && slotFromIndex2.HasItem)
			{
				slotFromIndex2.RemoveItem(playerFromID2);
				return true;
			}
			break;
		}
		default:
			if (type == Messages.CookingPot_PickupFood)
			{
				Message_NetworkBehaviour_ID_SteamID message_NetworkBehaviour_ID_SteamID = msg as Message_NetworkBehaviour_ID_SteamID;
				Network_Player playerFromID3 = this.GetMessagePlayer(message_NetworkBehaviour_ID_SteamID.SteamID, remoteID);
				return this.PickupFood(playerFromID3);
			}
			if (type == Messages.CookingPot_Start)
			{
				Message_CookingPot_Recipe message_CookingPot_Recipe = msg as Message_CookingPot_Recipe;
				SO_CookingTable_Recipe recipe = null;
				if (Raft_Network.IsHost)
				{
					recipe = this.GetRecipeFromIngredients();
					message_CookingPot_Recipe.recipeIndex = (int)recipe.RecipeIndex;
				}
				else
				{
					recipe = this.GetRecipeFromIndex(message_CookingPot_Recipe.recipeIndex);
				}
				return this.StartCooking(recipe);
			}
			if (type == Messages.CookingPot_Finish)
			{
				Message_CookingPot_Recipe message_CookingPot_Recipe2 = msg as Message_CookingPot_Recipe;
				SO_CookingTable_Recipe recipeFromIndex = this.GetRecipeFromIndex(message_CookingPot_Recipe2.recipeIndex);
				if (recipeFromIndex != null)
				{
					// The recipe from the message replaces the local one before finishing, so a
					// peer that refused the start still ends with the host's recipe.
					this.currentRecipe = recipeFromIndex;
					this.FinishCooking();
				}
			}
			break;
		}
		return false;
	}

	/// <summary>
	/// Null while idle; set while cooking and while portions remain.
	/// </summary>
	[SerializeField]
	private SO_CookingTable_Recipe currentRecipe;

	public CookingRecipeType cookingType;

	[SerializeField]
	[Tooltip("Used when cooking items that does not match a recipe")]
	private SO_CookingTable_Recipe fallbackRecipe;

	[SerializeField]
	private GameObject finishedModel;

	[SerializeField]
	private GameObject gooModel;

	[SerializeField]
	[Tooltip("What item to pick up food with")]
	private Item_Base pickupFoodItem;

	[SerializeField]
	private ParticleSystem particle_active;

	[SerializeField]
	private ParticleSystem particle_complete;

	[SerializeField]
	private ParticleSystem particle_completeBuff;

	[SerializeField]
	private ParticleSystem particle_completeFailedRecipe;

	[SerializeField]
	private StudioEventEmitter eventEmitter_cooking;

	[SerializeField]
	[EventRef]
	private string eventRef_stopCooking;

	[SerializeField]
	[EventRef]
	private string eventRef_startCooking;

	[SerializeField]
	protected Animator anim;

	[SerializeField]
	private float startAnimDelay;

	[HideInInspector]
	public Network_Player localPlayer;

	[HideInInspector]
	public DisplayTextManager displayText;

	[SerializeField]
	private bool useKeyOffForStoppingSound;

	/// <summary>
	/// Localization term shown when the wrong item is held; HandlePickupFood passes the pickup
	/// item's name into it.
	/// </summary>
	public string localization_requiresHeldPickupItem = "Game/RequiredItemX";

	private static SO_CookingTable_Recipe[] allRecipes;

	private CookingTable_Slot[] slots;

	public CookingTable_Slot[] Slots
	{
		get
		{
			return this.slots;
		}
	}

	private Raft_Network network;

	/// <summary>
	/// Seconds cooked so far; only the host advances it.
	/// </summary>
	private float cookTimer;

	public SO_CookingTable_Recipe CurrentRecipe
	{
		get
		{
			return this.currentRecipe;
		}
		set
		{
			this.currentRecipe = value;
		}
	}

	public float CookTimer
	{
		get
		{
			return this.cookTimer;
		}
		set
		{
			this.cookTimer = value;
		}
	}

	/// <summary>
	/// Portions left to pick up; zero with a recipe set means still cooking.
	/// </summary>
	private uint finishedPortions;

	public uint Portions
	{
		get
		{
			return this.finishedPortions;
		}
		set
		{
			this.finishedPortions = value;
		}
	}

	/// <summary>
	/// Checked by Update, the ray handlers and saving; set only in OnBlockPlaced.
	/// </summary>
	protected bool hasBeenPlaced;
}
