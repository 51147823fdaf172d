/*
 * Exercises item handling in a hosted session: dropping stacks, picking up local and networked
 * pickups, wearing equipment, researching recipes, axing and reinforcing blocks, throwing,
 * carrying and filling a cup. Each test starts from HostPlayer, which makes this process the host
 * and points the static lookups the game code reads at the local player. These lookups are
 * ComponentManager values and the private network fields of Helper and PickupObjectManager. Tests
 * build the scene objects they need, usually inactive until their fields are set through Set, then
 * drive input with Host.SetKey and Host.RunFrames and check inventory counts and object state.
 * Dispose clears the static game-mode and busy flags after each test.
 */
using System.Collections.Generic;
using Steamworks;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static Engine;
using static ItemsPlayer4Tests;

// Dropping, picking up, wearables, tools, throwing, research, carrying and water.
public class ItemsPlayer3Tests : System.IDisposable
{
	// A host session with a local player (ItemsPlayer2Tests.LocalPlayer) known to the network by its id.
	static Network_Player HostPlayer()
	{
		Engine.Fresh();
		SetHost(true);
		GameManager.IsQuittingGame = false;
		ItemsPlayer2Tests.GameMode();
		Network_Player player = ItemsPlayer2Tests.LocalPlayer();
		// A fixed id for the local player, registered both as a remote user and as the network's
		// localSteamID, so a message carrying this id resolves to this same player.
		player.steamID = new CSteamID(76561198000000001UL);
		player.Network.remoteUsers.Add(player.steamID, player);
		Set(player.Network, "localSteamID", player.steamID);
		// Points the static component lookups, and the private network fields of Helper and
		// PickupObjectManager, at this player's equipment and network, so the tested classes reach
		// these instances and not ones left by another test.
		ComponentManager<PlayerEquipment>.Value = player.PlayerEquipment;
		ComponentManager<Raft_Network>.Value = player.Network;
		Set(typeof(Helper), "network", player.Network);
		Set(typeof(PickupObjectManager), "network", player.Network);
		return player;
	}

	/// <summary>
	/// xUnit disposes the test class after each test; resetting these statics keeps a game mode,
	/// difficulty or busy flag set by one test from carrying into the next.
	/// </summary>
	public void Dispose()
	{
		Set(typeof(GameModeValueManager), "isSetup", false);
		Set(typeof(GameModeValueManager), "currentDifficulty", null);
		PlayerItemManager.IsBusy = false;
	}

	// A pickup as a floating-item prefab holds it: PickupItem with a yield, optionally networked.
	static PickupItem Pickup(bool networked, params Cost[] yield)
	{
		GameObject go = new GameObject("Pickup");
		// The object stays inactive until the yield asset and the optional network component are
		// attached, and is enabled only at the end, so its components start with these fields
		// already filled.
		go.SetActive(false);
		SO_ItemYield asset = ScriptableObject.CreateInstance<SO_ItemYield>();
		asset.yieldAssets = new List<Cost>(yield);
		PickupItem pickup = go.AddComponent<PickupItem>();
		pickup.yieldHandler = go.AddComponent<YieldHandler>();
		pickup.yieldHandler.yieldAsset = asset;
		// Only a networked pickup gets a PickupItem_Networked as its networkID; the tests use
		// Pickup(false) for pickups handled locally and Pickup(true) for ones removed through
		// PickupObjectManager by network index.
		if (networked)
		{
			pickup.networkID = go.AddComponent<PickupItem_Networked>();
			pickup.networkID.spawnType = ObjectSpawnType.GameObject;
		}
		go.SetActive(true);
		return pickup;
	}

	/// <summary>
	/// Adds the player's Pickup component, stores it in the private pickupScript field and creates
	/// the PoolManager that a picked-up local object is later parented to; one frame is run so the
	/// new components have started before the test uses them.
	/// </summary>
	static Pickup PickupScript(Network_Player player)
	{
		Pickup pickup = player.gameObject.AddComponent<Pickup>();
		Set(player, "pickupScript", pickup);
		new GameObject("PoolManager").AddComponent<PoolManager>();
		Host.RunFrames(1);
		return pickup;
	}

