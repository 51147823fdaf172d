/*
 * Each test quick-starts a game as host with StartGame, then acts either through the scene's
 * managers or on objects it builds with SceneFile, and steps frames so those managers can react.
 * Steam is shut down before the asserts run, so a failing assert cannot skip the shutdown. The
 * tests share global state, such as the keybinds in MyInput and the singletons reached through
 * ComponentManager.
 */
using System.Linq;
using Steamworks;
using UnityEngine;
using UnityEngine.AzureSky;
using UnityEngine.SceneManagement;
using Xunit;
using static Engine;

// Jobs that the game scene's managers make work from the start: a quick-started game as host.
public class SceneManagersTests
{
	[Fact]
	public void DroppedStackLandsAsAPickupHoldingIt()
	{
		Network_Player player = StartGame();
		Slot slot = player.Inventory.GetSelectedHotbarSlot();
		slot.SetItem(ItemManager.GetItemByName("Hook_Plastic"), 3);
		player.Inventory.DropItem(slot);
		Frames(1);
		SteamAPI.Shutdown();

		Assert.True(slot.IsEmpty);
		// Single throws unless exactly one dropped pickup exists, so this line also checks that
		// the drop made only one pickup.
		PickupItem dropped = Object.FindObjectsOfType<PickupItem>().Single(p => p.isDropped);
		Assert.Equal("Hook_Plastic", dropped.itemInstance.UniqueName);
		Assert.Equal(3, dropped.itemInstance.Amount);
	}

	[Fact]
	public void DeadlyHitFromACreatureKillsThePlayerAndOpensTheDeathMenu()
	{
		Network_Player player = StartGame();
		player.Stats.Damage(1000f, player.transform.position, Vector3.up, EntityType.Enemy);
		Frames(1);
		SteamAPI.Shutdown();

		Assert.True(player.PlayerScript.IsDead);
		Assert.Equal(MenuType.DeathMenu, CanvasHelper.ActiveMenu);
		Assert.True(Object.FindObjectOfType<DeathMenu>().transform.Find("Panel").gameObject.activeInHierarchy);
	}

	[Fact]
	public void DeadPlayerRespawnsAtTheRespawnBedFromTheDeathMenu()
	{
		Network_Player player = StartGame();
		player.Stats.Damage(1000f, player.transform.position, Vector3.up, EntityType.Enemy);
		Frames(1);
		// The respawn button is clicked after one frame, once the death menu from the killing hit
		// is open.
		SceneFile.Click(Object.FindObjectOfType<DeathMenu>().transform.Find("Panel/Respawn").GetComponent<UnityEngine.UI.Button>());
		Frames(10);
		SteamAPI.Shutdown();

		Assert.False(player.PlayerScript.IsDead);
		Assert.True(player.Stats.stat_health.Value > 0f);
		Assert.Equal(MenuType.None, CanvasHelper.ActiveMenu);
	}

	[Fact]
	public void FuelInHandIsPouredIntoAMotorTank()
	{
		Network_Player player = StartGame();
		GameObject motor = SceneFile.Root("Motor");
		SceneFile.Add<MonoBehaviour_ID_Network>(motor);
		Tank tank = SceneFile.Add<Tank>(SceneFile.Child(motor, "Tank"));
		tank.tankFiltrationType = FuelValue_FiltrationType.FV_MOTORTANK;
		motor.SetActive(true);
		player.Inventory.GetSelectedHotbarSlot().SetItem(ItemManager.GetItemByName("Fuel"), 2);
		Frames(1);
		// Interact is bound to E before E is held, because the tank reads that keybind when it is
		// rayed.
		MyInput.Keybinds["Interact"] = new Keybind("Interact", KeyCode.E);
		Host.SetKey(KeyCode.E, true);
		Frames(1);
		((IRaycastable)tank).OnIsRayed();
		SteamAPI.Shutdown();

		// Two fuel in hand and one poured leaves one in the tank and one in the inventory.
		Assert.Equal(1f, tank.CurrentTankAmount);
		Assert.Equal(1, player.Inventory.GetItemCount("Fuel"));
	}

	[Fact]
	public void SleepingAtNightFadesTheScreenAndWakesInTheMorning()
	{
		Network_Player player = StartGame();
		GameObject go = SceneFile.Root("Bed");
		Bed bed = SceneFile.Add<Bed>(go);
		SceneFile.Set(bed, "sleepPoint", SceneFile.Child(go, "SleepPoint").transform);
		SceneFile.Set(bed, "respawnPoint", SceneFile.Child(go, "RespawnPoint").transform);
		go.SetActive(true);
		BedManager.AddBed(bed);
		// Hour 23 is night, so Sleep on the bed is expected to succeed.
		ComponentManager<AzureSkyController>.Value.timeOfDay.GotoTime(23f);
		Assert.True(player.BedComponent.Sleep(bed));
		Frames(30);
		CanvasGroup fade = SingletonGeneric<GameManager>.Singleton.sleepFadePanel.canvasGroup;
		Assert.InRange(fade.alpha, 0.3f, 1f);
		Frames(200);
		SteamAPI.Shutdown();

		// The precision of 1 accepts a wake-up hour within one decimal place of 6.
		Assert.Equal(6f, ComponentManager<AzureSkyController>.Value.timeOfDay.hour, 1);
		Assert.Equal(0f, fade.alpha);
		Assert.False(player.BedComponent.Sleeping);
	}
}
