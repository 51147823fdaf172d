/*
 * Runs the game's Steam peer-to-peer session layer: hosting or joining a game, screening join
 * requests, sending and reading serialized message packets, and tearing the session down again.
 * Outgoing messages are wrapped in Packet_Single or Packet_Multiple, serialized with Sirenix
 * binary serialization and handed to SteamNetworking, being split or fragmented when too large;
 * Update polls the session channel and the game channel each frame. A join is a handshake: the
 * client sends InitiateSession, the host replies with InitiateResult, the client loads the game
 * scene and asks for the world, and the host answers with the ordered list from GetWorld, which
 * ends in WorldReceived. remoteUsers, the whitelist and static flags such as IsHost are shared by
 * all these paths and are reset by the LeaveGame scene event and by the Disconnect coroutine.
 */
using Sirenix.Serialization;
using Steamworks;
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using UnityEngine;
using UnityEngine.SceneManagement;

public partial class Raft_Network : MonoBehaviour, SceneEventInterface
{
	#region Delegates
	/// <summary>
	/// Signature of OnPlayerInitialized, which both AddPlayer overloads raise once the new player
	/// object is instantiated, registered in remoteUsers and set up.
	/// </summary>
	public delegate void PlayerAction(Network_Player playerNetwork);
	/// <summary>
	/// Signature of OnJoinResult, raised when an InitiateResult arrives on the session channel,
	/// before a successful result is acted on.
	/// </summary>
	public delegate void JoinResult(CSteamID remoteID, InitiateResult result);
	/// <summary>
	/// Signature of OnDisconnectEvent, which OnDisconnect raises for every valid ID before it
	/// handles the host or client case.
	/// </summary>
	public delegate void OnDisconnectCallback(CSteamID steamID, DisconnectReason disconnectReason);
	/// <summary>
	/// Signature of OnFriendPresenceEvent, which OnFriendPresenceUpdate raises for each Steam rich
	/// presence change of a friend.
	/// </summary>
	public delegate void OnFriendPresence(CSteamID steamIDFriend);

	/// <summary>
	/// These events and the two Actions below are set to null by OnSceneEvent on LeaveGame, so
	/// subscribers must subscribe again for each session.
	/// </summary>
	public static event PlayerAction OnPlayerInitialized;
	public static event JoinResult OnJoinResult;
	/// <summary>
	/// OnFriendPresenceEvent is not among the events cleared on LeaveGame, so its subscribers stay
	/// attached across sessions.
	/// </summary>
	public static event OnFriendPresence OnFriendPresenceEvent;
	public static event OnDisconnectCallback OnDisconnectEvent;
	/// <summary>
	/// Invoked by WorldHasBeenLoaded once GameManager Start has run and all landmarks are loaded;
	/// OnWorldReceivedLate follows 0.25 s later.
	/// </summary>
	public static Action OnWorldReceived;
	public static Action OnWorldReceivedLate;
	#endregion

	#region Members
	/// <summary>
	/// Texts written to the rich presence key "status"; the password variant is the hosting text
	/// with " protected" appended.
	/// </summary>
	public static string STATUS_Hosting = "Hosting game";
	public static string STATUS_Hosting_Password = STATUS_Hosting + " protected";
	public static string STATUS_RemoteClient = "In game as client";
	/// <summary>
	/// Prefix of the rich presence connect value, built as CONNECT + host ID with an optional
	/// ":PW"; HandleConnectArgument splits that value on ':', so the ID lands in the second part.
	/// </summary>
	public static string CONNECT = "Con:";
	public static string PresenceKeyConnect = "connect";
	public static string PresenceKeyStatus = "status";
	/// <summary>
	/// IsAllLandmarksLoaded is set outside this class and polled each frame by both coroutines;
	/// WorldHasBeenRecieved turns true in WorldHasBeenLoaded and false on LeaveGame or when a
	/// client requests the world.
	/// </summary>
	public static bool IsAllLandmarksLoaded = false;
	public static bool WorldHasBeenRecieved = false;
	/// <summary>
	/// Compared against Scene.name in OnEnable, OnSceneLoaded, LoadScene and the PlayerJoined gate,
	/// so these strings must match the scene names exactly.
	/// </summary>
	public static string GameSceneName = "MainScene";
	public static string MenuSceneName = "MainMenuScene";

	/// <summary>
	/// Decides who may open a session, through CanUserJoinFriendCheck; ALLOW_NONE while hosting
	/// counts as single-player mode, and LeaveGame resets it to ALLOW_NONE.
	/// </summary>
	public static RequestJoinAuthSetting CurrentRequestJoinAuthSetting;
	public static bool InMenuScene = false;

	/// <summary>
	/// Prefab both AddPlayer overloads instantiate at the bed respawn point; localPlayer caches the
	/// result of GetLocalPlayer.
	/// </summary>
	public Network_Player playerPrefab;
	private Network_Player localPlayer;

	[HideInInspector]
	public Network_Host hostNetwork;
	NetworkIDManager networkIDManager;

	public float connectTimeoutTime;
	[HideInInspector]
	public bool gameManagerStartCalled = false;

	/// <summary>
	/// Every player in the session, the local one included (the host adds itself under
	/// LocalSteamID), which is why Target.Other skips LocalSteamID and PlayerCount counts the local
	/// player.
	/// </summary>
	public Dictionary<CSteamID, Network_Player> remoteUsers = new Dictionary<CSteamID, Network_Player>();
	/// <summary>
	/// Host side: IDs accepted by OnSessionRequest that have not yet sent PlayerJoined; removed on
	/// PlayerJoined or after 20 s, and while listed any new request gets Fail_AlreadyConnecting.
	/// </summary>
	private List<CSteamID> connectingUsers = new List<CSteamID>();
	/// <summary>
	/// IDs whose game-channel packets are read, and whose session packets are read once connected;
	/// the host adds itself and accepted joiners, a client adds its host on Success, and LeaveGame
	/// clears it.
	/// </summary>
	private List<CSteamID> whitelistedUsers = new List<CSteamID>();

	// Steam cached data
	private CSteamID localSteamID;
	private CSteamID lobbyID;
	private CSteamID hostID;
	/// <summary>
	/// Host a client has sent InitiateSession to; valid only while a join is pending, it blocks a
	/// second TryToJoinGame and is cleared when the result arrives or on cancel.
	/// </summary>
	private CSteamID awaitingConnectionResponseUser;
	/// <summary>
	/// True only for a host whose auth setting is ALLOW_NONE, e.g. after the game scene was opened
	/// directly and OnEnable called HostGame(ALLOW_NONE).
	/// </summary>
	public static bool InSinglePlayerMode => CurrentRequestJoinAuthSetting == RequestJoinAuthSetting.ALLOW_NONE && IsHost;
	private Settings settings;
	private GameObject bedRespawnPoint;

	// Netowork Manager Properties
	static bool initialized = false;
	/// <summary>
	/// Set by HostGame for the host and on a Success result for a client, cleared in Disconnect;
	/// IsConnectedToHost also needs a valid hostID.
	/// </summary>
	bool connectedToHost = false;
	/// <summary>
	/// Awake sets this true before any session exists; HostGame sets it true, TryToJoinGame false,
	/// and the LeaveGame event and Disconnect set it false.
	/// </summary>
	static bool isHost = false;
	public static bool IsHost => isHost;
	/// <summary>
	/// Round trip in seconds measured by the Ping/Pong exchange; the Ping property reports it in
	/// milliseconds.
	/// </summary>
	float ping = 0f;
	/// <summary>
	/// totalBytesSent accumulates forever; lastSecondBytes accumulates and is moved into
	/// bytesSentPerSecond and zeroed each second by CalculateBytes; maxBytePackage keeps the
	/// largest send.
	/// </summary>
	float totalBytesSent;
	float lastSecondBytes;
	float bytesSentPerSecond;
	float maxBytePackage;
	/// <summary>
	/// Captured on the first OnEnable only; a default Scene has no name, which is how that first
	/// call is detected.
	/// </summary>
	Scene startScene;

	// You can not send more than 1196 bytes when using unreliable
	private const int MaxUnreliableSize = 1196;

	// You can not send more than 999996 bytes when using reliable
	private const int MaxReliableSize = 999996;

	// Size of each fragment when a reliable packet is too large
	private const int MaxReliableFragmentSize = 997996;

	/// <summary>
	/// Static buffer of received fragments waiting for their final piece;
	/// DeserializeFragmentedPacket drains it per packetID and LeaveGame clears it.
	/// </summary>
	private static List<Message_FragmentedPacket> savedFragmentedPackets = new List<Message_FragmentedPacket>();
	/// <summary>
	/// Shared context with the GameTypeBinder_Packets binder, passed to every deserialization of
	/// incoming bytes so types resolve through that binder.
	/// </summary>
	private static DeserializationContext packetContext = new DeserializationContext() { Binder = new GameTypeBinder_Packets() };
	/// <summary>
	/// One slice of a serialized Packet_Single: all slices share a Guid string packetID,
	/// packetIndex gives their order, finalFragmentPacket marks the last one, and orgPacketSize
	/// holds the full serialized size.
	/// </summary>
	[Serializable]
	public class Message_FragmentedPacket : Message
	{
		public string packetID;
		public int packetIndex;
		public bool finalFragmentPacket;
		public byte[] packetData;
		public long orgPacketSize;

		public Message_FragmentedPacket(Messages type) : base(type)
		{
		}
	}

	/// <summary>
	/// Needs both a valid host ID and the connected flag; a client that has only sent its request
	/// has hostID set but connectedToHost still false.
	/// </summary>
	public bool IsConnectedToHost => HostID.IsValid() && connectedToHost;
	/// <summary>
	/// Example: a Pong arriving 0.08 s after its Ping leaves ping at 0.08, so Ping returns 80 ms.
	/// </summary>
	public float Ping => ping * 1000f;
	public float BytesSentPerSecond => bytesSentPerSecond;
	/// <summary>
	/// Divides by 1000, so 25,000 bytes in the last second reads as 25.
	/// </summary>
	public float TotalKiloBytesSentPerSecond => bytesSentPerSecond / 1000f;
	public float TotalBytesSent => totalBytesSent;
	public float MaxBytePackage => maxBytePackage;

