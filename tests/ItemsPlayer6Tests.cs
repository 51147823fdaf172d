/*
 * A single test paints a placed block with the paint brush and checks that the colour is applied
 * and that the menu's red cost is taken from the inventory. It sets the game mode, item registry,
 * local player, colour menu and brush wiring by hand before calling PaintBlock directly. Dispose
 * clears the static game mode state afterwards.
 */
using UnityEngine;
using Xunit;
using static Engine;

// Painting a placed block.
public class ItemsPlayer6Tests : System.IDisposable
{
	public void Dispose()
	{
		Set(typeof(GameModeValueManager), "isSetup", false);
		Set(typeof(GameModeValueManager), "currentDifficulty", null);
	}

	[Fact]
	public void PaintingABlockColoursItAndUsesTheMenusPaintCost()
	{
		Engine.Fresh();
		SetHost(true);
		ItemsPlayer2Tests.GameMode();
		Item_Base red = ScriptableObject.CreateInstance<Item_Base>();
		red.UniqueName = "Color_Red";
		red.UniqueIndex = 1;
		red.settings_Inventory.Stackable = true;
		red.settings_Inventory.StackSize = 20;
		Host.RegisterAsset("IItems/Color_Red", red);
		// Clears ItemManager's cached list so "Color_Red" can be found by name.
		Set(typeof(ItemManager), "allAvailableItems", null);
		Network_Player player = ItemsPlayer2Tests.LocalPlayer();
		player.Inventory.AddItem("Color_Red", 5);

		GameObject menuObject = SceneFile.Root("ColorMenu");
		ColorMenu menu = menuObject.AddComponent<ColorMenu>();
		// The menu gets a list with one previous-colour button.
		Set(menu, "prevColorButtons", new System.Collections.Generic.List<PrevColorButton> { SceneFile.Child(menuObject, "Prev").AddComponent<PrevColorButton>() });
		// Painting costs 2 red colour items.
		menu.currentPaintCost.redCost = 2;
		GameObject brushObject = SceneFile.Child(player.gameObject, "PaintBrush");
		// The brush object stays inactive until its particles and menu are set, so its setup sees
		// them.
		brushObject.SetActive(false);
		PaintBrush brush = brushObject.AddComponent<PaintBrush>();
		brush.paintParticles = SceneFile.Child(brushObject, "Particles").AddComponent<ParticleSystem>();
		Set(brush, "colorMenu", menu);
		brushObject.SetActive(true);
		Host.RunFrames(1);

		GameObject wall = SceneFile.Root("Wall");
		SceneFile.Child(wall, "Mesh").AddComponent<MeshRenderer>();
		// The block sits on an object that also carries an OccupyingComponent.
		wall.AddComponent<OccupyingComponent>();
		Block block = wall.AddComponent<Block>();
		block.buildableItem = ScriptableObject.CreateInstance<Item_Base>();
		// The block's buildable item is marked paintable.
		block.buildableItem.settings_buildable.Paintable = true;
		wall.SetActive(true);
		SO_ColorValue colour = ScriptableObject.CreateInstance<SO_ColorValue>();
		colour.uniqueColorIndex = 3;

		// Both colour sides get the same colour asset. PaintBlock returns true when the block was
		// painted.
		Assert.True(brush.PaintBlock(block, Vector3.zero, colour, colour, 3, 0u, true));
		Assert.Same(colour, block.currentColorA);
		Assert.Same(colour, block.currentColorB);
		// 5 red items minus the cost of 2 leaves 3.
		Assert.Equal(3, player.Inventory.GetItemCount("Color_Red"));
	}
}
