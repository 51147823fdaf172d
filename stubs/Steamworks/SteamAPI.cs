// Stand-in for Steamworks.NET's SteamAPI: Init starts the local user's P2P port and publishes the
// user's name (with empty rich presence, as a game start does), RunCallbacks raises every queued
// callback on the calling thread (the host calls it once a frame, as Unity's SteamManager does),
// and Shutdown clears the user's rich presence, closes the P2P sockets and unregisters the callbacks.

namespace Steamworks
{
	public static class SteamAPI
	{
		static bool initialized;

		public static bool Init()
		{
			if (!initialized)
			{
				initialized = true;
				SteamNetworking.Start();
				SteamFriends.ClearRichPresence();
			}
			return true;
		}

		public static void RunCallbacks()
		{
			Init();
			SteamNetworking.Pump();
			SteamFriends.Poll();
			CallbackDispatcher.Run();
		}

		public static void Shutdown()
		{
			if (initialized)
			{
				initialized = false;
				SteamFriends.ClearRichPresence();
				SteamNetworking.Stop();
			}
			CallbackDispatcher.Shutdown();
		}
	}
}