	public CSteamID HostID => hostID;
	public CSteamID LocalSteamID => localSteamID;
	public string PersonaName => SteamFriends.GetPersonaName();
	/// <summary>
	/// Counts the local player too, so a host alone in its game reports 1.
	/// </summary>
	public int PlayerCount => remoteUsers.Count;
	LoadSceneManager loadSceneManager;
	/// <summary>
	/// Holds the running WorldHasBeenLoaded coroutine so it is started once per session; HostGame,
	/// TryToJoinGame and LeaveGame reset it to null.
	/// </summary>
	private Coroutine worldLoadedCoroutine = null;
	#endregion

	/// <summary>
	/// Steam callback registrations created in SetupCallbacks, each routed to the handler method of
	/// the same meaning below.
	/// </summary>
	private Callback<P2PSessionRequest_t> OnP2PSessionRequestCallback;
	private Callback<P2PSessionConnectFail_t> OnP2PSessionConnectFailCallback;
	private Callback<FriendRichPresenceUpdate_t> OnFriendPresenceUpdateCallback;
	private Callback<GameRichPresenceJoinRequested_t> OnGameRichPresenceJoinRequestCallback;
	private Callback<UserStatsReceived_t> OnUserStatsRecievedCallback;

	#region NetworkIDManager
	[HideInInspector]
	public NetworkIDManager NetworkIDManager
	{
		get
		{
			if (networkIDManager == null)
			{
				networkIDManager = ComponentManager<NetworkIDManager>.Value;
				if (networkIDManager == null)
				{
					//Try finding via FindObjectOfType
					networkIDManager = FindObjectOfType<NetworkIDManager>();
				}
			}
			return networkIDManager;
		}
	}
	#endregion

	/// <summary>
	/// Registers this instance, hooks Steam callbacks and scene loading, and starts the 2 s ping
	/// and 1 s byte-rate timers; the component is kept across scene loads.
	/// </summary>
	private void OnEnable()
	{
		ComponentManager<Raft_Network>.Value = this;

		SetupCallbacks();

		#region NetworkManager
		// The method names are given as strings, so renaming SendPing or CalculateBytes silently
		// stops these timers.
		InvokeRepeating("SendPing", 2f, 2f);
		InvokeRepeating("CalculateBytes", 1f, 1f);
		DontDestroyOnLoadManager.AddGameObject(gameObject);
		localSteamID = SteamUser.GetSteamID();

		// Allow Steam to relay P2P packets when a direct connection fails
		SteamNetworking.AllowP2PPacketRelay(true);
		SceneManager.sceneLoaded += OnSceneLoaded;

		bedRespawnPoint = GameObject.FindWithTag("RespawnPointBed");
		loadSceneManager = GetComponent<LoadSceneManager>();

		// startScene is kept from the first enable, so later re-enables do not overwrite it.
		if (string.IsNullOrEmpty(startScene.name))
		{
			startScene = SceneManager.GetActiveScene();
		}

		// Started directly in the game scene, host a single player game
		if (startScene.name == GameSceneName)
		{
			// Opening the game scene directly gives a single-player host with no password;
			// HostGame then skips loading because startScene is already the game scene.
			HostGame(RequestJoinAuthSetting.ALLOW_NONE, string.Empty);
		}

		#endregion
	}

	/// <summary>
	/// Closes the session with each user for whom Steam still reports session state, then clears
	/// rich presence so friends stop seeing a joinable game.
	/// </summary>
	private void OnApplicationQuit()
	{
		P2PSessionState_t connectionState = new P2PSessionState_t();
		foreach (var user in remoteUsers)
		{
			if (SteamNetworking.GetP2PSessionState(user.Key, out connectionState))
			{
				SteamNetworking.CloseP2PSessionWithUser(user.Key);
			}
		}
		SteamFriends.ClearRichPresence();
	}

	/// <summary>
	/// The static initialized flag keeps one instance: a second copy destroys its GameObject, while
	/// the first marks itself host and reads command-line arguments.
	/// </summary>
	private void Awake()
	{
		if (initialized)
		{
			Destroy(gameObject);
		}
		else
		{
			initialized = true;
			// Until TryToJoinGame runs, the instance counts as host.
			isHost = true;
			ComponentManager<Raft_Network>.Value = this;
			HandleCommandArgs();
		}
	}

	/// <summary>
	/// RequestCurrentStats answers asynchronously through the UserStatsReceived_t callback handled
	/// by UserStatsRecieved; QuickStartGame loads the scenes at once.
	/// </summary>
	private void Start()
	{
		settings = ComponentManager<Settings>.Value;

		//updating achievements
		SteamUserStats.RequestCurrentStats();
		if (GameManager.QuickStartGame)
			ComponentManager<SceneLoader>.Value.LoadScenes();
	}

	/// <summary>
	/// Reads at most one session-channel packet per frame, then drains the game channel.
	/// </summary>
	private void Update()
	{
		#region NetworkManager
		ReadP2P_Channel_Connecting();
		ReadP2P_Channel_Game();
		#endregion
	}

	#region NetworkManager

	/// <summary>
	/// Send a ping 
	/// </summary>
	private void SendPing()
	{
		// Runs every 2 s; a host keeps ping at 0, while a client sends Ping with its current
		// Time.time so the host can echo it back as Pong.
		if (IsConnectedToHost == true)
		{
			//If we are the host, dont calculate pings
			if (IsHost == true)
			{
				ping = 0f;
			}
			else
			{
				//if we are the client, calculate ping between host and local client
				SendP2P(HostID, new Message_PingPong(Messages.Ping, Time.time), EP2PSend.k_EP2PSendReliable, NetworkChannel.Channel_Game);
			}
		}
	}

	/// <summary>
	/// Calculations the bytes sent every second
	/// </summary>
	private void CalculateBytes()
	{
		// Called once per second, so the bytes collected since the last call are the per-second
		// rate.
		bytesSentPerSecond = lastSecondBytes / 1f;
		lastSecondBytes = 0f;
	}

	/// <summary>
	/// JoinGame is broadcast by WorldHasBeenLoaded; LeaveGame, broadcast by LeaveGame, wipes the
	/// session state below.
	/// </summary>
	void SceneEventInterface.OnSceneEvent(SceneEvent sceneEvent)
	{
		if (sceneEvent == SceneEvent.JoinGame)
		{
			AchievementHandler.OnJoinGame();
		}
		else if (sceneEvent == SceneEvent.LeaveGame)
		{
			// Resets static events, auth setting, password, host flag, fragment buffer and
			// whitelist so the next HostGame or TryToJoinGame starts clean.
			WorldHasBeenRecieved = false;
			OnJoinResult = null;
			OnPlayerInitialized = null;
			OnDisconnectEvent = null;
			OnWorldReceived = null;
			OnWorldReceivedLate = null;
			CurrentRequestJoinAuthSetting = RequestJoinAuthSetting.ALLOW_NONE;
			SteamFriends.ClearRichPresence();
			AchievementHandler.OnLeaveGame();
			GameManager.Password = string.Empty;
			isHost = false;
			savedFragmentedPackets.Clear();
			gameManagerStartCalled = false;
			worldLoadedCoroutine = null;
			whitelistedUsers.Clear();
		}
	}
	#endregion

