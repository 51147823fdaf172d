using Steamworks;
using UnityEngine;
using Xunit;
using static Engine;

// The start's tools in the hands, and the hook: thrown, pulled back with what it caught, and used on a
// hookable item at the cursor.
public class HookToolsTests : System.IDisposable
{
	public void Dispose()
	{
		MyInput.Keybinds.Clear();
		SteamAPI.Shutdown();
	}

	// The hotbar key of the slot holding the item pressed.
	static void Select(Network_Player player, string item)
	{
		int index = player.Inventory.allSlots.FindIndex(slot => !slot.IsEmpty && slot.itemInstance.baseItem.UniqueName == item);
		Press(KeyCode.Alpha0 + (index + 1) % 10);
	}

	[Fact]
	public void HotbarKeyPutsTheStartsToolsInHand()
	{
		Network_Player player = StartGame();
		player.Inventory.AddItem("Hammer", 1);
		player.Inventory.AddItem("Axe", 1);
		UseItemController hands = player.PlayerItemManager.useItemController;
		foreach (string tool in new[] { "Hammer", "Axe", "Hook_Plastic" })
		{
			Select(player, tool);
			Assert.Equal(tool, hands.GetCurrentItemInHand().UniqueName);
			Assert.True(player.rightHandParent.Find(tool).gameObject.activeInHierarchy);
		}
		Assert.NotNull(player.HammerScript);
		Assert.NotNull(player.AxeScript);
	}

	// The local player with the hook in hand, LMB bound, and the start's plank, which the sea and islands hold.
	static Network_Player HookInHand(out Throwable throwable, out Item_Base plank)
	{
		Network_Player player = StartGame();
		plank = ItemManager.GetItemByName("Plank");
		Select(player, "Hook_Plastic");
		throwable = player.GetComponentInChildren<Throwable>();
		return player;
	}

	// A plank lying at the position, on the item layer, as the sea's spawner or an island holds it.
	static GameObject Plank(Item_Base plank, Vector3 position)
	{
		GameObject go = SceneFile.Root("Plank");
		go.layer = LayerMask.NameToLayer("Item");
		go.transform.position = position;
		go.AddComponent<BoxCollider>();
		go.AddComponent<WaterFloatDravelin2>();
		PickupItem pickup = go.AddComponent<PickupItem>();
		pickup.itemInstance = new ItemInstance(plank, 1, plank.MaxUses, "");
		go.SetActive(true);
		return go;
	}

	[Fact]
	public void HookThrownAndPulledBackBringsTheTwoFloatingItemsItCaughtIntoTheInventory()
	{
		Network_Player player = HookInHand(out Throwable throwable, out Item_Base plank);
		// The managers' pickup manager (another part of the start's scene).
		SceneFile.Add<PickupObjectManager>(SceneFile.Root("PickupObjectManager")).gameObject.SetActive(true);
		Host.SetKey(KeyCode.Mouse0, true);
		Frames(1);
		Host.SetKey(KeyCode.Mouse0, false);
		Frames(1);
		Assert.False(throwable.InHand);

		// The engine's part: the head falls into the sea 8 m out, and its catch area touches two planks.
		Vector3 sea = player.transform.position + new Vector3(0f, 0f, 8f);
		throwable.throwableObject.position = new Vector3(sea.x, -0.2f, sea.z);
		Frames(1);
		Assert.True(throwable.InWater);
		ItemCollector collector = throwable.throwableObject.GetComponentInChildren<ItemCollector>();
		for (uint i = 0; i < 2; i++)
		{
			PickupItem_Networked floating = Plank(plank, throwable.throwableObject.position).AddComponent<PickupItem_Networked>();
			floating.GetComponent<PickupItem>().networkID = floating;
			floating.ObjectIndex = 90000 + i;
			NetworkIDManager.AddNetworkID(floating);
			collector.SendMessage("OnTriggerEnter", floating.GetComponent<Collider>());
		}
		Assert.Equal(2, collector.collectedItems.Count);

		Host.SetKey(KeyCode.Mouse0, true);
		Frames(60);
		Assert.False(throwable.InHand);
		Frames(180);
		Assert.True(throwable.InHand);
		Assert.Same(throwable.transform, throwable.throwableObject.parent);
		Assert.Equal(2, player.Inventory.GetItemCount("Plank"));
		Assert.Empty(collector.collectedItems);
	}

	// The player's hook stat as the achievement handler counts it.
	static int HookCount()
	{
		return (int)typeof(AchievementHandler).GetField("Stat_player_hookCount", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).GetValue(null);
	}

	[Fact]
	public void LeftClickWithTheHookOnAHookableItemCollectsItAndCountsIt()
	{
		Network_Player player = HookInHand(out Throwable throwable, out Item_Base plank);
		// The player, fallen through the raft, at rest at the surface: the camera, at eye height, holds still.
		player.transform.position = new Vector3(5f, 0f, 5f);
		player.PersonController.externalVelocity = Vector3.zero;
		Transform camera = player.CameraTransform;
		GameObject hookable = Plank(plank, camera.position + camera.forward * 2f);
		hookable.tag = "PickupHook";
		int hooked = HookCount();
		Frames(1);

		Host.SetKey(KeyCode.Mouse0, true);
		Frames(2);
		Assert.True(throwable.InHand);
		Assert.Equal(1, player.Inventory.GetItemCount("Plank"));
		Assert.False(hookable.activeSelf);
		Assert.Equal(hooked + 1, HookCount());
	}
}
