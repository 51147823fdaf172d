/*
 * The moments of a session that Helper.BroadCastToScene announces to every SceneEventInterface in the
 * loaded scenes. LoadSceneManager raises the scene-flow events (see LoadSceneManager.LoadSceneRoutine),
 * Raft_Network raises JoinGame and LeaveGame. The listeners mostly clear static state that would
 * otherwise outlive a scene.
 */
public enum SceneEvent
{
	// Raised by Raft_Network
	JoinGame,
	LeaveGame,

	// Raised before any main scene change
	ChangingMainSceneStart,

	// Raised while the game scene is still loaded, before it is left or loaded again
	PlayerLeftGame,
	WORLD_END,
	QuitToMainMenu,
	FromIslandToMainMenu,
	RestartScene,
	ResetScene,
	AIDriver_Clear,
	Cleanup,
	Unload,

	// Raised before the game scene is loaded, so that nothing of the new session has registered yet
	Start_Initialize,
	Start,
	Begin,
	Load,
	World_Created,
	LoadPlayers_Start,
	SessionStarted_RealWorld,

	// Raised before a menu scene is loaded
	NavigatingMenus,

	// Raised once the game scene has been loaded
	GameSceneStarted,
	Map_Gameplay,
	LoadingComplete,
	OnLoadComplete
}