	#region Packets
	/// <summary>
	/// Packs messages greedily into packets below maxPackageSize. Example at 1196 bytes with
	/// messages A, B, C: A is 400 bytes, A+B 900, A+B+C 1300, so A+B goes out as a Packet_Multiple
	/// and a new pack starts with C, which at the end is sent alone as a Packet_Single.
	/// </summary>
	private void SplitPackage(int maxPackageSize, MemoryStream memoryStream, CSteamID steamID, Packet_Multiple packet, NetworkChannel channel)
	{
		Packet_Multiple pack = new Packet_Multiple(packet.SendType);
		List<Message> tempList = new List<Message>();
		for (int i = 0; i < packet.messages.Length; i++)
		{
			Message msg = packet.messages[i];
			tempList.Add(msg);
			pack.messages = tempList.ToArray();

			// The caller's stream is reused: it is emptied and the whole growing pack is
			// serialized again to measure its size after each added message.
			memoryStream.SetLength(0L);
			BinaryWriter writer = new BinaryWriter(memoryStream);
			writer.Write(SerializationUtility.SerializeValue<Packet_Multiple>(pack, DataFormat.Binary, null));
			if (memoryStream.Length >= maxPackageSize)
			{
				// Sending the package without the last packet, because the size is too big now
				tempList.Remove(msg);
				pack.messages = tempList.ToArray();
				// A pack left with one message goes out as Packet_Single; with none, nothing is
				// sent.
				if (pack.messages.Length > 1)
				{
					SendP2P(steamID, pack, channel); ;
				}
				else if (pack.messages.Length == 1)
				{
					Packet_Single pack_Single = new Packet_Single(packet.SendType);
					pack_Single.message = pack.messages[0];
					SendP2P(steamID, pack_Single, channel);
				}

				// Creating a new package with the latest packet inside
				pack = new Packet_Multiple(packet.SendType);
				tempList.Clear();
				tempList.Add(msg);
				pack.messages = tempList.ToArray();

				memoryStream.SetLength(0L);
				writer.Write(SerializationUtility.SerializeValue<Packet_Multiple>(pack, DataFormat.Binary, null));
			}
		}
		// Flushes whatever is left after the last message, with the same single-or-multiple
		// choice.
		if (pack.messages.Length > 1)
		{
			SendP2P(steamID, pack, channel);
		}
		else if (pack.messages.Length == 1)
		{
			Packet_Single forcedSingle = new Packet_Single(packet.SendType);
			forcedSingle.message = pack.messages[0];
			SendP2P(steamID, forcedSingle, channel);
		}
	}
	/// <summary>
	/// Cuts a serialized reliable Packet_Single into slices of MaxReliableFragmentSize, each sent
	/// as its own message. Example: 2,500,000 bytes give slices of 997,996, 997,996 and 504,008
	/// bytes with indices 0, 1, 2, and only the third has finalFragmentPacket set.
	/// </summary>
	private void SendP2PFragmented(MemoryStream memoryStream, CSteamID steamID, Packet_Single packetSingle, NetworkChannel channel)
	{
		BinaryWriter writer = new BinaryWriter(memoryStream);
		// The stream is serialized here only when empty; SendP2P passes it already filled.
		if (memoryStream.Length == 0L)
			writer.Write(SerializationUtility.SerializeValue<Packet_Single>(packetSingle, DataFormat.Binary));

		long orgPacketSize = memoryStream.Length;
		byte[] byteArray = memoryStream.ToArray();
		// A fresh Guid per call keeps slices of different large packets apart in the receiver's
		// buffer.
		string packetID = Guid.NewGuid().ToString();

		int index = 0;
		for (int i = 0; i < byteArray.Length; i += MaxReliableFragmentSize)
		{
			// The last slice takes the remainder, e.g. 2,500,000 - 1,995,992 = 504,008.
			int length = Math.Min(MaxReliableFragmentSize, byteArray.Length - i);
			byte[] fragmentedByteArray = new byte[length];
			Buffer.BlockCopy(byteArray, i, fragmentedByteArray, 0, length);
			Message_FragmentedPacket fragmentedMessage = new Message_FragmentedPacket(Messages.FragmentedPacket)
			{
				packetID = packetID,
				finalFragmentPacket = i + length == byteArray.Length,
				packetData = fragmentedByteArray,
				orgPacketSize = orgPacketSize,
				packetIndex = index++
			};

			// Each slice is wrapped in its own reliable Packet_Single and serialized again;
			// MaxReliableFragmentSize leaves 2000 bytes below MaxReliableSize for that wrapper.
			Packet_Single fragmentedPacketSingle = new Packet_Single(EP2PSend.k_EP2PSendReliable, fragmentedMessage);
			memoryStream.SetLength(0L);
			writer.Write(SerializationUtility.SerializeValue<Packet_Single>(fragmentedPacketSingle, DataFormat.Binary));

			// Sent with the original packet's send type, which is always reliable here;
			// ReadP2P_Channel_Game reassembles the slices.
			if (!SteamNetworking.SendP2PPacket(steamID, memoryStream.ToArray(), (uint)memoryStream.Length, packetSingle.SendType, (int)channel))
			{
				Debug.LogError("Failed to send fragmented message: " + packetSingle.message);
			}
		}
	}
	/// <summary>
	/// Serializes one packet and sends it; an invalid ID drops the message with no error, and send
	/// failures are logged only in the editor.
	/// </summary>
	public void SendP2P(CSteamID steamID, Packet_Single packetSingle, NetworkChannel channel)
	{
		if (steamID.IsValid() == false) return;

		MemoryStream memoryStream = new MemoryStream();
		BinaryWriter writer = new BinaryWriter(memoryStream);
		writer.Write(SerializationUtility.SerializeValue<Packet_Single>(packetSingle, DataFormat.Binary));

		long packetSize = memoryStream.Length;

		// Only reliable packets are fragmented; an unreliable packet above MaxUnreliableSize goes
		// straight to SendP2PPacket.
		if (packetSingle.SendType == EP2PSend.k_EP2PSendReliable && packetSize > MaxReliableSize)
		{
			SendP2PFragmented(memoryStream, steamID, packetSingle, channel);
		}
		else
		{
			if (!SteamNetworking.SendP2PPacket(steamID, memoryStream.ToArray(), (uint)memoryStream.Length, packetSingle.SendType, (int)channel))
			{
				if (Application.isEditor)
				{
					Debug.LogError("Failed to send message: " + packetSingle.message);
				}
			}
		}
		// Traffic counters read by CalculateBytes and the public statistics properties.
		totalBytesSent += memoryStream.Length;
		lastSecondBytes += memoryStream.Length;
		if (memoryStream.Length > maxBytePackage)
		{
			maxBytePackage = memoryStream.Length;
		}
	}

	/// <summary>
	/// Send a packet of multiple messages P2P
	/// </summary>
	public void SendP2P(CSteamID steamID, Packet_Multiple packet, NetworkChannel channel)
	{
		if (steamID.IsValid() == false) return;

		MemoryStream memoryStream = new MemoryStream();
		BinaryWriter writer = new BinaryWriter(memoryStream);

		writer.Write(SerializationUtility.SerializeValue<Packet_Multiple>(packet, DataFormat.Binary));

		// Oversized multi-message packets are split into several smaller packets of the same send
		// type, each under 1196 bytes for unreliable or 999996 bytes for reliable, rather than
		// fragmented.
		if (packet.SendType == EP2PSend.k_EP2PSendUnreliable && memoryStream.Length > MaxUnreliableSize)
		{
			SplitPackage(MaxUnreliableSize, memoryStream, steamID, packet, channel);
		}
		else if (packet.SendType == EP2PSend.k_EP2PSendReliable && memoryStream.Length > MaxReliableSize)
		{
			int maxSize = packet.SendType == EP2PSend.k_EP2PSendReliable ? MaxReliableSize : MaxUnreliableSize;
			SplitPackage(maxSize, memoryStream, steamID, packet, channel);
		}
		else
		{
			// The return value is not checked here, so a failed send of a packet within the limit
			// is not logged.
			SteamNetworking.SendP2PPacket(steamID, memoryStream.ToArray(), (uint)memoryStream.Length, packet.SendType, (int)channel);
		}
		totalBytesSent += memoryStream.Length;
		lastSecondBytes += memoryStream.Length;
		if (memoryStream.Length > maxBytePackage)
		{
			maxBytePackage = memoryStream.Length;
		}
	}

	/// <summary>
	/// Send a single message P2P
	/// </summary>
	public void SendP2P(CSteamID steamID, Message message, EP2PSend sendType, NetworkChannel channel)
	{
		// Wraps one message in a Packet_Single of the given send type.
		if (steamID.IsValid() == false) return;

		Packet_Single packetSingle = new Packet_Single(sendType);
		packetSingle.message = message;
		SendP2P(steamID, packetSingle, channel);
	}

	/// <summary>
	/// Send a list of messages P2P
	/// </summary>
	public void SendP2P(CSteamID steamID, List<Message> messages, EP2PSend sendType, NetworkChannel channel)
	{
		if (steamID.IsValid() == false) return;

		// A list with one message is sent as Packet_Single; longer lists become one
		// Packet_Multiple, which may be split further.
		if (messages.Count == 1)
		{
			SendP2P(steamID, messages[0], sendType, channel);
			return;
		}

		Packet_Multiple packetSingle = new Packet_Multiple(sendType);
		packetSingle.messages = messages.ToArray();
		SendP2P(steamID, packetSingle, channel);
	}

	/// <summary>
	/// Wraps the message in a one-item list, so a single recipient gets a Packet_Single.
	/// </summary>
	public void RPC(Message message, Target target, EP2PSend sendType, NetworkChannel channel)
	{
		List<Message> messages = new List<Message>();
		messages.Add(message);

		RPC(messages, target, sendType, channel);
	}

	/// <summary>
	/// Sends to each valid ID in remoteUsers, serializing separately per recipient; Target.All
	/// includes the local player's own ID, Target.Other skips it, and any other Target value sends
	/// nothing.
	/// </summary>
	public void RPC(List<Message> messages, Target target, EP2PSend sendType, NetworkChannel channel)
	{
		foreach (KeyValuePair<CSteamID, Network_Player> player in remoteUsers)
		{
			if (player.Key.IsValid())
			{
				if (target == Target.All)
				{
					SendP2P(player.Key, messages, sendType, channel);
				}
				else if (target == Target.Other && player.Key != LocalSteamID)
				{
					SendP2P(player.Key, messages, sendType, channel);
				}

			}
		}
	}

	/// <summary>
	/// Same recipient rules as the list overload, but sends the prepared packet as is, with its own
	/// send type.
	/// </summary>
	public void RPC(Packet_Multiple packetMulti, Target target, NetworkChannel channel)
	{
		foreach (KeyValuePair<CSteamID, Network_Player> player in remoteUsers)
		{
			if (player.Key.IsValid())
			{
				if (target == Target.All)
				{
					SendP2P(player.Key, packetMulti, channel);
				}
				else if (target == Target.Other && player.Key != LocalSteamID)
				{
					SendP2P(player.Key, packetMulti, channel);
				}

			}
		}
	}

	/// <summary>
	/// As RPC, but also skips excludeID, typically the player a message came from so it is not
	/// echoed back.
	/// </summary>
	public void RPCExclude(Packet_Multiple packetMulti, Target target, CSteamID excludeID, NetworkChannel channel)
	{
		foreach (KeyValuePair<CSteamID, Network_Player> player in remoteUsers)
		{
			if (player.Key.IsValid())
			{
				if (target == Target.All)
				{
					if (player.Key != excludeID)
						SendP2P(player.Key, packetMulti, channel);
				}
				else if (target == Target.Other && player.Key != excludeID && player.Key != LocalSteamID)
				{
					SendP2P(player.Key, packetMulti, channel);
				}
			}
		}
	}

	/// <summary>
	/// Single-message form of RPCExclude; each recipient gets a new Packet_Single with the given
	/// send type.
	/// </summary>
	public void RPCExclude(Message message, Target target, CSteamID excludeID, EP2PSend sendType, NetworkChannel channel)
	{
		foreach (KeyValuePair<CSteamID, Network_Player> player in remoteUsers)
		{
			if (player.Key.IsValid())
			{
				if (target == Target.All)
				{
					if (player.Key != excludeID)
						SendP2P(player.Key, new Packet_Single(sendType, message), channel);
				}
				else if (target == Target.Other && player.Key != excludeID && player.Key != LocalSteamID)
				{
					SendP2P(player.Key, new Packet_Single(sendType, message), channel);
				}
			}
		}
	}
	#endregion

