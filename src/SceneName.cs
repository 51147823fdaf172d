/*
 * Where Raft_Network.LeaveGame goes once the session is closed: nowhere (None), the menu scene
 * (Lobby) or out of the application (Exit).
 */
public enum SceneName
{
	None,
	Lobby,
	Exit
}