	/// <summary>
	/// Q is bound to Drop. With the hovered slot holding a backpack, the press leaves the backpack
	/// in place; with the hover on the plank slot, the whole stack of 7 comes out as one active
	/// dropped pickup.
	/// </summary>
	[Fact]
	public void DropKeyOnAHoveredSlotDropsItsStackAsAPickupButNotABackpack()
	{
		Network_Player player = HostPlayer();
		Item_Base plank = Item("Plank", 1, 20);
		Item_Base backpack = Item("Backpack", 2);
		backpack.settings_equipment.EquipType = EquipSlotType.Backpack;
		// A minimal dropbox prefab for PickupObjectManager, built inactive with a networked pickup
		// already attached; the manager's object is also inactive until this prefab has been
		// assigned.
		GameObject box = new GameObject("Dropbox");
		box.SetActive(false);
		box.AddComponent<PickupItem>().networkID = box.AddComponent<PickupItem_Networked>();
		GameObject managerObject = new GameObject("PickupObjectManager");
		managerObject.SetActive(false);
		Set(managerObject.AddComponent<PickupObjectManager>(), "dropboxPrefab", box);
		managerObject.SetActive(true);
		GameObject sound = new GameObject("Sound");
		sound.SetActive(false);
		ComponentManager<SoundManager>.Value = sound.AddComponent<SoundManager>();
		MyInput.Keybinds["Drop"] = new Keybind("Drop", KeyCode.Q);
		PlayerInventory inventory = player.Inventory;
		inventory.GetSlot(3).SetItem(plank, 7);
		inventory.GetSlot(4).SetItem(backpack, 1);

		inventory.hoverSlot = inventory.GetSlot(4);
		// The key is held for one frame and released for one, so this press is over before the
		// hover moves to the plank slot.
		Host.SetKey(KeyCode.Q, true);
		Host.RunFrames(1);
		Host.SetKey(KeyCode.Q, false);
		Host.RunFrames(1);
		// Backpack items are not dropped this way: the count is still 1 after the press.
		Assert.Equal(1, inventory.GetItemCount("Backpack"));

		inventory.hoverSlot = inventory.GetSlot(3);
		Host.SetKey(KeyCode.Q, true);
		Host.RunFrames(1);
		Assert.Equal(0, inventory.GetItemCount("Plank"));
		// The drop returns nothing to the test, so the new pickup is found among all active
		// PickupItem objects by its isDropped flag.
		PickupItem dropped = System.Array.Find(Object.FindObjectsOfType<PickupItem>(), p => p.isDropped);
		Assert.Equal(7, dropped.itemInstance.Amount);
		Assert.Same(plank, dropped.itemInstance.baseItem);
		Assert.True(dropped.gameObject.activeSelf);

		// A guest's drop arrives without an object index; the host gives it one.
		PickupObjectManager manager = managerObject.GetComponent<PickupObjectManager>();
		Message_DropItem guestDrop = new Message_DropItem(Messages.DropItem, manager, new ItemInstance(plank, 2, 1), Vector3.zero, Vector3.forward, 0, false);
		// Deserialized as if sent by a second player id, so this runs the host's handling of a
		// guest's drop of 2 planks.
		Assert.True(manager.Deserialize(guestDrop, new CSteamID(76561198000000002UL)));
		PickupItem guestDropped = System.Array.Find(Object.FindObjectsOfType<PickupItem>(), p => p.isDropped && p != dropped);
		Assert.Equal(2, guestDropped.itemInstance.Amount);
		// The host-assigned index must be nonzero and differ from the first drop's index, so the
		// two dropped pickups can be told apart on the network.
		Assert.NotEqual(0u, guestDropped.networkID.ObjectIndex);
		Assert.NotEqual(dropped.networkID.ObjectIndex, guestDropped.networkID.ObjectIndex);
	}

	[Fact]
	public void PickingUpALocalPickupGivesItsYieldAndReturnsItToThePool()
	{
		Network_Player player = HostPlayer();
		Item_Base plank = Item("Plank", 1, 20);
		Item_Base scrap = Item("Scrap", 2, 20);
		Pickup script = PickupScript(player);
		PickupItem pickup = Pickup(false, new Cost(plank, 2), new Cost(scrap, 1));

		// With canBePickedUp off the call gives nothing; turned on, the same call gives both yield
		// entries, 2 planks and 1 scrap.
		pickup.canBePickedUp = false;
		script.PickupItemByType(pickup);
		Assert.Equal(0, player.Inventory.GetItemCount("Plank"));
		pickup.canBePickedUp = true;
		script.PickupItemByType(pickup);
		Assert.Equal(2, player.Inventory.GetItemCount("Plank"));
		Assert.Equal(1, player.Inventory.GetItemCount("Scrap"));
		// A picked-up local pickup is not destroyed: it is deactivated and reparented under the
		// PoolManager's transform.
		Assert.False(pickup.gameObject.activeSelf);
		Assert.Same(ComponentManager<PoolManager>.Value.transform, pickup.transform.parent);

		// Channeled two a tick, a last item taken through the pickup script is given once.
		PickupItem last = Pickup(false, new Cost(plank, 1));
		// A channeled pickup with a single plank, taking 2 per tick and with
		// collectLastYieldFromPickupScript set: one RemoveYield raises the plank count from 2 to
		// 3, so the single plank arrives exactly once.
		PickupChanneling channeling = last.gameObject.AddComponent<PickupChanneling>();
		channeling.pickupItem = last;
		Set(channeling, "itemsTakenPerTick", 2);
		Set(channeling, "collectLastYieldFromPickupScript", true);
		channeling.RemoveYield(player);
		Assert.Equal(3, player.Inventory.GetItemCount("Plank"));
	}