	#region Reading P2P Packages
	/// <summary>
	/// Handles the join handshake, world requests, joins and disconnect notices on the session
	/// channel. The if rather than a loop reads one packet per Update, and a packet that fails the
	/// sender filter is dropped without a reply.
	/// </summary>
	private void ReadP2P_Channel_Connecting()
	{
		uint packetSize;
		byte[] receivedBytes;
		uint bytesRead;
		CSteamID remoteID;
		if (SteamNetworking.IsP2PPacketAvailable(out packetSize, (int)NetworkChannel.Channel_Session))
		{
			receivedBytes = new byte[packetSize];
			if (SteamNetworking.ReadP2PPacket(receivedBytes, packetSize, out bytesRead, out remoteID, (int)NetworkChannel.Channel_Session))
			{
				// If host dont process any connecting requests from people who is not allowed to join
				if (IsHost)
				{
					// A host reads nothing from senders its auth setting rejects: with ALLOW_NONE
					// every request is ignored, with ALLOW_FRIENDS only Steam friends get through.
					if (CanUserJoinFriendCheck(remoteID) != InitiateResult.Success)
					{
						return;
					}
				}
				else if (IsConnectedToHost == false)
				{
					// If it is not my connection request that they are responding to, return
					if (awaitingConnectionResponseUser.IsValid() == false || awaitingConnectionResponseUser != remoteID)
					{
						return;
					}
				}
				else
				{
					// If it is a connection requets from other users, ignore them as we are connected (second safety precaution)
					if (IsUserWhitelisted(remoteID) == false)
					{
						return;
					}
				}

				// A Packet_Single is turned into a one-message Packet_Multiple so both shapes go
				// through the same loop.
				Packet packet = SerializationUtility.DeserializeValue<Packet>(receivedBytes, DataFormat.Binary, packetContext);
				Packet_Single deSerializePacketSingle = null;
				Packet_Multiple deserializePacketMulti = null;
				if (packet.PacketType == PacketType.Single)
				{
					deSerializePacketSingle = packet as Packet_Single;

					deserializePacketMulti = new Packet_Multiple(deSerializePacketSingle.SendType);
					deserializePacketMulti.messages = new Message[] { deSerializePacketSingle.message };
				}
				else
				{
					deserializePacketMulti = packet as Packet_Multiple;
				}
				foreach (Message message in deserializePacketMulti.messages)
				{
					switch (message.Type)
					{
						#region Initiate Session
						// Host side: the request is checked and answered in OnSessionRequest; a
						// client ignores it there because OnSessionRequest acts only for a host.
						case Messages.InitiateSession:
							Message_InitiateConnection initiateMessage = message as Message_InitiateConnection;

							// Handling of our own send connection request
							OnSessionRequest(remoteID, initiateMessage.appBuildID, initiateMessage.password);
							break;
						// Sent by the host's OnP2PSessionRequest when Steam reports a new session;
						// the client answers with a fresh InitiateSession carrying its build ID
						// and GameManager.Password.
						case Messages.RequestNewInitiate:
							if (IsHost) continue;
							SendP2P(remoteID,
									new Message_InitiateConnection
									(Messages.InitiateSession,
										Settings.AppBuildID,
										GameManager.Password),
									EP2PSend.k_EP2PSendReliable,
									NetworkChannel.Channel_Session);
							break;
						#endregion
						case Messages.InitiateResult:
							Message_InitiateConnectionResult initiateMessageResult = message as Message_InitiateConnectionResult;
							// Once connected, this return drops the rest of the packet too, not
							// only this message.
							if (connectedToHost)
							{
								//ignore this message as we are already connected
								return;
							}

							Helper.LogBuild($"Dravelin_Network: InitiateResult recieved = {initiateMessageResult.result}");
							OnJoinResult?.Invoke(remoteID, initiateMessageResult.result);

							// Handling of our own send connection request
							if (awaitingConnectionResponseUser.IsValid() == true && awaitingConnectionResponseUser == remoteID)
							{
								// On Success the client marks itself connected, stores the host,
								// mirrors the host's presence, takes over its game mode, loads the
								// game scene and whitelists the host; OnSceneLoaded then requests
								// the world.
								if (IsConnectedToHost == false && initiateMessageResult.result == InitiateResult.Success)
								{
									Helper.LogBuild($"Dravelin_Network: Connecting to host {SteamFriends.GetFriendPersonaName(remoteID)}");
									connectedToHost = true;
									hostID = remoteID;

									#region UpdateRichPresence
									// Copies the ":PW" marker from the host's own connect value,
									// so friends joining through this client are asked for a
									// password too.
									if (SteamFriends.GetFriendRichPresence(hostID, PresenceKeyConnect).Contains("PW"))
									{
										SteamFriends.SetRichPresence(PresenceKeyConnect, CONNECT + HostID + ":PW");
									}
									else
									{
										SteamFriends.SetRichPresence(PresenceKeyConnect, CONNECT + HostID);
									}
									SteamFriends.SetRichPresence(PresenceKeyStatus, Raft_Network.STATUS_RemoteClient);
									#endregion
									SteamNetworking.AcceptP2PSessionWithUser(remoteID);
									GameModeValueManager.SelectCurrentGameMode(initiateMessageResult.gameMode);
									LoadScene(GameSceneName);
									whitelistedUsers.AddUniqueOnly(remoteID);
								}
								else if (
										initiateMessageResult.result != InitiateResult.Fail_AlreadyConnecting
										&& initiateMessageResult.result != InitiateResult.Fail_AlreadyOnServer
										&& initiateMessageResult.result != InitiateResult.Success
									)
								{
									// Other failures close the session; Fail_AlreadyConnecting and
									// Fail_AlreadyOnServer keep it open because an earlier attempt
									// may still be in use.
									SteamNetworking.CloseP2PSessionWithUser(remoteID);
								}

								// Cleared for every result from the awaited host, so a failed
								// attempt lets TryToJoinGame run again.
								awaitingConnectionResponseUser.Clear();
							}
							else
							{
								// A result from a host we did not ask closes that session.
								SteamNetworking.CloseP2PSessionWithUser(remoteID);
							}
							break;
						// Only a host answers, and only to whitelisted IDs; the world goes out
						// reliably on the game channel, split when too large.
						case Messages.RequestWorld:
							//only the host sends the world
							if (IsHost == false) continue;
							if (IsUserWhitelisted(remoteID) == false) continue;
							List<Message> world = GetWorld();
							SendP2P(remoteID, world, EP2PSend.k_EP2PSendReliable, NetworkChannel.Channel_Game);
							break;
						// Host side: accepted only while the game scene is active;
						// OnIncommingConnection spawns the player for the sender.
						case Messages.PlayerJoined:
							Message_PlayerJoined playerJoinedMessage = message as Message_PlayerJoined;

							if (IsHost == false) continue;
							if (SceneManager.GetActiveScene().name != GameSceneName) continue;

							OnIncommingConnection(remoteID, playerJoinedMessage.characterSettings);
							break;
						// A host acts only when the notice names its own sender, so one client
						// cannot disconnect another, and then relays it to every other player
						// before handling it locally.
						case Messages.Disconnect_Notify:
							Message_DisconnectNotify dcMessage = message as Message_DisconnectNotify;
							if (IsHost && dcMessage.GetCSteamID() != remoteID) continue;
							if (IsHost)
							{
								RPC(dcMessage, Target.Other, EP2PSend.k_EP2PSendReliable, NetworkChannel.Channel_Session);
							}
							OnDisconnect(dcMessage.GetCSteamID(), dcMessage.disconnectReason, dcMessage.saveGame);
							break;
						default:
							break;
					}
				}
			}
		}
	}


