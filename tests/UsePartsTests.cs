/*
 * Drives item use through real key presses in a quick-started hosted game. Each test registers its
 * own item assets while the game starts, attaches hand models under the player's right hand,
 * selects a hotbar slot with a number key and presses or holds the left mouse button. It then
 * checks uses, inventory, animator flags and treasure state. Dispose clears the keybinds and shuts
 * Steam down after each test.
 */
using Steamworks;
using UnityEngine;
using Xunit;
using static Engine;

// Items used up, the axe's swing, the detector's reveal and fishing, each from the start's game scene.
public class UsePartsTests : System.IDisposable
{
	/// <summary>
	/// xUnit disposes the class instance after each test, so the keybinds and Steam session of one
	/// started game do not reach the next.
	/// </summary>
	public void Dispose()
	{
		MyInput.Keybinds.Clear();
		SteamAPI.Shutdown();
	}

	// The quick-started game of the start, hosted, with its local player and the test's own assets.
	static Network_Player Start(params ScriptableObject[] assets)
	{
		// Registration happens inside the callback passed to StartGame rather than after it
		// returns, so it is part of starting the game.
		return StartGame(() =>
		{
			foreach (ScriptableObject asset in assets)
			{
				// Items are keyed under IItems/ by their unique name; any other asset uses its
				// type name twice, so an SO_TreasureLootSettings goes to
				// SO_TreasureLootSettings/SO_TreasureLootSettings.
				Host.RegisterAsset(asset is Item_Base item ? "IItems/" + item.UniqueName : asset.GetType().Name + "/" + asset.GetType().Name, asset);
			}
		});
	}

	/// <summary>
	/// Builds a usable item with stack size 1; maxUses defaults to 1, and only items given more,
	/// such as the fish with 3 or the rod with 10, have uses left to count down.
	/// </summary>
	static Item_Base Item(string name, int index, int maxUses = 1)
	{
		Item_Base item = ScriptableObject.CreateInstance<Item_Base>();
		item.UniqueName = name;
		item.UniqueIndex = index;
		item.MaxUses = maxUses;
		item.settings_Inventory.StackSize = 1;
		item.settings_usable.isUsable = true;
		return item;
	}

	// An item's hand model under the player's hand, as the player prefab holds it.
	static T HandModel<T>(Network_Player player, Item_Base item) where T : Component
	{
		// The model is a child named after the item under the right-hand parent; the connection
		// added to handModels pairs the item with it, and the requested component is added to that
		// same object.
		GameObject model = SceneFile.Child(player.rightHandParent.gameObject, item.UniqueName, false);
		player.PlayerItemManager.useItemController.handModels.Add(new ItemModelConnection { item = item, model = model });
		return model.AddComponent<T>();
	}

	[Fact]
	public void EatingAFishUsesOneOfItsUsesAndADrinkGivesBackItsCup()
	{
		// The fish has 3 uses, so one eat should leave 2 in the same slot; the water has 1 use and
		// one cup as ItemAfterUse, so drinking it should empty the water and leave a cup in the
		// slot.
		Item_Base fish = Item("Raw_Fish", 800, 3);
		fish.settings_consumeable.FoodType = FoodType.Food;
		fish.settings_consumeable.FoodForm = FoodForm.Solid;
		Item_Base cup = Item("Cup", 801);
		Item_Base water = Item("Cup_Water", 802);
		water.settings_consumeable.FoodType = FoodType.Water;
		water.settings_consumeable.FoodForm = FoodForm.Fluid;
		water.settings_consumeable.ItemAfterUse = new Cost(cup, 1);
		Network_Player player = Start(fish, cup, water);
		HandModel<ConsumeComponent>(player, fish);
		HandModel<ConsumeComponent>(player, water);
		// Slot index 5 is the one Alpha6 selects in these tests, as index 6 is with Alpha7.
		Slot slot = player.Inventory.GetSlot(5);
		player.Inventory.AddItem("Raw_Fish", slot, 1);
		Press(KeyCode.Alpha6);

		Press(KeyCode.Mouse0);
		Assert.Equal(2, slot.itemInstance.Uses);
		// The slot is emptied first so the water goes into the selected slot rather than another
		// one.
		slot.SetItem(null);
		player.Inventory.AddItem("Cup_Water", slot, 1);
		Press(KeyCode.Mouse0);
		Assert.Equal(0, player.Inventory.GetItemCount("Cup_Water"));
		Assert.Equal("Cup", slot.itemInstance.UniqueName);
	}