	[Fact]
	public void HostRemovesANetworkedPickupOnceAndOnlyTheCollectorGetsItsItems()
	{
		Network_Player player = HostPlayer();
		Item_Base plank = Item("Plank", 1, 20);
		Pickup script = PickupScript(player);
		GameObject managerObject = new GameObject("PickupObjectManager");
		managerObject.AddComponent<PickupObjectManager>();
		PickupItem pickup = Pickup(true, new Cost(plank, 3));
		// Counts OnPickedUp invocations, showing that across both removal attempts the networked
		// pickup reports being picked up exactly once.
		int pickedUp = 0;
		pickup.networkID.OnPickedUp += () => pickedUp++;

		// On the host the script's call removes the networked pickup and gives all 3 planks to
		// this player.
		script.PickupItemByType(pickup);
		Assert.Equal(3, player.Inventory.GetItemCount("Plank"));
		Assert.False(pickup.gameObject.activeSelf);
		// An inactive scene pickup is gone: a second request (a late guest) gives nothing.
		Assert.False(PickupObjectManager.RemovePickupItem(pickup.networkID, player.steamID));
		Assert.Equal(3, player.Inventory.GetItemCount("Plank"));
		Assert.Equal(1, pickedUp);

		// Another player's pickup takes the object away here without giving this player anything.
		PickupItem other = Pickup(true, new Cost(plank, 3));
		// RemovePickupItem returns true for a fresh pickup collected under another id; the object
		// is deactivated, but this player's planks stay at 3, so only the collector is given the
		// items.
		Assert.True(PickupObjectManager.RemovePickupItem(other.networkID, new CSteamID(76561198000000002UL)));
		Assert.False(other.gameObject.activeSelf);
		Assert.Equal(3, player.Inventory.GetItemCount("Plank"));
	}

	// A worn piece as the player prefab holds it under PlayerEquipment, with its remote (third-person) model.
	static Equipment_Model Wearable(Network_Player player, Item_Base item)
	{
		PlayerEquipment equipment = player.PlayerEquipment;
		GameObject go = new GameObject(item.UniqueName);
		go.transform.SetParent(equipment.transform, false);
		Equipment_Model piece = go.AddComponent<Equipment_Model>();
		piece.equipableItem = item;
		// sendNetworkInfo is set on the piece; the remote model starts inactive under the player's
		// current model, where the guest test later finds it by the name "Model".
		piece.sendNetworkInfo = true;
		GameObject model = new GameObject("Model");
		model.SetActive(false);
		model.transform.SetParent(player.currentModel.transform, false);
		Set(piece, "remoteModel", model.transform);
		// The private equipment array is refilled from PlayerEquipment's children each time a
		// piece is added, since the pieces are created after the player; with one piece, index 0
		// in the equip messages below is the hat.
		Set(equipment, "equipment", equipment.GetComponentsInChildren<Equipment>());
		return piece;
	}

	[Fact]
	public void WearingAnItemInAnEquipSlotEquipsItsPieceAndTheMessageEquipsItOnTheOtherPeer()
	{
		Network_Player player = HostPlayer();
		Item_Base hat = Item("Hat", 5);
		Equipment_Model piece = Wearable(player, hat);
		// The equip slot is built inactive so its text component is set before activation; one
		// frame is then run so it has started.
		GameObject slotObject = new GameObject("EquipSlot");
		slotObject.SetActive(false);
		Slot_Equip slot = slotObject.AddComponent<Slot_Equip>();
		slot.textComponent = slotObject.AddComponent<Text>();
		slotObject.SetActive(true);
		Host.RunFrames(1);

		// Putting the hat in the equip slot equips the matching piece, and emptying the slot
		// unequips it.
		slot.SetItem(hat, 1);
		Assert.True(piece.Equipped);
		slot.SetItem(null, 0);
		Assert.False(piece.Equipped);

		// The guest's copy of a player takes the equip and unequip by piece index, once each.
		Network_Player guest = ItemsPlayer2Tests.LocalPlayer(local: false);
		CSteamID guestID = new CSteamID(76561198000000002UL);
		guest.Network.remoteUsers.Add(guestID, guest);
		Equipment_Model remote = Wearable(guest, hat);
		Host.RunFrames(1);
		// The first equip of index 0 succeeds; a repeated equip returns false, as does index 1,
		// which has no piece; an unequip of index 0 then succeeds.
		Assert.True(guest.Deserialize(new Message_Equipment(Messages.Equipment_Equip, guest, guestID, 0), guestID));
		Assert.True(remote.Equipped);
		// Equipping on the guest's copy also activates the remote model that Wearable created.
		Assert.True(guest.currentModel.transform.Find("Model").gameObject.activeSelf);
		Assert.False(guest.Deserialize(new Message_Equipment(Messages.Equipment_Equip, guest, guestID, 0), guestID));
		Assert.False(guest.Deserialize(new Message_Equipment(Messages.Equipment_Equip, guest, guestID, 1), guestID));
		Assert.True(guest.Deserialize(new Message_Equipment(Messages.Equipment_UnEquip, guest, guestID, 0), guestID));
		Assert.False(remote.Equipped);
	}