	/// <summary>
	/// Drains every queued game-channel packet, handles session-level messages itself and passes
	/// the full message list to NetworkUpdateManager.Deserialize. A packet from a non-whitelisted
	/// sender ends the drain for this frame through return, so packets still queued wait for the
	/// next Update.
	/// </summary>
	private void ReadP2P_Channel_Game()
	{
		uint packetSize;
		byte[] receivedBytes;
		uint bytesRead;
		CSteamID remoteID;

		while (SteamNetworking.IsP2PPacketAvailable(out packetSize, (int)NetworkChannel.Channel_Game))
		{
			receivedBytes = new byte[packetSize];
			if (SteamNetworking.ReadP2PPacket(receivedBytes, packetSize, out bytesRead, out remoteID, (int)NetworkChannel.Channel_Game))
			{
				// We must check for users who are added to the whitelist 
				// which means we are still loading the scene or only we dont send game messages
				// to those users yet
				if (IsUserWhitelisted(remoteID) == false) return;

				Packet packet = SerializationUtility.DeserializeValue<Packet>(receivedBytes, DataFormat.Binary, packetContext);
				Packet_Single deSerializePacketSingle = null;
				Packet_Multiple deserializePacketMulti = null;
				if (packet.PacketType == PacketType.Single)
				{
					deSerializePacketSingle = packet as Packet_Single;
					// A fragment is stored; null comes back until its final slice arrives, then
					// the reassembled packet replaces it.
					if (deSerializePacketSingle.message.Type == Messages.FragmentedPacket)
					{
						deSerializePacketSingle = DeserializeFragmentedPacket(deSerializePacketSingle.message as Raft_Network.Message_FragmentedPacket);
						// Moves on to the next queued packet while fragments are still missing.
						if (deSerializePacketSingle == null) continue;
					}
					deserializePacketMulti = new Packet_Multiple(deSerializePacketSingle.SendType);
					deserializePacketMulti.messages = new Message[] { deSerializePacketSingle.message };
				}
				else
				{
					deserializePacketMulti = packet as Packet_Multiple;
				}

				// Set when this packet carries WorldReceived, the last message GetWorld appends.
				bool worldHasBeenRecieved = false;
				List<Message> onlyValidMessages = deserializePacketMulti.messages.ToList();
				for (int i = 0; i < onlyValidMessages.Count; i++)
				{
					Message message = onlyValidMessages[i];
					// GetWorld inserts null for each manager-create message it did not find, and
					// these are skipped here.
					if (message == null) continue;
					switch (message.Type)
					{
						#region Saving system messages
						// Host side: the client's Ping is turned into a Pong in place and echoed
						// with its original timeSent.
						case Messages.Ping:
							if (IsHost == false) continue;
							Message_PingPong pingPongMessage = message as Message_PingPong;
							pingPongMessage.Type = Messages.Pong;
							SendP2P(remoteID, pingPongMessage, EP2PSend.k_EP2PSendReliable, NetworkChannel.Channel_Game);
							break;
						// Example: timeSent 10.00 and Time.time 10.08 give ping 0.08, shown as 80
						// ms.
						case Messages.Pong:
							Message_PingPong pongMessage = message as Message_PingPong;
							ping = Time.time - pongMessage.timeSent;
							break;
						case Messages.WorldReceived:
							worldHasBeenRecieved = true;
							break;
						// First message of every world: sets the world Guid, friendly fire and,
						// when a trading post UI exists, the trader reputation.
						case Messages.WorldGuid:
							Message_WorldInfo worldGuid = message as Message_WorldInfo;
							SaveAndLoad.WorldGuid = new Guid(worldGuid.worldGuid);
							GameManager.FriendlyFire = worldGuid.friendlyFire;
							TradingPostUI trader = ComponentManager<TradingPostUI>.Value;
							if (trader != null)
								trader.CurrentReputation = worldGuid.traderReputation;

							break;
						// Each peer saves locally; a host also passes the request on to every
						// other player but the sender.
						case Messages.Save:
							SaveAndLoad saveManager = ComponentManager<SaveAndLoad>.Value;
							if (saveManager != null)
							{
								saveManager.SaveGame(false);
								if (IsHost)
								{
									RPCExclude(message, Target.Other, remoteID, EP2PSend.k_EP2PSendReliable, NetworkChannel.Channel_Game);
								}
							}
							break;
						#endregion
						// Client side: spawns a remote player with the state the host sent; a host
						// ignores it.
						case Messages.CreatePlayer:
							if (IsHost == true) continue;
							Message_Player_Create createPlayerMessage = message as Message_Player_Create;
							AddPlayer(createPlayerMessage);
							break;
						// These cases find the local scene object and give it the host's object
						// and behaviour indexes before registering it with NetworkUpdateManager,
						// so later messages addressed to those indexes reach it.
						case Messages.CreateHostNetwork:
							Message_NetworkBehaviour createMessageNetwork = message as Message_NetworkBehaviour;
							Network_Host networkHost = FindObjectOfType<Network_Host>();
							networkHost.BehaviourIndex = createMessageNetwork.BehaviourIndex;
							networkHost.ObjectIndex = createMessageNetwork.ObjectIndex;
							NetworkUpdateManager.AddBehaviour(networkHost);
							break;
						case Messages.CreateNetworkIDManager:
							Message_NetworkBehaviour networkIDManager = message as Message_NetworkBehaviour;
							NetworkIDManager temp1 = FindObjectOfType<NetworkIDManager>();
							temp1.BehaviourIndex = networkIDManager.BehaviourIndex;
							temp1.ObjectIndex = networkIDManager.ObjectIndex;
							NetworkUpdateManager.AddBehaviour(temp1);
							break;
						case Messages.ObjectSpawner_Create:
							Message_NetworkBehaviour objectSpawnerManager = message as Message_NetworkBehaviour;
							ObjectSpawnerManager temp = FindObjectOfType<ObjectSpawnerManager>();
							temp.BehaviourIndex = objectSpawnerManager.BehaviourIndex;
							temp.ObjectIndex = objectSpawnerManager.ObjectIndex;
							NetworkUpdateManager.AddBehaviour(temp);
							break;
						case Messages.CreateBedManager:
							Message_NetworkBehaviour create = message as Message_NetworkBehaviour;
							BedManager bedManager = FindObjectOfType<BedManager>();
							bedManager.BehaviourIndex = create.BehaviourIndex;
							bedManager.ObjectIndex = create.ObjectIndex;
							NetworkUpdateManager.AddBehaviour(bedManager);
							break;
						case Messages.CreateNetworkPickupManager:
							Message_PickupManager_Create pickinupCreate = message as Message_PickupManager_Create;
							PickupObjectManager temp2 = FindObjectOfType<PickupObjectManager>();
							temp2.BehaviourIndex = pickinupCreate.BehaviourIndex;
							temp2.ObjectIndex = pickinupCreate.ObjectIndex;
							NetworkUpdateManager.AddBehaviour(temp2);
							break;
						case Messages.Create_Chat_Manager:
							Message_NetworkBehaviour chatManagerCreate = message as Message_NetworkBehaviour;
							ChatManager chatManager = FindObjectOfType<ChatManager>();
							chatManager.BehaviourIndex = chatManagerCreate.BehaviourIndex;
							chatManager.ObjectIndex = chatManagerCreate.ObjectIndex;
							NetworkUpdateManager.AddBehaviour(chatManager);
							break;
					}
				}
				// All messages, the ones handled above included, still go to
				// NetworkUpdateManager.Deserialize.
				deserializePacketMulti.messages = onlyValidMessages.ToArray();
				NetworkUpdateManager.Deserialize(deserializePacketMulti, remoteID);

				// On a client the world counts as received once its WorldReceived marker arrives;
				// worldLoadedCoroutine keeps WorldHasBeenLoaded from starting twice.
				if (
						IsHost == false 
						&& worldHasBeenRecieved == true
						&& worldLoadedCoroutine == null
					)
				{
					worldLoadedCoroutine = StartCoroutine(WorldHasBeenLoaded());
				}
			}
		}
	}
	#endregion

	/// <summary>
	/// Checks membership of whitelistedUsers; game-channel reads and some session reads depend on
	/// this.
	/// </summary>
	private bool IsUserWhitelisted(CSteamID steamID)
	{
		if (whitelistedUsers == null) return false;
		return whitelistedUsers.Contains(steamID);
	}
	/// <summary>
	/// Buffers each slice; when the final slice comes in, all slices with its packetID are
	/// concatenated in packetIndex order, removed from the buffer and deserialized as one
	/// Packet_Single. Slices of other packets stay buffered.
	/// </summary>
	private Packet_Single DeserializeFragmentedPacket(Message_FragmentedPacket fragment)
	{
		savedFragmentedPackets.Add(fragment);
		if (fragment.finalFragmentPacket == true)
		{
			var sorted = savedFragmentedPackets.Where(x => x.packetID == fragment.packetID).OrderBy(x => x.packetIndex).ToList();
			List<byte> byteList = new List<byte>();
			foreach (var sort in sorted)
			{
				byteList.AddRange(sort.packetData);
				savedFragmentedPackets.Remove(sort);
			}
			return SerializationUtility.DeserializeValue<Packet_Single>(byteList.ToArray(), DataFormat.Binary, packetContext);
		}
		return null;
	}

	/// <summary>
	/// Starts hosting with the given auth setting and password, whitelists the local ID and loads
	/// the game scene, where OnSceneLoaded adds the host's own player.
	/// </summary>
	public void HostGame(RequestJoinAuthSetting joinAuthSetting, string password)
	{
		if (settings == null) settings = ComponentManager<Settings>.Value;

		CurrentRequestJoinAuthSetting = joinAuthSetting;

		// A password is kept only when non-empty and joining is allowed; e.g. ALLOW_NONE with
		// "abc" stores an empty password.
		if (string.IsNullOrEmpty(password) == false
			&& joinAuthSetting != RequestJoinAuthSetting.ALLOW_NONE)
		{
			GameManager.Password = password;
		}
		else
		{
			GameManager.Password = string.Empty;
		}

		// The auth setting and password above are applied before this check, so they change even
		// when the call returns here.
		if (IsConnectedToHost == true)
		{
			Helper.LogBuild("Can't host a game, you are already a host");
			return;
		}
		isHost = true;
		connectedToHost = true;
		hostID = LocalSteamID;
		gameManagerStartCalled = false;
		worldLoadedCoroutine = null;
		whitelistedUsers.AddUniqueOnly(LocalSteamID);

		// Skipped when the game scene was the start scene; OnEnable's HostGame call relies on
		// this.
		if (startScene.name != GameSceneName)
		{
			LoadScene(GameSceneName);
		}
	}
	/// <summary>
	/// Sends InitiateSession to hostID on the session channel; the rest of the join runs in
	/// ReadP2P_Channel_Connecting once the host replies.
	/// </summary>
	public void TryToJoinGame(CSteamID hostID, string password)
	{
		if (IsConnectedToHost == true)
		{
			Helper.LogBuild("Can't join game, you are already connected to a host");
			return;
		}

		// Only one request may be pending at a time; a second call is ignored until a result
		// arrives or CancelTryingToConnect runs.
		if (awaitingConnectionResponseUser.IsValid() == true) return;

		// hostID is set before any reply so CancelTryingToConnect can close the session; it counts
		// as connected only after a Success result.
		this.hostID = hostID;
		awaitingConnectionResponseUser = hostID;
		isHost = false;
		gameManagerStartCalled = false;
		worldLoadedCoroutine = null;
		Helper.LogBuild("Sending request to join " + SteamFriends.GetFriendPersonaName(hostID) + "'s game");

		SendP2P(
				hostID,
				new Message_InitiateConnection(
					Messages.InitiateSession,
					Settings.AppBuildID,
					password),
				   EP2PSend.k_EP2PSendReliable,
				   NetworkChannel.Channel_Session);
	}

	/// <summary>
	/// Beware that the function isnt synchronous, you may call something expecting it to already been destroyed and executed, but
	/// the method hasnt been done yet. The only real effect is leaving the game, and creating a disconnect message
	/// </summary>
	public void LeaveGame(DisconnectReason reason, SceneName sceneName, bool saveGame, bool force = false)
	{
		// Without force, calling this while not connected does nothing.
		if (IsConnectedToHost == false && force == false)
		{
			return;
		}

		// Either saves the game or, without a save, still stores Steam stats.
		if (saveGame)
		{
			ComponentManager<SaveAndLoad>.Value.SaveGame(false);
		}
		else
		{
			SteamUserStats.StoreStats();
		}

		// Notify the others that we are disconnecting
		if (reason == DisconnectReason.SelfDisconnected)
		{
			//if we are not a host
			if (IsHost == false)
			{
				// A client tells only the host, with saveGame true; the host checks the sender and
				// relays the notice to the others.
				Message_DisconnectNotify hostMessage = new Message_DisconnectNotify(
						Messages.Disconnect_Notify,
						LocalSteamID,
						reason,
						true);
				//Send it to the host and let him send it to all other clients
				SendP2P(HostID, hostMessage, EP2PSend.k_EP2PSendReliable, NetworkChannel.Channel_Session);
			}
			else
			{
				//Send it directly to all
				Message_DisconnectNotify clientMessage = new Message_DisconnectNotify(
						Messages.Disconnect_Notify,
						LocalSteamID,
						reason,
						saveGame);
				// A host tells every other player directly, passing its own saveGame flag on.
				RPC(clientMessage, Target.Other, EP2PSend.k_EP2PSendReliable, NetworkChannel.Channel_Session);
			}
		}


		// Broadcasting LeaveGame runs the reset in OnSceneEvent; sessions are closed by Disconnect
		// 0.1 s later, after the notice has been handed to SendP2P.
		GameManager.IsLeavingGame = true;
		Helper.BroadCastToScene(SceneEvent.LeaveGame);
		StartCoroutine(Disconnect(reason, sceneName, 0.1f));
	}

