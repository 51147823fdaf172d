using System.Threading;
using Steamworks;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

// The start's tools in the hands, and the hook: thrown, pulled back with what it caught, and used on a
// hookable item at the cursor.
public class HookToolsTests
{
	// The start quick-started as host, with the local player spawned.
	static Network_Player Start()
	{
		Engine.Fresh();
		Scenes.Load();
		SteamAPI.Init();
		SceneManager.LoadScene(Raft_Network.GameSceneName);
		Frames(120);
		return ComponentManager<Raft_Network>.Value.GetLocalPlayer();
	}

	static void Frames(int n)
	{
		for (int i = 0; i < n; i++)
		{
			Thread.Sleep(2);
			SteamAPI.RunCallbacks();
			Host.RunFrames(1);
		}
	}

	[Fact]
	public void HotbarSelectionPutsTheStartsToolsInHand()
	{
		Network_Player player = Start();
		player.Inventory.RemoveItem("Hook_Plastic", player.Inventory.GetItemCount("Hook_Plastic") - 1);
		player.Inventory.AddItem("Hammer", 1);
		player.Inventory.AddItem("Axe", 1);
		Hotbar hotbar = Object.FindObjectOfType<Hotbar>();
		UseItemController hands = player.PlayerItemManager.useItemController;
		foreach (string tool in new[] { "Hammer", "Axe", "Hook_Plastic" })
		{
			int index = player.Inventory.allSlots.FindIndex(slot => !slot.IsEmpty && slot.itemInstance.baseItem.UniqueName == tool);
			hotbar.SetSelectedSlotIndex(index);
			hotbar.SelectHotslot(player.Inventory.GetSlot(index));
			Frames(2);
			Assert.Equal(tool, hands.GetCurrentItemInHand().UniqueName);
			Assert.True(player.rightHandParent.Find(tool).gameObject.activeInHierarchy);
		}
		Assert.NotNull(player.HammerScript);
		Assert.NotNull(player.AxeScript);
		SteamAPI.Shutdown();
	}
}
