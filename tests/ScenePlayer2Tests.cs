using Steamworks;
using UltimateWater;
using UnityEngine;
using Xunit;
using static Engine;

// Jobs of the start's player prefab: its hunger and thirst, its eyes above the water, its copy as others
// see it, its journal and its zipline rider.
public class ScenePlayer2Tests
{
	// A friend joining the host, as the host's network adds him: a copy of the player prefab.
	static Network_Player Friend(Vector3 position)
	{
		Raft_Network network = ComponentManager<Raft_Network>.Value;
		Network_Player friend = Object.Instantiate(network.playerPrefab, position, Quaternion.identity);
		friend.OnPlayerCreated(network, new CSteamID(76561198000000002), new RGD_Settings_Character { Name = "Bert" });
		return friend;
	}

	// The host, fallen through the raft in the start, at rest in the sea with the body's centre at the surface.
	static Network_Player Swimmer()
	{
		Network_Player player = StartGame();
		player.transform.position = new Vector3(5f, 0f, 5f);
		player.PersonController.externalVelocity = Vector3.zero;
		return player;
	}

	static void Interact(IRaycastable target)
	{
		Host.SetKey(MyInput.Keybinds["Interact"].MainKey, true);
		Frames(1);
		target.OnIsRayed();
		Host.SetKey(MyInput.Keybinds["Interact"].MainKey, false);
		Frames(1);
	}

	// Hunger drains 0.11 a second, from the bonus first; a cup of fresh water, no bonus in it, raises thirst.
	[Fact]
	public void HungerDrainsTheBonusFirstAndFreshWaterRaisesThirst()
	{
		Item_Base water = null;
		Network_Player player = StartGame(() => water = SceneFile.Asset<Item_Base>("IItems/Cup_Water"));
		water.settings_consumeable.ThirstYield = 20f;
		Stat_Bonus_Consumable hunger = player.Stats.stat_hunger;
		Stat_Bonus_Consumable thirst = player.Stats.stat_thirst;
		hunger.Bonus.Value = 5f;
		float normal = hunger.Normal.Value;
		thirst.Normal.Value = 50f;
		player.Stats.Consume(water);
		Host.RunFrames(500);
		SteamAPI.Shutdown();

		Assert.Equal(5f - 1.1f, hunger.Bonus.Value, 2);
		Assert.Equal(normal, hunger.Normal.Value, 3);
		// Yields 0.75 of it at half thirst.
		Assert.Equal(65f, thirst.Normal.statTarget.Value, 2);
		Assert.InRange(thirst.Normal.Value, 55f, 60f);
	}

	[Fact]
	public void SwimmingAtTheSurfaceKeepsOxygen()
	{
		Network_Player player = Swimmer();
		Frames(50);
		SteamAPI.Shutdown();

		Assert.Equal(SubmersionState.None, player.PersonController.SubmersionState);
		Assert.Equal(100f, player.Stats.stat_oxygen.Value);
	}

	// The host's copy of a joiner on the raft stays where it is; knocked out at the crosshair, he is picked up.
	[Fact]
	public void JoinerOnTheRaftKeepsItsHeightAndKnockedOutIsPickedUp()
	{
		Swimmer();
		Network_Player friend = Friend(new Vector3(5f, 1.5f, 6.5f));
		friend.Deserialize(new Message_Player_Update(Messages.Update, friend, friend), friend.steamID);
		Frames(30);
		Assert.Equal(1.5f, friend.transform.position.y, 3);

		friend.PlayerScript.Kill(true);
		Frames(1);
		Host.SetKey(MyInput.Keybinds["Interact"].MainKey, true);
		Frames(2);
		SteamAPI.Shutdown();

		Assert.True(friend.RessurectComponent.BeingCarried);
	}

	// Switching a receiver on unlocks note 901 and the relay station 902, Balboa's notes, firing its achievement;
	// a note picked up unlocks its own, note 2 telling the receiver the Radio Tower's frequency.
	[Fact]
	public void ReceiverNoteAndPickedUpNoteShowInTheJournal()
	{
		Network_Player player = StartGame();
		GameObject paper = SceneFile.Root("Note");
		NoteBookNotePickup pickup = paper.AddComponent<NoteBookNotePickup>();
		pickup.pickupItemType = PickupItemType.NoteBookNote;
		pickup.noteIndex = 2;
		paper.SetActive(true);
		Frames(1);

		// The receiver's own call when its battery turns it on, and the relay station screen's once all three
		// stations are done.
		ComponentManager<NoteBook>.Value.UnlockSpecificNoteNetworked(901, true);
		ComponentManager<NoteBook>.Value.UnlockSpecificNoteNetworked(902, true);
		player.GetComponent<Pickup>().PickupItemByType(pickup);
		Frames(1);
		SteamAPI.Shutdown();

		foreach (int index in new[] { 901, 902, 2 })
		{
			NoteBookNote note = player.NoteBookUI.FindNoteByIndex(index);
			Assert.True(note.isUnlocked);
			Assert.True(note.gameObject.activeSelf);
		}
		Assert.True(AchievementHandler.HasUnlocked(AchievementType.ach_allNotes_Balboa));
		// The first of the frequencies is the Radio Tower's.
		Assert.True(RecieverFrequency.AllFrequencies[0].IsValid());
	}

	// A rope dragged between two zipline bases sags; the electric tool lasts more than one ride on it.
	[Fact]
	public void RopeBetweenTwoBasesSagsAndTheToolLastsMoreThanOneRide()
	{
		Network_Player player = StartGame();
		MeshPath.PathConnections.Clear();
		GameObject prefab = SceneFile.Prefab("Rope");
		Set(prefab.AddComponent<MeshPath_Zipline>(), "meshFilter", prefab.AddComponent<MeshFilter>());
		MeshPathBase[] bases = new MeshPathBase[2];
		for (int i = 0; i < 2; i++)
		{
			GameObject pole = SceneFile.Root("Pole");
			bases[i] = pole.AddComponent<MeshPathBase>();
			bases[i].connectPoint = SceneFile.Child(pole, "Top").transform;
			bases[i].connectPoint.position = new Vector3(0f, 10f - 5f * i, 10f * i);
			bases[i].pathPrefab = prefab.GetComponent<MeshPath>();
			pole.SetActive(true);
		}
		Frames(1);
		Interact(bases[0]);
		Frames(10);
		Interact(bases[1]);
		MeshPath_Zipline rope = (MeshPath_Zipline)MeshPath.GetConnection(bases[0], bases[1]).path;
		// Taut, its middle would lie at 7.5 m.
		Assert.True(rope.GetWorldPointPositionFromIndex(rope.points.Count / 2).y < 7.4f);

		player.Inventory.AddItemAndEquip("ZiplineTool_Electric");
		for (int ride = 0; ride < 2; ride++)
		{
			Assert.True(player.ZiplinePlayer.AttachToZipline(rope));
			Frames(5);
			player.ZiplinePlayer.DetachFromCurrentZipline(false);
			Frames(1);
		}
		SteamAPI.Shutdown();

		Assert.True(player.Inventory.HasEquipmentOfTypeEquipped(EquipSlotType.ZiplineTool));
	}
}