	/// <summary>
	/// Creates a named child with a RectTransform before adding T, so Image, Button and Text
	/// components are added to a UI object under the given parent.
	/// </summary>
	static T UI<T>(GameObject parent, string name) where T : Component
	{
		GameObject go = new GameObject(name);
		go.transform.SetParent(parent.transform, false);
		go.AddComponent<RectTransform>();
		return go.AddComponent<T>();
	}

	// The research menu as the scene holds it: a row prefab with its bingo prefab, a tile prefab, and the table's slot.
	static ResearchTable ResearchTable(Network_Player player)
	{
		// The row, bingo and tile templates sit under an inactive parent, so they are never active
		// in the hierarchy themselves.
		GameObject prefabs = new GameObject("Prefabs");
		prefabs.SetActive(false);
		ResearchMenuItem row = UI<ResearchMenuItem>(prefabs, "Row");
		BingoMenuItem bingo = UI<BingoMenuItem>(prefabs, "Bingo");
		Set(bingo, "itemImage", UI<Image>(bingo.gameObject, "Image"));
		Set(bingo, "researchCheckbox", new GameObject("Check"));
		Set(row, "itemImage", UI<Image>(row.gameObject, "Image"));
		Set(row, "backgroundImage", UI<Image>(row.gameObject, "Background"));
		Set(row, "bingoItemPrefab", bingo);
		Set(row, "bingoParent", UI<RectTransform>(row.gameObject, "Bingos"));
		Set(row, "learnButton", UI<Button>(row.gameObject, "Learn"));
		Set(row, "learnedText", UI<Text>(row.gameObject, "Learned"));
		Set(row, "canvasgroup", row.gameObject.AddComponent<CanvasGroup>());
		AvaialableResearchItem tile = UI<AvaialableResearchItem>(prefabs, "Tile");
		Set(tile, "image", UI<Image>(tile.gameObject, "Image"));
		Set(tile, "canvasGroup", tile.gameObject.AddComponent<CanvasGroup>());

		// A NotificationManager holding a single Notification_Research with the identifier
		// "Research", registered through ComponentManager, and a CraftingMenu are set up alongside
		// the research menu.
		GameObject notifications = new GameObject("Notifications");
		notifications.SetActive(false);
		Notification_Research note = notifications.AddComponent<Notification_Research>();
		note.identifier = "Research";
		Set(notifications.AddComponent<NotificationManager>(), "notifications", new List<Notification> { note });
		ComponentManager<NotificationManager>.Value = notifications.GetComponent<NotificationManager>();
		new GameObject("CraftingMenu").AddComponent<CraftingMenu>();

		// The menu and the table block are each filled while inactive and then activated; SetTable
		// is called only after a frame has run, so both have started first.
		GameObject menu = new GameObject("ResearchMenu");
		menu.SetActive(false);
		Inventory_ResearchTable inventory = menu.AddComponent<Inventory_ResearchTable>();
		Set(inventory, "menuItemPrefab", row);
		Set(inventory, "availableItemPrefab", tile);
		Set(inventory, "content", UI<RectTransform>(menu, "Rows"));
		Set(inventory, "researchItemContent", UI<RectTransform>(menu, "Tiles"));
		Set(inventory, "researchButton", UI<Button>(menu, "Research"));
		Set(inventory, "researchedText", UI<Text>(menu, "Researched"));
		menu.SetActive(true);
		GameObject block = new GameObject("ResearchTable");
		block.SetActive(false);
		ResearchTable table = block.AddComponent<ResearchTable>();
		table.slot = UI<Slot>(block, "Slot");
		table.slot.textComponent = table.slot.gameObject.AddComponent<Text>();
		block.SetActive(true);
		Host.RunFrames(1);
		inventory.SetTable(table);
		return table;
	}

