using Steamworks;
using UnityEngine;
using Xunit;
using static Engine;

// Jobs of the start's raft and world: debris from the spawners, landmarks on the chunk points, the raft
// laid in place and a joiner's raft at the sea.
public class SceneWorldTests : System.IDisposable
{
	public void Dispose()
	{
		MyInput.Keybinds.Clear();
		SteamAPI.Shutdown();
	}

	[Fact]
	public void DebrisTheSpawnersLayIsHookedIntoTheInventory()
	{
		Network_Player player = StartGame();
		ObjectSpawnerManager spawners = ComponentManager<ObjectSpawnerManager>.Value;
		Assert.NotEmpty(spawners.itemSpawner.spawnedObjects);
		PickupItem_Networked plank = spawners.plankSpawner.spawnedObjects[0];
		int index = player.Inventory.allSlots.FindIndex(slot => !slot.IsEmpty && slot.itemInstance.baseItem.UniqueName == "Hook_Plastic");
		Press(KeyCode.Alpha0 + (index + 1) % 10);
		Host.SetKey(KeyCode.Mouse0, true);
		Frames(1);
		Host.SetKey(KeyCode.Mouse0, false);
		Frames(1);

		// The engine's part: the head falls into the sea 8 m out, the plank floats by it and its catch area
		// touches it.
		Throwable throwable = player.GetComponentInChildren<Throwable>();
		throwable.throwableObject.position = player.transform.position + new Vector3(0f, -0.2f, 8f);
		plank.transform.position = throwable.throwableObject.position;
		Frames(1);
		throwable.throwableObject.GetComponentInChildren<ItemCollector>().SendMessage("OnTriggerEnter", plank.GetComponent<Collider>());
		Host.SetKey(KeyCode.Mouse0, true);
		Frames(240);

		Assert.True(throwable.InHand);
		Assert.Equal(1, player.Inventory.GetItemCount("Plank"));
		Assert.DoesNotContain(plank, spawners.plankSpawner.spawnedObjects);
	}

	[Fact]
	public void SceneLoaderStreamsInALandmarkAtThePointAheadOfTheRaft()
	{
		StartGame();

		Assert.Contains(Object.FindObjectsOfType<Landmark>(), landmark => landmark.isSpawned && landmark.transform.position == new Vector3(0f, 0f, 500f));
	}

	[Fact]
	public void NewRaftIsLaidWhereTheStartPutsIt()
	{
		StartGame();

		Assert.Equal(Vector3.zero, ComponentManager<Raft>.Value.transform.position);
		Assert.Equal(Vector3.zero, ComponentManager<RaftBounds>.Value.Center);
		Assert.Equal(3f, ComponentManager<RaftBounds>.Value.Width);
	}

	[Fact]
	public void JoinersRaftStaysAtTheSea()
	{
		StartGame();
		SetHost(false);
		Frames(50);

		Assert.Equal(0.4f, ComponentManager<Raft>.Value.transform.position.y, 3);
	}
}
