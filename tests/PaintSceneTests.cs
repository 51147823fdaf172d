using System.Collections.Generic;
using Steamworks;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;
using static Engine;

// The start's paint brush in hand: red picked in the paint menu, and a foundation in front of the
// player painted with a click, using up the paint.
public class PaintSceneTests : System.IDisposable
{
	public void Dispose()
	{
		SteamAPI.Shutdown();
	}

	static void Press(KeyCode key, bool down)
	{
		Host.SetKey(key, down);
		Frames(1);
	}

	[Fact]
	public void BrushInHandPaintsTheFoundationAtTheCursorRed()
	{
		Engine.Fresh();
		List<string> errors = new List<string>();
		Application.LogCallback log = (condition, stack, type) => { if (type == LogType.Exception || type == LogType.Error) errors.Add(condition); };
		Application.logMessageReceived += log;
		Scenes.Load();
		SteamAPI.Init();
		SceneManager.LoadScene(Raft_Network.GameSceneName);
		Frames(120);
		Network_Player player = ComponentManager<Raft_Network>.Value.GetLocalPlayer();
		player.Inventory.AddItem("Color_Red", 5);
		// The brush in the last hotbar slot, selected as its key does.
		Slot slot = player.Inventory.GetSlot(9);
		slot.SetItem(ItemManager.GetItemByName("PaintBrush"), 1);
		Hotbar hotbar = Object.FindObjectOfType<Hotbar>();
		hotbar.SetSelectedSlotIndex(9);
		hotbar.SelectHotslot(slot);
		Frames(2);
		Assert.Equal("PaintBrush", player.PlayerItemManager.useItemController.GetCurrentItemInHand().UniqueName);

		Press(KeyCode.Mouse1, true);
		Assert.Equal(MenuType.PaintMenu, CanvasHelper.ActiveMenu);
		Transform menu = Object.FindObjectOfType<ColorMenu>().transform;
		SceneFile.Click(menu.Find("Panel/Primary/Colour1").GetComponent<Button>());
		Press(KeyCode.Mouse1, false);
		Assert.Equal(MenuType.None, CanvasHelper.ActiveMenu);

		// The player, fallen through the raft, up at the surface: the camera, at eye height, level with the block built.
		player.transform.position = Vector3.Scale(player.transform.position, new Vector3(1f, 0f, 1f));
		Transform camera = player.CameraTransform;
		Transform pivot = SingletonGeneric<GameManager>.Singleton.lockedPivot;
		Block block = player.BlockCreator.CreateBlock(ItemManager.GetItemByName("Block_Foundation"), pivot.InverseTransformPoint(camera.position + camera.forward * 2f), Vector3.zero, DPS.Default, -1, false, SaveAndLoad.GetUniqueObjectIndex(), 0, 0);
		Frames(1);
		Press(KeyCode.Mouse0, true);
		Press(KeyCode.Mouse0, false);
		Application.logMessageReceived -= log;

		Assert.Equal(1u, block.currentColorA.uniqueColorIndex);
		Assert.Equal(3, player.Inventory.GetItemCount("Color_Red"));
		Assert.Empty(errors);
	}
}