	[Fact]
	public void ResearchingEveryIngredientLetsTheRecipeBeLearnedAndEachResearchTakesOneItem()
	{
		Network_Player player = HostPlayer();
		Item_Base plank = Item("Plank", 1, 20);
		Item_Base rope = Item("Rope", 2, 20);
		Item_Base spear = Item("Spear", 3);
		// The spear recipe needs 2 plank and 1 rope, so the menu holds a single row with two
		// ingredients to research.
		spear.settings_recipe.NewCost = new[] { new CostMultiple { items = new[] { plank }, amount = 2 }, new CostMultiple { items = new[] { rope }, amount = 1 } };
		ResearchTable table = ResearchTable(player);
		Inventory_ResearchTable inventory = Object.FindObjectOfType<Inventory_ResearchTable>();
		ResearchMenuItem row = Assert.Single(inventory.GetMenuItems());

		// Researching a stack of 2 planks takes one, leaving 1 in the slot; with 1 of 2
		// ingredients researched, the row's bingo percent is 0.5, and plank can no longer be
		// researched.
		table.slot.SetItem(plank, 2);
		inventory.ResearchButton();
		Assert.True(inventory.HasBeenResearched(plank));
		Assert.Equal(1, table.slot.itemInstance.Amount);
		Assert.Equal(0.5f, row.SortBingoPercent);
		Assert.False(inventory.CanResearchItem(plank));

		// The single rope completes the recipe: it is taken, the slot is left empty, and the
		// percent reaches 1.
		table.slot.SetItem(rope, 1);
		inventory.ResearchButton();
		Assert.True(table.slot.IsEmpty);
		Assert.Equal(1f, row.SortBingoPercent);
		// LearnButton marks both the row and the spear recipe learned; a further LearnItem call
		// for the spear returns false.
		row.LearnButton();
		Assert.True(row.Learned);
		Assert.True(spear.settings_recipe.Learned);
		Assert.False(inventory.LearnItem(spear, player.steamID));

		// A guest who opened the table and then leaves the session normally frees it on the host.
		Set(table, "animator", table.gameObject.AddComponent<Animator>());
		inventory.slotPrefab = table.slot.gameObject;
		inventory.gridLayoutGroup = inventory.gameObject.AddComponent<GridLayoutGroup>();
		ComponentManager<Inventory_ResearchTable>.Value = inventory;
		table.OnBlockPlaced();
		player.Network.gameObject.SetActive(true);
		SteamAPI.Init();
		Raft_Network.CurrentRequestJoinAuthSetting = RequestJoinAuthSetting.ALLOW_ALL;
		using NetworkSaveTests.Peer guest = new NetworkSaveTests.Peer(71);
		// Peer 71 opens the table through an Open message, which marks the table occupied.
		Assert.True(table.Deserialize(new Message_NetworkBehaviour_SteamID(Messages.ResearchTable_Open, table, guest.id), guest.id));
		Assert.True(table.IsOccupied);
		// The peer then sends a self-disconnect notice on the session channel; three frames later
		// the table is expected to be free again.
		guest.Send(new Packet_Single(EP2PSend.k_EP2PSendReliable, new Message_DisconnectNotify(Messages.Disconnect_Notify, guest.id, DisconnectReason.SelfDisconnected, false)), NetworkChannel.Channel_Session);
		Frames(3);
		Assert.False(table.IsOccupied);
	}

	[Fact]
	public void AxeRemovesAPlacedBlockAndGivesBackHalfItsCostRoundedUp()
	{
		Network_Player player = HostPlayer();
		Item_Base plank = Item("Plank", 1, 20);
		Item_Base rope = Item("Rope", 2, 20);
		Item_Base wall = Item("Block_Wall", 5);
		// The wall costs 4 plank and 1 rope; half of each rounded up gives back 2 plank and 1
		// rope, since half of 1 is 0.5, rounded up to 1.
		wall.settings_recipe.NewCost = new[] { new CostMultiple { items = new[] { plank }, amount = 4 }, new CostMultiple { items = new[] { rope }, amount = 1 } };
		ComponentManager<SoundManager>.Value = new GameObject("Sound").AddComponent<SoundManager>();
		Axe axe = Tool<Axe>(player);
		axe.gameObject.SetActive(true);
		Block block = new GameObject("Wall").AddComponent<Block>();
		block.buildableItem = wall;
		// The block is marked as placed before the axe removes it; the final assertion checks it
		// is no longer among the placed blocks.
		block.OnFinishedPlacement();
		Host.RunFrames(1);

		// DestroyBlock returns true. After two frames the refund is in the inventory and the block
		// object is destroyed, so Unity's overloaded comparison with null is true.
		Assert.True(axe.DestroyBlock(block, false));
		Host.RunFrames(2);
		Assert.Equal(2, player.Inventory.GetItemCount("Plank"));
		Assert.Equal(1, player.Inventory.GetItemCount("Rope"));
		Assert.True(block == null);
		Assert.DoesNotContain(block, BlockCreator.GetPlacedBlocks());
	}