	[Fact]
	public void HoldingTheUseButtonWithTheAxeSwingsItUntilReleased()
	{
		Network_Player player = Start();
		player.Inventory.AddItem("Axe", player.Inventory.GetSlot(5), 1);
		Press(KeyCode.Alpha6);

		// The button is held across two frames for the swing to start; one frame after release
		// ItemHit must be false again.
		Host.SetKey(KeyCode.Mouse0, true);
		Frames(2);
		Assert.True(player.Animator.anim.GetBool("ItemHit"));
		Host.SetKey(KeyCode.Mouse0, false);
		Frames(1);
		Assert.False(player.Animator.anim.GetBool("ItemHit"));
	}

	[Fact]
	public void HoldingTheDetectorNearBuriedTreasureRevealsItAndTheShovelDigsItUp()
	{
		SO_TreasureLootSettings loot = ScriptableObject.CreateInstance<SO_TreasureLootSettings>();
		Network_Player player = Start(loot);
		TreasurePoint prefab = SceneFile.Add<TreasurePoint>(SceneFile.Prefab("Treasure"));
		prefab.uniqueTreasureIndex = 1;
		prefab.pickupNetworked = SceneFile.Add<PickupItem_Networked>(SceneFile.Child(prefab.gameObject, "Chest"));
		loot.lootTable.items = new[] { new RandomItem { obj = prefab } };
		TreasurePointManager treasures = ComponentManager<TreasurePointManager>.Value;
		// The treasure sits 2 m to the player's right, inside the 5 m radius of the query below,
		// yet the query finds nothing until the detector has revealed it.
		TreasurePoint treasure = treasures.AddTreasurePointNetworked(null, player.FeetPosition + Vector3.right * 2f, 1);
		player.Inventory.AddItem("MetalDetector", player.Inventory.GetSlot(5), 1);
		Press(KeyCode.Alpha6);
		// What the shovel's dig finds under the player's feet (Shovel.DigDown).
		Assert.Null(treasures.GetClosestTreasurePointTo(player.FeetPosition, 5f, false, false, out _));

		Host.SetKey(KeyCode.Mouse0, true);
		Frames(2);
		Host.SetKey(KeyCode.Mouse0, false);
		Assert.True(treasure.isRevealedViaDetector);
		Assert.Same(treasure, treasures.GetClosestTreasurePointTo(player.FeetPosition, 5f, false, false, out _));

		// The shovel in hand, aimed at the sand; each dig of its clip (the DigDown event) digs deeper, and
		// the treasure dug up is counted.
		GameObject sand = SceneFile.Root("Sand");
		// The Terrain layer, a box collider and a spot 2 m along the camera's view give the shovel
		// ground to aim at.
		sand.layer = LayerMask.NameToLayer("Terrain");
		sand.AddComponent<BoxCollider>();
		sand.transform.position = player.Camera.transform.position + player.Camera.transform.forward * 2f;
		sand.SetActive(true);
		player.Inventory.AddItem("Shovel", player.Inventory.GetSlot(6), 1);
		Press(KeyCode.Alpha7);
		Shovel shovel = player.GetComponentInChildren<Shovel>();
		int dug = Dug();
		// DigDown runs once per excevationCount; after the last one the treasure is no longer
		// buried, its chest pickup is active and the counter has gone up by one.
		for (int i = 0; i < treasure.excevationCount; i++)
		{
			shovel.DigDown();
		}
		Assert.False(treasure.IsBuried);
		Assert.True(treasure.pickupNetworked.gameObject.activeSelf);
		Assert.Equal(99, player.Inventory.GetSlot(6).itemInstance.Uses);
		Assert.Equal(dug + 1, Dug());
	}

	// The player's dug-up treasures as the achievement handler counts them.
	static int Dug()
	{
		// Reads the private static counter by reflection; it is compared before and after the
		// digs, so counts left by earlier runs do not matter.
		return (int)typeof(AchievementHandler).GetField("Stat_player_excevations_treasure", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).GetValue(null);
	}