	/// <summary>
	/// Does something only while a request is pending: closes the session with the requested host
	/// and clears both IDs so TryToJoinGame can run again.
	/// </summary>
	public void CancelTryingToConnect()
	{
		if (awaitingConnectionResponseUser.IsValid() == true)
		{
			SteamNetworking.CloseP2PSessionWithUser(HostID);
			awaitingConnectionResponseUser.Clear();
			hostID.Clear();
		}
	}

	#region Network Player
	/// <summary>
	/// Linear search by reference; an unknown player gives CSteamID 0, which SendP2P ignores as
	/// invalid.
	/// </summary>
	public CSteamID GetIDFromPlayer(Network_Player player)
	{
		foreach (var user in remoteUsers)
		{
			if (user.Value == player)
			{
				return user.Key;
			}
		}
		return new CSteamID(0UL);
	}
	/// <summary>
	/// Returns the first player whose name contains the text, case-sensitive, in dictionary order;
	/// e.g. "Al" matches "Alex".
	/// </summary>
	public Network_Player GetPlayerFromName(string name)
	{
		foreach (var user in remoteUsers.Values)
		{
			if (user.characterSettings.Name.Contains(name))
			{
				return user;
			}
		}
		return null;
	}

	/// <summary>
	/// Null for an invalid ID or one not in the session.
	/// </summary>
	public Network_Player GetPlayerFromID(CSteamID id)
	{
		if (id.IsValid())
		{
			if (remoteUsers.ContainsKey(id))
			{
				return remoteUsers[id];
			}
			return null;
		}
		return null;
	}

	/// <summary>
	/// Get a random player in the current session, if user count is 0 returns null
	/// </summary>
	public Network_Player GetRandomPlayer()
	{
		if (remoteUsers == null || remoteUsers.Count == 0)
		{
			return null;
		}
		// Random.Range with ints excludes the upper bound, so the index is 0 to Count-1.
		int randomPlayerIndex = UnityEngine.Random.Range(0, remoteUsers.Count);
		return remoteUsers.ElementAt(randomPlayerIndex).Value;
	}

	/// <summary>
	/// Returns the cached local player when set, otherwise the first entry flagged IsLocalPlayer,
	/// caching it; null whenever remoteUsers is empty.
	/// </summary>
	public Network_Player GetLocalPlayer()
	{
		if (remoteUsers == null || remoteUsers.Count == 0)
		{
			return null;
		}

		if (localPlayer != null)
		{
			return localPlayer;
		}

		foreach (var user in remoteUsers)
		{
			if (user.Value.IsLocalPlayer == true)
			{
				localPlayer = user.Value;
				return localPlayer;
			}
		}
		return null;
	}
	#endregion

	#region Network Connect
	/// <summary>
	/// Host-side join checks, in order: hosting, matching build, password, game scene loaded, not
	/// already in the game, not already connecting. Example: a client on another build gets
	/// Fail_MissmatchAppBuildID even with the right password.
	/// </summary>
	private InitiateResult CanUserJoinMe(CSteamID remoteID, int appBuildID, string password)
	{
		if (IsHost == false)
		{
			return InitiateResult.Fail_NotHost;
		}

		if (appBuildID != Settings.AppBuildID)
		{
			return InitiateResult.Fail_MissmatchAppBuildID;
		}

		if (GameManager.HasPassword && password != GameManager.Password)
		{
			return InitiateResult.Fail_WrongPassword;
		}


		// A host whose game scene is still loading answers Fail_TimeOut.
		if (LoadSceneManager.IsGameSceneLoaded == false)
		{
			return InitiateResult.Fail_TimeOut;
		}

		if (CanUserJoinFriendCheck(remoteID) == InitiateResult.Success && GameManager.HasPassword && password != GameManager.Password)
		{
			return InitiateResult.Fail_WrongPassword;
		}

		// An ID already in remoteUsers, or one still connecting, is refused; OnSessionRequest may
		// turn these results into Success for IDs Cheat.IsUserDev accepts.
		if (remoteUsers.ContainsKey(remoteID) == true)
		{
			return InitiateResult.Fail_AlreadyOnServer;
		}
		if (connectingUsers.Contains(remoteID) == true)
		{
			return InitiateResult.Fail_AlreadyConnecting;
		}

		return InitiateResult.Success;
	}
	#endregion


	#region Scene Manager
	/// <summary>
	/// Runs on every scene load: the menu frees the cursor; the game scene finds the bed respawn
	/// point, then the host adds itself and starts WorldHasBeenLoaded while a client asks for the
	/// world.
	/// </summary>
	private void OnSceneLoaded(Scene scene, LoadSceneMode sceneMode)
	{
		if (settings == null) settings = ComponentManager<Settings>.Value;

		if (scene.name == MenuSceneName)
		{
			InMenuScene = true;
			Helper.SetCursorVisibleAndLockState(true, CursorLockMode.None);
		}
		else if (scene.name == GameSceneName)
		{
			bedRespawnPoint = GameObject.FindWithTag("RespawnPointBed");
			InMenuScene = false;
			if (IsHost == true)
			{
				// We are offline so we add our self
				Helper.LogBuild("Dravelin_Network: GameScene loaded as host... Initiating connection to self");
				OnIncommingConnection(LocalSteamID, settings.Current.character);
				worldLoadedCoroutine = StartCoroutine(WorldHasBeenLoaded());
			}
			else
			{
				StartCoroutine(RequestWorldAsClient());
			}
		}
	}
	#endregion

	/// <summary>
	/// ALLOW_NONE refuses everyone, ALLOW_FRIENDS requires a Steam friend relationship, ALLOW_ALL
	/// accepts anyone, and ALLOW_FRIENDS_OF_FRIENDS falls through to Success.
	/// </summary>
	private InitiateResult CanUserJoinFriendCheck(CSteamID remoteID)
	{
		switch (CurrentRequestJoinAuthSetting)
		{
			case RequestJoinAuthSetting.ALLOW_NONE:
				return InitiateResult.Fail_AllowNoFriends;
			case RequestJoinAuthSetting.ALLOW_FRIENDS:
				if (SteamFriends.GetFriendRelationship(remoteID) != EFriendRelationship.k_EFriendRelationshipFriend)
				{
					return InitiateResult.Fail_NotFriendWithHost;
				}
				break;
			case RequestJoinAuthSetting.ALLOW_ALL:
				return InitiateResult.Success;
			//not used
			case RequestJoinAuthSetting.ALLOW_FRIENDS_OF_FRIENDS:
				break;
		}
		return InitiateResult.Success;
	}

	#region Client - Server - Sending
	/// <summary>
	/// Waits until all landmarks are loaded, then sends PlayerJoined and RequestWorld in one
	/// reliable packet on the session channel; PlayerJoined comes first, so the host spawns this
	/// player before building the world.
	/// </summary>
	public IEnumerator RequestWorldAsClient()
	{
		while (IsAllLandmarksLoaded == false)
		{
			yield return null;
		}

		WorldHasBeenRecieved = false;

		Packet_Multiple packetMulti = new Packet_Multiple(EP2PSend.k_EP2PSendReliable);
		packetMulti.messages = new Message[2];

		packetMulti.messages[0] = new Message_PlayerJoined(Messages.PlayerJoined, settings.Current.character);
		packetMulti.messages[1] = new Message(Messages.RequestWorld);
		SendP2P(
				   hostID,
				   packetMulti,
				   NetworkChannel.Channel_Session);

		Helper.LogBuild("Dravelin_Network: GameScene loaded as client... Requesting world");
	}