	// A hand tool as it sits under the player prefab, with its wood particles.
	static T Tool<T>(Network_Player player) where T : MonoBehaviour
	{
		GameObject go = new GameObject(typeof(T).Name);
		// The tool is created inactive under the player, so the caller can set further fields
		// before activating it.
		go.SetActive(false);
		go.transform.SetParent(player.transform, false);
		T tool = go.AddComponent<T>();
		Set(tool, "woodParticles", go.AddComponent<ParticleController>());
		go.GetComponent<ParticleController>().particleParent = new GameObject("Particles").transform;
		return tool;
	}

	[Fact]
	public void HammerReinforcesADamagedFoundationToFullHealthOnceAndTakesTheCost()
	{
		Network_Player player = HostPlayer();
		// The god-mode flag is static, so it is set explicitly here.
		Cheat.UseGodMode = false;
		Item_Base scrap = Item("Scrap", 1, 20);
		Item_Base reinforcement = Item("Reinforcement", 2);
		// Reinforcing costs 2 scrap; with 5 scrap in the inventory, one reinforce leaves 3.
		reinforcement.settings_recipe.NewCost = new[] { new CostMultiple { items = new[] { scrap }, amount = 2 } };
		Hammer hammer = Tool<Hammer>(player);
		Set(hammer, "reinforceItem", reinforcement);
		hammer.gameObject.SetActive(true);
		GameObject go = new GameObject("Foundation");
		Block_Foundation foundation = go.AddComponent<Block_Foundation>();
		Set(foundation, "meshFilter", go.AddComponent<MeshFilter>());
		foundation.meshRenderer = go.AddComponent<MeshRenderer>();
		foundation.armoredMesh = new Mesh();
		// Health starts at 40, so the reinforce can be checked to restore it to MaxHealth.
		foundation.SetHealth(40);
		player.Inventory.AddItem("Scrap", 5);
		Host.RunFrames(1);

		Assert.True(hammer.ReinforceBlock(foundation));
		Assert.True(foundation.Reinforced);
		Assert.Equal(foundation.MaxHealth, foundation.Health);
		// Reinforcing also swaps the mesh filter's shared mesh to armoredMesh.
		Assert.Same(foundation.armoredMesh, go.GetComponent<MeshFilter>().sharedMesh);
		Assert.Equal(3, player.Inventory.GetItemCount("Scrap"));
		// A second reinforce of an already reinforced foundation returns false and costs nothing.
		Assert.False(hammer.ReinforceBlock(foundation));
		Assert.Equal(3, player.Inventory.GetItemCount("Scrap"));
	}