	[Fact]
	public void ACastRodCatchesAFishOnTheBaitAndUsesUpTheBaitAndOneUseOfTheRod()
	{
		// The rod has 10 uses, so one catch should leave 9; the bait has 1 and should be gone
		// after the catch.
		Item_Base rod = Item("FishingRod", 800, 10);
		Item_Base bait = Item("Bait", 801);
		Item_Base fish = Item("Raw_Fish", 802, 3);
		Network_Player player = Start(rod, bait, fish);
		// The rod's hand model: its line, bobber and bait handler with the bait's catch.
		FishingRod fishingRod = HandModel<FishingRod>(player, rod);
		GameObject model = fishingRod.gameObject;
		Throwable throwable = SceneFile.Add<Throwable>(model);
		GameObject bobberObject = SceneFile.Child(model, "Bobber");
		throwable.throwableObject = bobberObject.transform;
		throwable.throwableObjectBody = SceneFile.Add<Rigidbody>(bobberObject);
		Bobber bobber = fishingRod.bobber = SceneFile.Add<Bobber>(bobberObject);
		SceneFile.Set(bobber, "waterFloat", SceneFile.Add<WaterFloatDravelin2>(bobberObject));
		SceneFile.Set(bobber, "fishFightTime", new Interval_Float(10f));
		SceneFile.Set(bobber, "eventEmitter_FishOnHook", SceneFile.Add<FMODUnity.StudioEventEmitter>(bobberObject));
		SceneFile.Set(bobber, "eventEmitter_FishOnHookPole", SceneFile.Add<FMODUnity.StudioEventEmitter>(model));
		SceneFile.Set(fishingRod, "bobberMeshFilter", SceneFile.Add<MeshFilter>(bobberObject));
		SceneFile.Set(fishingRod, "bobberMeshRenderer", SceneFile.Add<MeshRenderer>(bobberObject));
		SceneFile.Set(fishingRod, "ropeMesh", SceneFile.Child(model, "RopeMesh"));
		SceneFile.Set(fishingRod, "rope", SceneFile.Add<Rope>(SceneFile.Child(model, "Rope")));
		fishingRod.fishingLineStart = SceneFile.Child(model, "LineStart").transform;
		fishingRod.rodAnimator = SceneFile.Add<Animator>(model);
		// The bait is mapped to a dropper whose only item is the fish, and the same dropper is the
		// default, so the catch can only be Raw_Fish.
		FishingBaitHandler baits = SceneFile.Add<FishingBaitHandler>(SceneFile.Child(model, "Baits"));
		RandomDropper catches = SceneFile.Add<RandomDropper>(baits.gameObject);
		catches.items = new[] { new RandomDropper.RandomItem { item = fish } };
		SceneFile.Set(baits, "defaultDropper", catches);
		baits.baitConnections.Add(new BaitConnection(bait, catches));
		SceneFile.Set(fishingRod, "fishingBaitHandler", baits);
		player.Inventory.AddItem("FishingRod", player.Inventory.GetSlot(5), 1);
		player.Inventory.AddItem("Bait", 1);
		// On the raft: the stand-in has no ground to hold the player there, so the controller stops there.
		player.PersonController.enabled = false;
		player.transform.position = new Vector3(0f, 1.5f, 0f);
		player.PersonController.CameraSubmersionChanged(UltimateWater.SubmersionState.None, false);
		player.PersonController.SwitchControllerType(ControllerType.Ground);
		Press(KeyCode.Alpha6);
		// The bait menu (not in the project) equips the bait.
		baits.EquipBait(bait);

		Press(KeyCode.Mouse0);
		Assert.False(throwable.InHand);
		// The cast flies onto the sea (the stand-in moves no bodies); the fish bites at once.
		bobberObject.transform.position = player.transform.position + new Vector3(0f, -player.transform.position.y - 0.1f, 5f);
		Frames(3);
		Assert.True(bobber.FishIsOnHook);
		// The second click reels in: the fish is added, the bait is gone, the rod drops from 10 to
		// 9 uses and the bobber is back in hand.
		Press(KeyCode.Mouse0);
		Assert.Equal(1, player.Inventory.GetItemCount("Raw_Fish"));
		Assert.Equal(0, player.Inventory.GetItemCount("Bait"));
		Assert.Equal(9, player.Inventory.GetSlot(5).itemInstance.Uses);
		Assert.True(throwable.InHand);
	}
}