	/// <summary>
	/// Shared by host and client: waits for GameManager Start and the landmark scenes, broadcasts
	/// JoinGame, raises OnWorldReceived, sets the received flag, waits 0.25 s and raises
	/// OnWorldReceivedLate.
	/// </summary>
	public IEnumerator WorldHasBeenLoaded()
	{
		Helper.LogBuild($"World has been loaded");
		while (gameManagerStartCalled == false)
		{
			yield return null;
		}

		Helper.LogBuild("Waiting for landmark scenes to load");
		while (IsAllLandmarksLoaded == false)
		{
			yield return null;
		}

		Helper.LogBuild("Landmark scenes has been loaded");
		Helper.LogBuild("Calling SceneEvent.JoinGame");
		GameManager.IsLeavingGame = false;
		Helper.BroadCastToScene(SceneEvent.JoinGame);

		Helper.LogBuild("Calling OnWorldReceivedEvent");
		OnWorldReceived?.Invoke();
		WorldHasBeenRecieved = true;

		Helper.LogBuild("Waiting 0.25 seconds to call OnWorldReceivedLateEvent");
		yield return new WaitForSeconds(0.25f);

		Helper.LogBuild("Calling OnWorldReceivedLateEvent");
		OnWorldReceivedLate?.Invoke();

		// Only a host that accepts joins advertises itself; the ":PW" suffix tells
		// HandleConnectArgument to open the password box on the joining side.
		if (IsHost == true && CurrentRequestJoinAuthSetting != RequestJoinAuthSetting.ALLOW_NONE)
		{
			if (GameManager.HasPassword)
			{
				SteamFriends.SetRichPresence(PresenceKeyStatus, Raft_Network.STATUS_Hosting_Password);
				SteamFriends.SetRichPresence(PresenceKeyConnect, Raft_Network.CONNECT + LocalSteamID + ":PW");
			}
			else
			{
				SteamFriends.SetRichPresence(PresenceKeyStatus, Raft_Network.STATUS_Hosting);
				SteamFriends.SetRichPresence(PresenceKeyConnect, Raft_Network.CONNECT + LocalSteamID);
			}
		}
	}
	/// <summary>
	/// Collects the create messages of every networked behaviour and orders them so managers exist
	/// before the messages that use them: world info, players, blocks, managers, AI behaviours,
	/// host network, landmarks, ID manager, then all other messages, then WorldReceived.
	/// </summary>
	private System.Collections.Generic.List<Message> GetWorld()
	{
		List<Message> messages = new List<Message>();
		List<Message> createPlayerMessage = new List<Message>();
		List<Message> createAINetworkBehaviourMessage = new List<Message>();

		Message objectSpawnerCreate = null;
		Message blockManagerCreate_End = null;
		List<Message> blockManagerCreateMsgs = new List<Message>();
		Message plantManagerCreate = null;
		Message storageManagerCreate = null;
		Message playerNetworkManagerCreate = null;
		Message chatManagerCreate = null;
		Message networkIDManagerCreate = null;
		Message worldManager_CreateLandmarks = null;
		Message createHostNetwork = null;
		foreach (var behaviour in NetworkUpdateManager.NetworkedBehaviours)
		{
			MonoBehaviour_Network networkBehaviour = behaviour.Value;
			// Clean empties the stack before Serialize_Create fills it and again after the
			// messages are copied out.
			networkBehaviour.Clean();
			networkBehaviour.Serialize_Create();

			if (networkBehaviour.MessagesStack.Count != 0)
			{
				for (int i = 0; i < networkBehaviour.MessagesStack.Count; i++)
				{
					Message message = networkBehaviour.MessagesStack[i];

					if (message.Type == Messages.CreatePlayer)
					{
						// Insert(0) puts each later player before earlier ones, so players come
						// out in reverse discovery order.
						createPlayerMessage.Insert(0, message);
					}
					else if (message.Type == Messages.ObjectSpawner_Create)
					{
						objectSpawnerCreate = message;
					}
					else if (message.Type == Messages.BlockCreator_CreateEndMessage)
					{
						blockManagerCreate_End = message;
					}
					else if (message.Type == Messages.BlockCreator_Create)
					{
						blockManagerCreateMsgs.Add(message);
					}
					else if (message.Type == Messages.PlantManagerCreate)
					{
						plantManagerCreate = message;
					}
					else if (message.Type == Messages.StorageManager_Create)
					{
						storageManagerCreate = message;
					}
					else if (message.Type == Messages.PlayerNetworkManager_Create)
					{
						playerNetworkManagerCreate = message;
					}
					else if (message.Type == Messages.Create_Chat_Manager)
					{
						chatManagerCreate = message;
					}
					else if (message.Type == Messages.CreateNetworkIDManager)
					{
						networkIDManagerCreate = message;
					}
					else if (message.Type == Messages.CreateAINetworkBehaviour)
					{
						createAINetworkBehaviourMessage.Add(message);
					}
					else if (message.Type == Messages.WorldManager_CreateLandmarks)
					{
						worldManager_CreateLandmarks = message;
					}
					else if (message.Type == Messages.CreateHostNetwork)
					{
						createHostNetwork = message;
					}
					else
					{
						messages.Add(message);
					}
				}
				networkBehaviour.Clean();
			}
		}

		// Each Insert(0) goes before the previous one, so the final order is the reverse of these
		// lines; an absent create message is inserted as null.
		messages.Insert(0, networkIDManagerCreate);
		messages.Insert(0, worldManager_CreateLandmarks);
		messages.Insert(0, createHostNetwork);
		messages.InsertRange(0, createAINetworkBehaviourMessage);
		messages.Insert(0, chatManagerCreate);
		messages.Insert(0, playerNetworkManagerCreate);
		messages.Insert(0, storageManagerCreate);
		messages.Insert(0, plantManagerCreate);
		messages.Insert(0, objectSpawnerCreate);
		messages.Insert(0, blockManagerCreate_End);
		messages.InsertRange(0, blockManagerCreateMsgs);
		messages.InsertRange(0, createPlayerMessage);
		messages.Insert(0, new Message_WorldInfo(Messages.WorldGuid, SaveAndLoad.WorldGuid));
		// The client starts WorldHasBeenLoaded on seeing this marker, so it must stay last.
		messages.Add(new Message(Messages.WorldReceived));

		return messages;
	}
	#endregion

	/// <summary>
	/// Without a LoadSceneManager, Unity's single-scene load is used; with one, only the game and
	/// menu scene names load and any other name does nothing.
	/// </summary>
	void LoadScene(string sceneName)
	{
		if (loadSceneManager == null)
		{
			SceneManager.LoadScene(sceneName, LoadSceneMode.Single);
		}
		else
		{
			if (sceneName.Equals(GameSceneName))
			{
				loadSceneManager.LoadScene(sceneName, false);
			}
			else if (sceneName.Equals(MenuSceneName))
			{
				loadSceneManager.LoadScene(sceneName, false);
			}
		}
	}

	#region Event Handling
	/// <summary>
	/// Joins all arguments without separators, removes spaces, lowercases and splits on '-'.
	/// Example: "-width", "1920", "-fullscreen", "1" becomes "width1920" and "fullscreen1", giving
	/// width 1920 and fullscreen 1; connect arguments are handled separately first.
	/// </summary>
	private void HandleCommandArgs()
	{
		string[] args = Environment.GetCommandLineArgs();
		string fullArgument = string.Empty;
		if (args == null) return;
		for (int i = 0; i < args.Length; i++)
		{
			string arg = args[i];
			fullArgument += arg;
			if (arg.Contains(CONNECT))
			{
				HandleConnectArgument(arg);
			}
		}

		foreach (var arg in fullArgument.Replace(" ", "").ToLower().Split('-'))
		{
			if (string.IsNullOrEmpty(arg) == false)
			{
				if (arg.StartsWith("width", StringComparison.OrdinalIgnoreCase))
				{
					GraphicsSettingsBox.OverrideScreenWidth = ParseIntStartsWith(arg, "width");
				}
				else if (arg.StartsWith("height", StringComparison.OrdinalIgnoreCase))
				{
					GraphicsSettingsBox.OverrideScreenHeight = ParseIntStartsWith(arg, "height");
				}
				else if (arg.StartsWith("fullscreen", StringComparison.OrdinalIgnoreCase))
				{
					GraphicsSettingsBox.OverrideFullScreen = ParseIntStartsWith(arg, "fullscreen");
				}
			}
		}
	}

	/// <summary>
	/// Parses the text after the prefix; e.g. "height1080" gives 1080, while "height" alone or
	/// "heightx" gives -1.
	/// </summary>
	private static int ParseIntStartsWith(string argument, string start)
	{
		int value;
		if (int.TryParse(argument.Substring(start.Length), out value))
		{
			return value;
		}
		return -1;
	}

	/// <summary>
	/// Expects CONNECT + ID with an optional ":PW"; args[1] must be a decimal number for
	/// Convert.ToUInt64. With ":PW" it only opens the password box and remembers the ID; without
	/// it, it joins at once and shows the connecting box with its timeout.
	/// </summary>
	private void HandleConnectArgument(string argument)
	{
		if (IsConnectedToHost == false)
		{
			string[] args = argument.Split(new char[] { ':' });
			if (args.Length >= 2)
			{
				CSteamID id = new CSteamID(Convert.ToUInt64(args[1]));
				if (id.IsValid())
				{
					StartMenuScreen startMenu = FindObjectOfType<StartMenuScreen>();
					if (args.Length >= 3 && args[2] == "PW")
					{
						if (startMenu != null && startMenu.joinGameBox != null)
						{
							startMenu.joinGameBox.joinPasswordBox.Open();
							startMenu.joinGameBox.joinPasswordBox.openedViaFriendJoinArgument = id;
						}
					}
					else
					{
						TryToJoinGame(id, string.Empty);
						if (startMenu != null && startMenu.joinGameBox != null)
						{
							startMenu.joinGameBox.connectingBox.gameObject.SetActive(true);
							startMenu.joinGameBox.connectingBox.StartConnectTimeoutTimer();
						}
					}
				}
			}
		}
	}
	#endregion

	/// <summary>
	/// Creates the Steam callback registrations; called from OnEnable.
	/// </summary>
	private void SetupCallbacks()
	{
		OnP2PSessionRequestCallback = Callback<P2PSessionRequest_t>.Create(OnP2PSessionRequest);
		OnP2PSessionConnectFailCallback = Callback<P2PSessionConnectFail_t>.Create(OnP2PSessionConnectFail);
		OnFriendPresenceUpdateCallback = Callback<FriendRichPresenceUpdate_t>.Create(OnFriendPresenceUpdate);
		OnGameRichPresenceJoinRequestCallback = Callback<GameRichPresenceJoinRequested_t>.Create(OnGameRichPresenceJoinRequest);
		OnUserStatsRecievedCallback = Callback<UserStatsReceived_t>.Create(UserStatsRecieved);
	}

	/// <summary>
	/// A new incoming Steam session is not accepted here; the remote side is asked to send
	/// InitiateSession again so the request goes through the normal checks.
	/// </summary>
	private void OnP2PSessionRequest(P2PSessionRequest_t callback)
	{
		SendP2P(callback.m_steamIDRemote, new Message(Messages.RequestNewInitiate), EP2PSend.k_EP2PSendReliable, NetworkChannel.Channel_Session);
	}

	/// <summary>
	/// Host only, and ignores negative build IDs. On Success the ID is marked connecting for up to
	/// 20 s and whitelisted; the result, failures included, is sent back with the current game
	/// mode.
	/// </summary>
	private void OnSessionRequest(CSteamID remoteID, int appBuildID, string password)
	{
		if (appBuildID < 0) return;
		if (IsHost)
		{
			InitiateResult check = CanUserJoinMe(remoteID, appBuildID, password);
			// For IDs Cheat.IsUserDev accepts, the ALLOW_NONE, already-on-server and
			// already-connecting refusals become Success; other failures stay.
			if (Cheat.IsUserDev(remoteID))
			{
				if (check == InitiateResult.Fail_AllowNoFriends || check == InitiateResult.Fail_AlreadyOnServer || check == InitiateResult.Fail_AlreadyConnecting)
				{
					check = InitiateResult.Success;
				}
			}
			if (check == InitiateResult.Success)
			{
				// Add to connection request, if we send entire game we dont want the user to get another connection request and get overloaded with data
				connectingUsers.Add(remoteID);

				// Add a 20 second just in case the user is crashed/disconnected/crap fails
				StartCoroutine(RemoveConnectingUser(remoteID, 20f));
				// Whitelisting now lets the client's PlayerJoined and RequestWorld pass the checks
				// in the readers and OnIncommingConnection.
				whitelistedUsers.AddUniqueOnly(remoteID);
			}

			SendP2P(remoteID,
					new Message_InitiateConnectionResult(
						   Messages.InitiateResult,
						   check,
						   GameManager.GameMode),
						EP2PSend.k_EP2PSendReliable,
						NetworkChannel.Channel_Session);
		}
	}
	/// <summary>
	/// Host only: the host's own ID is added at once; a client must be whitelisted, is taken off
	/// connectingUsers and is added only if Steam accepts the session.
	/// </summary>
	private void OnIncommingConnection(CSteamID remoteID, RGD_Settings_Character characterSettings)
	{
		if (IsHost)
		{
			if (remoteID == HostID)
			{
				Helper.LogBuild("Dravelin_Network: OnIncommingConnection = Adding host (yourself) " + SteamFriends.GetPersonaName());
				AddPlayer(remoteID, characterSettings);
				return;
			}

			if (connectingUsers.Contains(remoteID))
			{
				connectingUsers.Remove(remoteID);
			}

			//We must add the user first because the check requires the connection
			if (IsUserWhitelisted(remoteID) == false)
				return;

			if (SteamNetworking.AcceptP2PSessionWithUser(remoteID))
			{
				Helper.LogBuild("Dravelin_Network: OnIncommingConnection = Adding client " + SteamFriends.GetFriendPersonaName(remoteID));
				AddPlayer(remoteID, characterSettings);
			}
		}
	}