	[Fact]
	public void HoldingAndReleasingTheChargeButtonThrowsOneAmmoAndWaitsForTheCooldown()
	{
		Network_Player player = HostPlayer();
		Item_Base stone = Item("Stone", 10, 20);
		// The one-second cooldown on the stone's use button is what keeps the second cycle of the
		// loop below from throwing.
		stone.settings_usable.UseButtonCooldown = 1f;
		player.Inventory.AddItem("Stone", 5);
		GameObject ids = new GameObject("NetworkIDManager");
		ids.SetActive(false);
		ComponentManager<NetworkIDManager>.Value = ids.AddComponent<NetworkIDManager>();
		GameObject prefabs = new GameObject("Prefabs");
		prefabs.SetActive(false);
		// The thrown-stone template sits under an inactive Prefabs object and is linked to the
		// stone item through the ItemObjectEnabler that the component uses as its
		// throwablePrefabs.
		GameObject model = new GameObject("ThrownStone");
		model.transform.SetParent(prefabs.transform, false);
		Throwable_Object thrown = model.AddComponent<Throwable_Object>();
		Set(thrown, "body", model.AddComponent<Rigidbody>());
		Set(thrown, "physicsCollider", model.AddComponent<BoxCollider>());
		GameObject go = new GameObject("ThrowableComponent");
		go.SetActive(false);
		go.transform.SetParent(player.transform, false);
		go.AddComponent<ChargeMeter>();
		ItemObjectEnabler ammo = go.AddComponent<ItemObjectEnabler>();
		ammo.GetObjectConnections().Add(new ItemModelConnection { item = stone, model = model });
		ThrowableComponent component = go.AddComponent<ThrowableComponent>();
		Set(component, "throwablePrefabs", ammo);
		Set(component, "throwForce", new Vector3(0f, 2f, 10f));
		Set(component, "shootPoint", go.transform);
		// Charge and release share the LMB binding, so holding Mouse0 charges and letting it go
		// throws.
		Set(component, "button_Charge", "LMB");
		Set(component, "button_Release", "LMB");
		component.firingType = FiringType.TYPE_CHARGE;
		go.SetActive(true);
		MyInput.Keybinds["LMB"] = new Keybind("LMB", KeyCode.Mouse0);

		// Two cycles of 10 frames held and 2 released run back to back; only the first throws, as
		// the second starts inside the cooldown, leaving 4 of the 5 stones.
		for (int throwAttempt = 0; throwAttempt < 2; throwAttempt++)
		{
			Host.SetKey(KeyCode.Mouse0, true);
			Host.RunFrames(10);
			Host.SetKey(KeyCode.Mouse0, false);
			Host.RunFrames(2);
		}
		// The second press fell inside the one-second cooldown.
		Assert.Equal(4, player.Inventory.GetItemCount("Stone"));
		// Exactly one active Throwable_Object exists and it is not the template, so the flying
		// stone is a new copy with a positive throwableIndex.
		Throwable_Object flying = Assert.Single(Object.FindObjectsOfType<Throwable_Object>());
		Assert.NotSame(thrown, flying);
		Assert.True(flying.throwableIndex > 0);
		Assert.False(PlayerItemManager.IsBusy);
		// After 50 more frames the same cycle throws again, taking the count from 4 to 3.
		Host.RunFrames(50);
		Host.SetKey(KeyCode.Mouse0, true);
		Host.RunFrames(10);
		Host.SetKey(KeyCode.Mouse0, false);
		Host.RunFrames(2);
		Assert.Equal(3, player.Inventory.GetItemCount("Stone"));
	}

	[Fact]
	public void CarriedObjectGoesToTheHandUntilInteractDropsItAndNoOtherPlayerCanTakeItMeanwhile()
	{
		Network_Player player = HostPlayer();
		player.rightHandParent = new GameObject("RightHand").transform;
		CSteamID guestID = new CSteamID(76561198000000002UL);
		// A guest id is registered with a bare Network_Player, so a start-carry request from that
		// id can be deserialized and refused.
		player.Network.remoteUsers.Add(guestID, new GameObject("Guest").AddComponent<Network_Player>());
		GameObject ids = new GameObject("NetworkIDManager");
		ids.SetActive(false);
		ComponentManager<NetworkIDManager>.Value = ids.AddComponent<NetworkIDManager>();
		Transform world = new GameObject("World").transform;
		GameObject go = new GameObject("Barrel");
		go.SetActive(false);
		go.transform.SetParent(world, false);
		Carry carry = go.AddComponent<Carry>();
		carry.body = go.AddComponent<Rigidbody>();
		Set(carry, "colliders", new Collider[] { go.AddComponent<BoxCollider>() });
		CarryNetworked networked = go.AddComponent<CarryNetworked>();
		networked.carryScript = carry;
		Set(networked, "objectToParent", go.transform);
		go.SetActive(true);
		// The carry is initialized with object index 7 under the world transform; the guest's
		// StartCarryItem message below uses the same index 7.
		networked.Initialize(7, world);
		MyInput.Keybinds["Interact"] = new Keybind("Interact", KeyCode.E);
		Host.RunFrames(1);

		// Starting the carry puts the object in the right hand, makes the body kinematic, disables
		// its collider and sets the busy flag.
		carry.OnStartCarry(player);
		Assert.Same(carry, player.CarryingComponent.CarriedObject);
		Assert.Same(player.rightHandParent, go.transform.parent);
		Assert.True(carry.body.isKinematic);
		Assert.False(go.GetComponent<BoxCollider>().enabled);
		Assert.True(PlayerItemManager.IsBusy);
		// While the object is carried, the guest's request to start carrying the same index 7
		// returns false.
		Assert.False(networked.Deserialize(new Message_NetworkBehaviour_ID_SteamID(Messages.StartCarryItem, ComponentManager<NetworkIDManager>.Value, 7, guestID), guestID));

		// Eleven frames run before Interact is pressed; the press drops the object at the player's
		// feet, back under the world transform, with its collider and physics restored.
		Host.RunFrames(11);
		Host.SetKey(KeyCode.E, true);
		Host.RunFrames(1);
		Assert.False(carry.IsBeingCarried);
		Assert.False(player.CarryingComponent.IsCarrying);
		Assert.Same(world, go.transform.parent);
		Assert.Equal(player.FeetPosition, go.transform.position);
		Assert.True(go.GetComponent<BoxCollider>().enabled);
		Assert.False(carry.body.isKinematic);
	}

