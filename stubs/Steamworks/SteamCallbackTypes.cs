// Stand-in for the Steamworks.NET callback structs src/ registers, and P2PSessionState_t.
// They are raised through Callback<T> from SteamAPI.RunCallbacks.

namespace Steamworks
{
	// A user with no open session sent us a packet (SteamNetworking).
	public struct P2PSessionRequest_t
	{
		public CSteamID m_steamIDRemote;
	}

	// Packets sent to a user went nowhere (SteamNetworking); the session is closed.
	public struct P2PSessionConnectFail_t
	{
		public CSteamID m_steamIDRemote;
		public byte m_eP2PSessionError;
	}

	// A friend's rich presence changed (SteamFriends).
	public struct FriendRichPresenceUpdate_t
	{
		public CSteamID m_steamIDFriend;
	}

	// The user chose to join a friend's game; m_rgchConnect is the friend's "connect" presence (SteamFriends).
	public struct GameRichPresenceJoinRequested_t
	{
		public CSteamID m_steamIDFriend;
		public string m_rgchConnect;
	}

	// The answer to SteamUserStats.RequestCurrentStats.
	public struct UserStatsReceived_t
	{
		public EResult m_eResult;
		public CSteamID m_steamIDUser;
	}

	public struct P2PSessionState_t
	{
		public byte m_bConnectionActive;
		public byte m_bConnecting;
		public byte m_eP2PSessionError;
		public byte m_bUsingRelay;
		public int m_nBytesQueuedForSend;
		public int m_nPacketsQueuedForSend;
		public uint m_nRemoteIP;
		public ushort m_nRemotePort;
	}
}