	/// <summary>
	/// Host-side spawn: refuses duplicates, creates the player at the bed respawn point and tells
	/// every other player except the new one with a CreatePlayer message.
	/// </summary>
	private void AddPlayer(CSteamID steamID, RGD_Settings_Character characterSettings)
	{
		if (remoteUsers.ContainsKey(steamID))
		{
			Helper.LogBuild($"Dravelin_Network: AddPlayer(CSteamID, RGD_Settings_Character) = Could not add {SteamFriends.GetFriendPersonaName(steamID)}({steamID.m_SteamID}) already exists in dictionary");
			return;
		}
		Helper.LogBuild($"Dravelin_Network: AddPlayer(CSteamID, RGD_Settings_Character) = Adding {SteamFriends.GetFriendPersonaName(steamID)}({steamID.m_SteamID}) to your game");
		// Needs bedRespawnPoint, which OnSceneLoaded looks up when the game scene loads.
		Network_Player newPlayer = Instantiate(playerPrefab, bedRespawnPoint.transform.position, Quaternion.identity);
		remoteUsers.Add(steamID, newPlayer);
		newPlayer.OnPlayerCreated(this, steamID, characterSettings);

		// Send to all users at this point, so the new players is shown to all other players
		if (IsHost == true)
		{
			RPCExclude(new Message_Player_Create(Messages.CreatePlayer, newPlayer), Target.Other, steamID, EP2PSend.k_EP2PSendReliable, NetworkChannel.Channel_Game);
		}

		OnPlayerInitialized?.Invoke(newPlayer);

		// remoteUsers includes the local player, so any second player unlocks the achievement.
		if (remoteUsers.Count > 1)
		{
			AchievementHandler.UnlockAchievement(AchievementType.ach_playwithfriend);
		}
	}
	/// <summary>
	/// Client-side spawn from a host's CreatePlayer: also applies animation state, network indexes,
	/// death, notebook and hazmat state sent by the host.
	/// </summary>
	private void AddPlayer(Message_Player_Create msg)
	{
		if (remoteUsers.ContainsKey(msg.SteamID))
		{
			Helper.LogBuild($"Dravelin_Network: AddPlayer(Message_Player_Create) = Could not add {SteamFriends.GetFriendPersonaName(msg.SteamID)}({msg.SteamID.m_SteamID}) already exists in dictionary");
			return;
		}
		Helper.LogBuild($"Dravelin_Network: AddPlayer(Message_Player_Create) = Adding {SteamFriends.GetFriendPersonaName(msg.SteamID)}({msg.SteamID.m_SteamID}) to your game");
		Network_Player newPlayer = Instantiate(playerPrefab, bedRespawnPoint.transform.position, Quaternion.identity);
		remoteUsers.Add(msg.SteamID, newPlayer);
		newPlayer.OnPlayerCreated(this, msg.SteamID, msg.characterSettings);
		newPlayer.HandleInitialAnimationValues(msg);
		newPlayer.SetIndexRemotePlayer(msg.ObjectIndex, msg.BehaviourIndex);

		OnPlayerInitialized?.Invoke(newPlayer);

		if (msg.dead == true)
		{
			// A player reported dead is killed after 1 s rather than at once.
			StartCoroutine(KillLater(1f, newPlayer));
		}

		if (remoteUsers.Count > 1)
		{
			AchievementHandler.UnlockAchievement(AchievementType.ach_playwithfriend);
		}

		if (msg.noteBookOpen && newPlayer.NoteBookUI != null)
		{
			newPlayer.NoteBookUI.isDisplayed = msg.noteBookOpen;
			newPlayer.NoteBookUI.SetBookActive(true, true);
		}
		if (msg.hazmatTimer > 0 && newPlayer.HazmatSuit != null)
		{
			CoroutineManager.Singleton.AddCoroutine(newPlayer.HazmatSuit.EquipDelayed(1f, msg.hazmatTimer));
		}
	}
	/// <summary>
	/// Waits the given seconds, then kills the player through its PlayerScript.
	/// </summary>
	private IEnumerator KillLater(float timeDelay, Network_Player player)
	{
		yield return new WaitForSeconds(timeDelay);
		player.PlayerScript.Kill(true);
	}
	/// <summary>
	/// Only timeouts are handled: a host first tells the other players, with saveGame false, then
	/// every peer runs OnDisconnect for the lost ID.
	/// </summary>
	private void OnP2PSessionConnectFail(P2PSessionConnectFail_t callback)
	{
		EP2PSessionError error = (EP2PSessionError)callback.m_eP2PSessionError;
		Helper.LogBuild($"P2PSessionFail Error | {error}");
		if (error == EP2PSessionError.k_EP2PSessionErrorTimeout)
		{
			if (IsHost == true)
			{
				Message_DisconnectNotify clientMessage = new Message_DisconnectNotify(
						Messages.Disconnect_Notify,
						callback.m_steamIDRemote,
						DisconnectReason.Timeout,
						false);
				RPC(clientMessage, Target.Other, EP2PSend.k_EP2PSendReliable, NetworkChannel.Channel_Session);
			}
			OnDisconnect(callback.m_steamIDRemote, DisconnectReason.Timeout, false); //make this as safety precaution
		}
	}
	private void OnFriendPresenceUpdate(FriendRichPresenceUpdate_t callback)
	{
		OnFriendPresenceEvent?.Invoke(callback.m_steamIDFriend);
	}
	/// <summary>
	/// The connect value from the Steam overlay join goes through the same parser as a command-line
	/// connect argument.
	/// </summary>
	private void OnGameRichPresenceJoinRequest(GameRichPresenceJoinRequested_t callback)
	{
		if (callback.m_rgchConnect.Contains(CONNECT))
		{
			HandleConnectArgument(callback.m_rgchConnect);
		}
	}
	/// <summary>
	/// Records whether Steam returned the stats successfully before AchievementHandler is
	/// initialized.
	/// </summary>
	private void UserStatsRecieved(UserStatsReceived_t callback)
	{
		AchievementHandler.UserStatsRecieved = callback.m_eResult == EResult.k_EResultOK;
		AchievementHandler.Initialize();
	}
	/// <summary>
	/// Invalid IDs are ignored. Losing the host makes a client leave for the lobby (not in the
	/// editor) and a host show a popup; losing a known player removes it, a host saves the game,
	/// and the session is closed.
	/// </summary>
	private void OnDisconnect(CSteamID remoteID, DisconnectReason disconnectReason, bool saveGame)
	{
		if (remoteID.IsValid() == false) return;

		OnDisconnectEvent?.Invoke(remoteID, disconnectReason);
		// Disconnected from host, most likely host left (so forcefully disconnect client user from host)
		if (remoteID == hostID)
		{
			// In the editor the client keeps playing, useful for debugging when the host crashes
			if (Application.isEditor == false && IsHost == false)
			{
				LeaveGame(DisconnectReason.HostDisconnected, SceneName.Lobby, saveGame);
			}

			//If we are the host, just show the disconnect popup
			if (IsHost == true)
			{
				ComponentManager<PauseMenu>.Value.ShowDisconnectPopup();
			}
		}
		// Disconnected from client, remove the player and save the game
		else if (remoteUsers.ContainsKey(remoteID) == true)
		{
			RemovePlayer(remoteID);
			Helper.LogBuild(SteamFriends.GetFriendPersonaName(remoteID) + " has disconnected");

			if (IsHost == true)
			{
				ComponentManager<SaveAndLoad>.Value.SaveGame(true);
			}

			SteamNetworking.CloseP2PSessionWithUser(remoteID);
		}
	}
	/// <summary>
	/// Runs after the delay: closes each session, empties remoteUsers and clears the host state,
	/// then quits for Exit, stays for None, or loads the menu for Lobby and the game scene for any
	/// other value.
	/// </summary>
	private IEnumerator Disconnect(DisconnectReason reason, SceneName sceneName, float timeDelay)
	{
		yield return new WaitForSeconds(timeDelay);

		foreach (var user in remoteUsers)
		{
			SteamNetworking.CloseP2PSessionWithUser(user.Key);
		}

		remoteUsers.Clear();
		isHost = false; //Setting isHost to false AFTER its been used in LeaveGame(reason)
		connectedToHost = false;
		hostID = new CSteamID(0UL);

		if (sceneName == SceneName.Exit)
		{
			Application.Quit();
		}
		else if (sceneName != SceneName.None)
		{
			string scene = sceneName == SceneName.Lobby ? MenuSceneName : GameSceneName;
			LoadScene(scene);
		}
	}

	/// <summary>
	/// Destroys the player's GameObject and removes its entry; unknown IDs are ignored.
	/// </summary>
	private void RemovePlayer(CSteamID id)
	{
		if (remoteUsers.ContainsKey(id) == true)
		{
			Helper.LogBuild($"{SteamFriends.GetFriendPersonaName(id)} has disconnected");
			Destroy(remoteUsers[id].gameObject);
			remoteUsers.Remove(id);
		}
	}
	/// <summary>
	/// Drops a connecting ID after the delay if PlayerJoined has not already removed it, so the
	/// same user can request again.
	/// </summary>
	private IEnumerator RemoveConnectingUser(CSteamID id, float timeDelay)
	{
		yield return new WaitForSeconds(timeDelay);
		if (connectingUsers.Contains(id) == true)
		{
			connectingUsers.Remove(id);
		}
	}
}