	[Fact]
	public void AnEmptyCupFillsWithSaltWaterAtTheSeaAndHoldingRightButtonPoursItOut()
	{
		Network_Player player = HostPlayer();
		Item_Base cup = Item("Cup", 1);
		cup.settings_consumeable.FoodForm = FoodForm.Fluid;
		Item_Base saltWater = Item("Cup_SaltWater", 2);
		saltWater.settings_consumeable.FoodForm = FoodForm.Fluid;
		saltWater.settings_consumeable.FoodType = FoodType.SaltWater;
		// The main camera that Helper uses is placed 1.5 up and pitched 50 degrees down.
		GameObject camera = new GameObject("Camera");
		camera.transform.position = new Vector3(0f, 1.5f, 0f);
		camera.transform.eulerAngles = new Vector3(50f, 0f, 0f);
		Set(typeof(Helper), "mainCamera", camera.AddComponent<Camera>());
		GameObject go = new GameObject("FillWater");
		go.SetActive(false);
		go.transform.SetParent(player.transform, false);
		FillWaterComponent fill = go.AddComponent<FillWaterComponent>();
		Set(fill, "saltWaterItem", saltWater);
		Set(fill, "emptyItem", cup);
		// Pouring is tied to holdToPourTimer, which runs for 0.5.
		Set(fill, "holdToPourTimer", new TimerEventer(0.5f));
		go.SetActive(true);
		MyInput.Keybinds["Interact"] = new Keybind("Interact", KeyCode.E);
		MyInput.Keybinds["RMB"] = new Keybind("RMB", KeyCode.Mouse1);
		Slot slot = player.Inventory.GetSelectedHotbarSlot();
		slot.SetItem(cup, 1);
		Host.RunFrames(1);

		// One frame with Interact down turns the empty cup in the selected hotbar slot into salt
		// water.
		Host.SetKey(KeyCode.E, true);
		Host.RunFrames(1);
		Host.SetKey(KeyCode.E, false);
		Assert.Same(saltWater, slot.itemInstance.baseItem);
		// After 10 frames holding the right button the cup is still full; after 20 more it is an
		// empty cup again.
		Host.SetKey(KeyCode.Mouse1, true);
		Host.RunFrames(10);
		Assert.Same(saltWater, slot.itemInstance.baseItem);
		Host.RunFrames(20);
		Assert.Same(cup, slot.itemInstance.baseItem);
	}

	[Fact]
	public void ARegrownResourceHarvestedWithTheBucketGivesItsItemOnceAndWearsTheBucket()
	{
		Network_Player player = HostPlayer();
		Item_Base milk = Item("Milk", 1, 20);
		Item_Base bucket = Item("Bucket", 2);
		// The bucket has 3 uses, and one harvest is expected to leave 2.
		bucket.MaxUses = 3;
		SO_ResourceRegenerative asset = ScriptableObject.CreateInstance<SO_ResourceRegenerative>();
		// The regen time is 100: two RegenResource(60) calls add up to 120, so the first leaves
		// the resource not ready and the second makes it ready, firing OnIsReady once.
		asset.originRegenTime = 100f;
		asset.resource = milk;
		asset.collectionItem = bucket;
		GameObject goat = new GameObject("Goat");
		goat.AddComponent<BoxCollider>();
		ResourceRegenerative resource = goat.AddComponent<ResourceRegenerative>();
		resource.resource = asset;
		int ready = 0;
		resource.OnIsReady += () => ready++;
		GameObject go = new GameObject("Bucket");
		go.transform.SetParent(player.transform, false);
		ResourceCollector collector = go.AddComponent<ResourceCollector>();
		player.Inventory.GetSelectedHotbarSlot().SetItem(bucket, 1);
		Host.RunFrames(1);

		resource.RegenResource(60f);
		Assert.False(resource.IsReady);
		resource.RegenResource(60f);
		Assert.True(resource.IsReady);
		Assert.Equal(1, ready);
		// The channel on the aimed resource has finished.
		Set(collector, "targetResource", resource);
		// OnHarvest runs twice but gives only 1 milk; the resource is no longer ready and its
		// regen count is back at 0, so the second call finds nothing to collect.
		collector.OnHarvest();
		collector.OnHarvest();
		Assert.Equal(1, player.Inventory.GetItemCount("Milk"));
		Assert.False(resource.IsReady);
		Assert.Equal(0f, resource.GetRegenCount());
		Assert.Equal(2, player.Inventory.GetSelectedHotbarSlot().itemInstance.Uses);
	}
}
