using System.Linq;
using Steamworks;
using UltimateWater;
using UnityEngine;
using Xunit;
using static Engine;

// Jobs of the player and the items that the start's scenes hold: building on the raft, wearing
// equipment, breathing under water.
public class ScenePlayerTests
{
	// The host, on the raft's front foundation, aims at the sea beyond its edge with the hammer and the
	// foundation chosen in the build menu: a click builds there for two planks, and the raft counts it;
	// with no planks the click builds nothing.
	[Fact]
	public void FoundationBuiltWithTheHammerAtTheRaftsEdgeCostsPlanksAndIsCountedByTheRaft()
	{
		Network_Player player = StartGame();
		RaftBounds raft = ComponentManager<RaftBounds>.Value;
		int foundations = raft.FoundationCount;
		player.Inventory.AddItem("Hammer", player.Inventory.GetSlot(5), 1);
		Press(KeyCode.Alpha6);
		Host.SetKey(KeyCode.Mouse1, true);
		Frames(1);
		SceneFile.Click(ComponentManager<BuildMenu>.Value.transform.Find("Panel/Block_Foundation").GetComponent<UnityEngine.UI.Button>());
		Host.SetKey(KeyCode.Mouse1, false);
		// Standing still near the front edge, looking 30 degrees down at the sea ahead.
		player.transform.position = new Vector3(0.75f, 0f, 1.25f);
		player.PersonController.externalVelocity = Vector3.zero;
		Host.SetAxis("Mouse Y", -1f);
		Frames(30);
		Host.SetAxis("Mouse Y", 0f);
		Frames(200);

		Press(KeyCode.Mouse0);
		Assert.Equal(4, BlockCreator.GetPlacedBlocks().Count);
		player.Inventory.AddItem("Plank", 2);
		Press(KeyCode.Mouse0);
		SteamAPI.Shutdown();

		Block built = BlockCreator.GetPlacedBlocks().Last();
		Assert.Equal(5, BlockCreator.GetPlacedBlocks().Count);
		Assert.Equal(new Vector3(0.75f, 0f, 2.25f), built.transform.localPosition);
		Assert.Equal(0, player.Inventory.GetItemCount("Plank"));
		Assert.Equal(foundations + 1, raft.FoundationCount);
	}

	[Fact]
	public void WornBackpackOpensTheInventorysBackpackSlots()
	{
		Network_Player player = StartGame();
		int open = player.Inventory.allSlots.Count(s => s.active);

		player.Inventory.AddItemAndEquip("Backpack_Advanced");
		Frames(1);
		SteamAPI.Shutdown();

		Assert.True(player.Inventory.HasEquipmentOfTypeEquipped(EquipSlotType.Backpack));
		Assert.Equal(0, player.Inventory.GetItemCount("Backpack_Advanced"));
		Assert.Equal(open + player.Inventory.backpackSlots.Count, player.Inventory.allSlots.Count(s => s.active));
	}

	[Fact]
	public void OxygenDrainsUnderWater()
	{
		Network_Player player = StartGame();
		player.transform.position = new Vector3(5f, -5f, 5f);
		Frames(50);
		SteamAPI.Shutdown();

		Assert.Equal(SubmersionState.Full, player.PersonController.SubmersionState);
		Assert.InRange(player.Stats.stat_oxygen.Value, 1f, 99.5f);
	}

	// A sting as the engine reports a collider entering a creature's damage box: the tagged player is hurt.
	[Fact]
	public void DamageBoxHurtsThePlayerWhoEntersIt()
	{
		Network_Player player = StartGame();
		GameObject sting = SceneFile.Root("Jellyfish");
		SceneFile.Set(SceneFile.Add<DamageBox>(sting), "damage", 10);
		sting.SetActive(true);
		Host.RunFrames(300);
		float health = player.Stats.stat_health.Value;

		sting.SendMessage("OnTriggerEnter", player.GetComponent<CharacterController>());
		SteamAPI.Shutdown();

		Assert.Equal(health - 10f, player.Stats.stat_health.Value);
	}

	// With the electric zipline tool worn the player takes hold of a rope, as Interact on it does, and rides it by motor.
	[Fact]
	public void WornZiplineToolHoldsThePlayerOnARope()
	{
		Network_Player player = StartGame();
		player.Inventory.AddItemAndEquip("ZiplineTool_Electric");
		MeshPath_Zipline rope = SceneFile.Root("Rope").AddComponent<MeshPath_Zipline>();
		for (int i = 0; i <= 10; i++)
		{
			rope.points.Add(new Vector3(i * 2f, 10f - i, 0f));
		}
		rope.gameObject.SetActive(true);
		Frames(1);

		Assert.True(player.ZiplinePlayer.AttachToZipline(rope));
		Frames(10);
		SteamAPI.Shutdown();

		Assert.True(player.ZiplinePlayer.IsAttachedToZipline);
		Assert.True(player.ZiplinePlayer.ViableForMotorUsage);
	}

	// A research table placed from the start gets its slot in the research menu, and an item put in it is researched.
	[Fact]
	public void ResearchTablePlacedFromTheStartResearchesAnItem()
	{
		Item_Base plank = null;
		Item_Base table = null;
		Network_Player player = StartGame(() =>
		{
			plank = Item("Plank", 11);
			Item_Base spear = Item("Spear", 12);
			spear.settings_recipe.NewCost = new[] { new CostMultiple { items = new[] { plank }, amount = 1 } };
			table = Item("Placeable_ResearchTable", 13);
			table.settings_buildable.Placeable = true;
			GameObject prefab = SceneFile.Prefab("ResearchTable");
			Block block = SceneFile.Add<Block>(prefab);
			block.buildableItem = table;
			SceneFile.Add<ResearchTable>(prefab);
			table.settings_buildable.blockPrefabs = new[] { block };
		});
		Inventory_ResearchTable menu = ComponentManager<Inventory_ResearchTable>.Value;
		Assert.Single(menu.GetMenuItems());

		ResearchTable placed = player.BlockCreator.CreateBlock(table, new Vector3(0f, 0.5f, 0f), Vector3.zero, DPS.Default, -1, false, SaveAndLoad.GetUniqueObjectIndex(), 0, 0).GetComponent<ResearchTable>();
		menu.SetTable(placed);
		placed.slot.SetItem(plank, 1);
		Frames(1);
		SceneFile.Click(menu.transform.Find("Research").GetComponent<UnityEngine.UI.Button>());
		SteamAPI.Shutdown();

		Assert.True(menu.HasBeenResearched(plank));
		Assert.True(placed.slot.IsEmpty);
	}

	internal static Item_Base Item(string name, int index)
	{
		Item_Base item = SceneFile.Asset<Item_Base>("IItems/" + name);
		item.UniqueName = name;
		item.UniqueIndex = index;
		return item;
	}
}
