using Steamworks;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;
using static Engine;

// The creatures of the start's game scene, as a new game spawns them from the scene's prefabs.
public class SceneCreaturesTests
{
	[Fact]
	public void NewGameSpawnsASharkThatCirclesTheRaftAndASeagullThatHoversOverIt()
	{
		Engine.Fresh();
		Scenes.Load();
		SteamAPI.Init();
		SceneManager.LoadScene(Raft_Network.GameSceneName);
		Frames(1);
		// Tame, so that the player swimming by the raft is no target.
		GameModeValueManager.GetCurrentGameModeValue().sharkVariables.isTame = true;
		Frames(50);
		AI_StateMachine_Shark shark = Object.FindObjectOfType<AI_StateMachine_Shark>();
		Assert.Equal(1, ComponentManager<Network_Host_Entities>.Value.SharkCount);
		Assert.Same(shark.circulationSurfaceState, shark.currentState);

		Transform raft = SingletonGeneric<GameManager>.Singleton.lockedPivot;
		// It swims under the surface to points 20 to 40 m out around the raft, one after another.
		float farthest = 0f;
		for (int i = 0; i < 1500; i++)
		{
			Frames(1);
			Vector3 offset = shark.transform.position - raft.position;
			Assert.True(offset.y <= -1f && offset.magnitude < 45f);
			farthest = Mathf.Max(farthest, offset.magnitude);
		}
		Assert.InRange(farthest, 17f, 45f);
		Assert.Same(shark.circulationSurfaceState, shark.currentState);

		// The seagull spawned 70 m out has flown in to hover on its point over the raft.
		Seagull seagull = Object.FindObjectOfType<Seagull>();
		Assert.Equal(1, ComponentManager<Network_Host_Entities>.Value.SeagullCount);
		Assert.Same(SingletonGeneric<GameManager>.Singleton.raftFollowParent, seagull.transform.parent);
		Assert.InRange(Vector3.Distance(seagull.transform.position, ComponentManager<SeagullParent>.Value.HoverCenterPoint), 5f, 25f);
		SteamAPI.Shutdown();
	}
}
