using Steamworks;
using UnityEngine;
using Xunit;
using static Engine;

// The start's items at work: the hammer mending and reinforcing a foundation, a dropped stack picked
// up again.
public class SceneItemsTests : System.IDisposable
{
	public void Dispose()
	{
		SteamAPI.Shutdown();
	}

	[Fact]
	public void HammerRepairsADamagedFoundationWithAPlankAndReinforcesItWithScrap()
	{
		Network_Player player = StartGame();
		player.Inventory.AddItem("Hammer", player.Inventory.GetSlot(5), 1);
		// Two planks pay for the foundation placed below, one of the others mends it.
		player.Inventory.AddItem("Plank", 4);
		player.Inventory.AddItem("Scrap", 2);
		Press(KeyCode.Alpha6);
		Transform camera = player.CameraTransform;
		Transform pivot = SingletonGeneric<GameManager>.Singleton.lockedPivot;
		Block block = player.BlockCreator.CreateBlock(ItemManager.GetItemByName("Block_Foundation"), pivot.InverseTransformPoint(camera.position + camera.forward * 2f), Vector3.zero, DPS.Default, -1, false, SaveAndLoad.GetUniqueObjectIndex(), 0, 0);
		block.SetHealth(40);
		Frames(1);

		Press(KeyCode.Mouse2);
		Assert.Equal(65, block.Health);
		Assert.Equal(1, player.Inventory.GetItemCount("Plank"));
		// Scrap chosen in the build menu, held open with RMB.
		Host.SetKey(KeyCode.Mouse1, true);
		Frames(1);
		SceneFile.Click(ComponentManager<BuildMenu>.Value.transform.Find("Panel/Scrap").GetComponent<UnityEngine.UI.Button>());
		Host.SetKey(KeyCode.Mouse1, false);
		Frames(2);
		Press(KeyCode.Mouse0);
		Assert.True(block.Reinforced);
		Assert.Equal(block.MaxHealth, block.Health);
		Assert.Equal(1, player.Inventory.GetItemCount("Scrap"));
	}

	[Fact]
	public void ADroppedStackIsPickedUpAgainWithInteract()
	{
		Network_Player player = StartGame();
		player.Inventory.AddItem("Plank", player.Inventory.GetSlot(5), 5);
		Press(KeyCode.Alpha6);
		Press(KeyCode.Q);
		Assert.Equal(0, player.Inventory.GetItemCount("Plank"));
		// The engine's part: the box lands before the player, at the crosshair.
		PickupItem box = System.Array.Find(Object.FindObjectsOfType<PickupItem>(), p => p.isDropped);
		box.transform.position = player.CameraTransform.position + player.CameraTransform.forward * 1.5f;
		Frames(1);

		Press(KeyCode.E);
		Assert.Equal(5, player.Inventory.GetItemCount("Plank"));
		Assert.False(box != null && box.gameObject.activeSelf);
	}
}
