/*
 * Tests the host side of the game's Steam networking over loopback UDP, and its settings and world
 * saves on disk. OwnPorts picks a port base once per process; each Peer binds the base plus its
 * Steam id modulo 1000 and sends to the host's port worked out the same way, putting a 24-byte
 * header in front of a serialized Packet. StartHost must run before any Peer talks, since it
 * resets the engine, lifts Raft_Network's singleton guard and hosts; Peer.Wait then pumps frames
 * while draining its socket. StartChat and StartSaveAndSettings build the managers those tests
 * need, and ChatTexts reads which chat lines are shown.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Runtime.CompilerServices;
using Sirenix.Serialization;
using Steamworks;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static Engine;

// The host is this process's Steam user; joiners are other Steam users on their own UDP ports,
// speaking the Steam stand-in's datagrams with the packets the game serializes.
public class NetworkSaveTests
{
	/// <summary>
	/// Runs once when the test assembly loads, before any test. A base port set from outside is
	/// kept; otherwise it is 30000 plus the process id modulo 30 times 1000, e.g. process 47 gives
	/// 47 % 30 = 17, so 47000. Separate processes thus mostly get separate 1000-port ranges.
	/// </summary>
	[ModuleInitializer]
	internal static void OwnPorts()
	{
		if (string.IsNullOrEmpty(Environment.GetEnvironmentVariable("STEAM_P2P_BASE_PORT")))
		{
			Environment.SetEnvironmentVariable("STEAM_P2P_BASE_PORT", (30000 + Environment.ProcessId % 30 * 1000).ToString());
		}
	}

	[Fact]
	public void HostAnswersJoinersByBuildPasswordAndPendingJoin()
	{
		Raft_Network network = StartHost(RequestJoinAuthSetting.ALLOW_ALL, "secret");
		using Peer joiner = new Peer(11);
		// Checked in this order: a build id one off fails first, then the wrong password, then
		// success; the same joiner asking once more gets Fail_AlreadyConnecting.
		Assert.Equal(InitiateResult.Fail_MissmatchAppBuildID, joiner.Join(Settings.AppBuildID + 1, "secret"));
		Assert.Equal(InitiateResult.Fail_WrongPassword, joiner.Join(Settings.AppBuildID, "wrong"));
		Assert.Equal(InitiateResult.Success, joiner.Join(Settings.AppBuildID, "secret"));
		Assert.Equal(InitiateResult.Fail_AlreadyConnecting, joiner.Join(Settings.AppBuildID, "secret"));
		Assert.True(network.IsConnectedToHost);
	}

	[Fact]
	public void FriendsOnlyAndSinglePlayerHostsDropStrangers()
	{
		Raft_Network network = StartHost(RequestJoinAuthSetting.ALLOW_FRIENDS, "secret");
		using Peer stranger = new Peer(21);
		// A stranger to a friends-only host gets no answer at all, so Join returns null after 30
		// frames rather than a fail result.
		Assert.Null(stranger.Join(Settings.AppBuildID, "secret"));

		// Re-hosting with ALLOW_NONE switches to single-player and drops the password even though
		// secret is passed again.
		network.HostGame(RequestJoinAuthSetting.ALLOW_NONE, "secret");
		Assert.True(Raft_Network.InSinglePlayerMode);
		Assert.False(GameManager.HasPassword);
		Assert.Null(stranger.Join(Settings.AppBuildID, string.Empty));
	}

	[Fact]
	public void ChatLineIsShownAndRelayedButForgedLineIsNot()
	{
		Raft_Network network = StartHost(RequestJoinAuthSetting.ALLOW_ALL, string.Empty);
		ChatManager chat = StartChat();
		using Peer writer = new Peer(31);
		using Peer reader = new Peer(32);
		Assert.Equal(InitiateResult.Success, writer.Join(Settings.AppBuildID, string.Empty));
		// Only the writer joins; both go into remoteUsers so the host relays chat to the reader.
		network.remoteUsers.Add(writer.id, null);
		network.remoteUsers.Add(reader.id, null);

		// The message's sender id matches the peer that sent it, so the line is shown and relayed.
		writer.Send(new Packet_Single(EP2PSend.k_EP2PSendReliable, new Message_IngameChat(Messages.Ingame_Chat_Message, chat, writer.id, "hello")), NetworkChannel.Channel_Game);
		Message_IngameChat relayed = reader.Wait<Message_IngameChat>();
		Assert.Equal("hello", relayed.messageText);
		Assert.Contains("hello", ChatTexts());

		// Same peer, but the message names the reader as sender: nothing is relayed within 30
		// frames and nothing is shown.
		writer.Send(new Packet_Single(EP2PSend.k_EP2PSendReliable, new Message_IngameChat(Messages.Ingame_Chat_Message, chat, reader.id, "forged")), NetworkChannel.Channel_Game);
		Assert.Null(reader.Wait<Message_IngameChat>());
		Assert.DoesNotContain("forged", ChatTexts());
	}

	[Fact]
	public void FragmentsArrivingOutOfOrderAreJoinedByIndex()
	{
		StartHost(RequestJoinAuthSetting.ALLOW_ALL, string.Empty);
		ChatManager chat = StartChat();
		using Peer writer = new Peer(41);
		Assert.Equal(InitiateResult.Success, writer.Join(Settings.AppBuildID, string.Empty));

		byte[] whole = SerializationUtility.SerializeValue(new Packet_Single(EP2PSend.k_EP2PSendReliable, new Message_IngameChat(Messages.Ingame_Chat_Message, chat, writer.id, "in three parts")), DataFormat.Binary);
		// A third plus one, so three parts always cover the packet; e.g. 100 bytes gives 34 per
		// part: 0 to 33, 34 to 67, and 68 to 99, cut to 32 bytes by Math.Min.
		int part = whole.Length / 3 + 1;
		// Sent as 1, 0, 2 so the host has to order them by packetIndex; only index 2 is marked
		// final, and every part carries the whole length.
		foreach (int index in new[] { 1, 0, 2 })
		{
			byte[] data = new byte[Math.Min(part, whole.Length - index * part)];
			Buffer.BlockCopy(whole, index * part, data, 0, data.Length);
			Raft_Network.Message_FragmentedPacket fragment = new Raft_Network.Message_FragmentedPacket(Messages.FragmentedPacket)
			{
				packetID = "p", packetIndex = index, finalFragmentPacket = index == 2, packetData = data, orgPacketSize = whole.Length
			};
			writer.Send(new Packet_Single(EP2PSend.k_EP2PSendReliable, fragment), NetworkChannel.Channel_Game);
			// Three frames after each part and five at the end let the host read every datagram
			// before the chat is checked.
			Frames(3);
		}
		Frames(5);
		Assert.Contains("in three parts", ChatTexts());
	}

	[Fact]
	public void HostEchoesPingAsPong()
	{
		StartHost(RequestJoinAuthSetting.ALLOW_ALL, string.Empty);
		using Peer client = new Peer(51);
		Assert.Equal(InitiateResult.Success, client.Join(Settings.AppBuildID, string.Empty));
		// The time sent comes back unchanged in a Pong.
		client.Send(new Packet_Single(EP2PSend.k_EP2PSendReliable, new Message_PingPong(Messages.Ping, 1.5f)), NetworkChannel.Channel_Game);
		Message_PingPong pong = client.Wait<Message_PingPong>();
		Assert.Equal(Messages.Pong, pong.Type);
		Assert.Equal(1.5f, pong.timeSent);

		// A packet naming a type that the game does not send is not read.
		client.Send(new Packet_Single(EP2PSend.k_EP2PSendReliable, new Message_PingFromElsewhere(2.5f)), NetworkChannel.Channel_Game);
		// Null means no Pong arrived within 30 frames.
		Assert.Null(client.Wait<Message_PingPong>());
	}

	[Fact]
	public void SettingsSavedAreLoadedByTheNextStart()
	{
		Engine.Fresh();
		// Each StartSaveAndSettings lifts the singleton guards and makes new managers, so the
		// second call reads the file the first one wrote.
		Settings settings = StartSaveAndSettings();
		settings.Current.character.Name = "Saved Name";
		settings.Current.character.ModelIndex = 3;
		settings.Save(settings.Current);

		Settings next = StartSaveAndSettings();
		Assert.Equal("Saved Name", next.Current.character.Name);
		Assert.Equal(3, next.Current.character.ModelIndex);
	}

	[Fact]
	public void WorldRecordWrittenAsSaveFileLoadsBack()
	{
		Engine.Fresh();
		StartSaveAndSettings();
		SaveAndLoad save = ComponentManager<SaveAndLoad>.Value;
		RGD_Game game = new RGD_Game { name = "Island", mode = GameMode.Hardcore, versionNumber = 42, biggestObjectIndex = 7, timePlayedSeconds = 90f };
		// The record is written with BinaryFormatter to Island.rgd, while Load is given the path
		// without the .rgd ending.
		using (FileStream file = FileManager.CreateFile(SaveAndLoad.WorldPath + "Island.rgd"))
		{
			new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter().Serialize(file, game);
		}

		RGD_Game loaded = save.Load<RGD_Game>(SaveAndLoad.WorldPath + "Island");
		Assert.Equal(("Island", GameMode.Hardcore, 42u, 7, 90f), (loaded.name, loaded.mode, loaded.versionNumber, loaded.biggestObjectIndex, loaded.timePlayedSeconds));
		// A world with no file loads as null.
		Assert.Null(save.Load<RGD_Game>(SaveAndLoad.WorldPath + "Missing"));

		// A save file naming a type that the game does not write is not read.
		game.behaviours.Add(new RGD_FromElsewhere());
		using (FileStream file = FileManager.CreateFile(SaveAndLoad.WorldPath + "Elsewhere.rgd"))
		{
			new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter().Serialize(file, game);
		}
		// A record holding an unknown behaviour class loads as null rather than throwing.
		Assert.Null(save.Load<RGD_Game>(SaveAndLoad.WorldPath + "Elsewhere"));
	}

	// A save record and a message of types from outside the game.
	[Serializable]
	public class RGD_FromElsewhere : RGD
	{
		public RGD_FromElsewhere() : base(RGDType.World, RGDSortingOrder.First)
		{
		}

		/// <summary>
		/// The (info, context) constructor is the one binary deserialization calls for
		/// ISerializable types; it hands both on to RGD's.
		/// </summary>
		public RGD_FromElsewhere(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext sc) : base(info, sc)
		{
		}
	}

	[Serializable]
	public class Message_PingFromElsewhere : Message_PingPong
	{
		/// <summary>
		/// Same Ping type and time as a real ping; only the concrete class differs, and the host
		/// must not answer it.
		/// </summary>
		public Message_PingFromElsewhere(float timeSent) : base(Messages.Ping, timeSent)
		{
		}
	}

	// A game started straight in the game scene hosts itself; the menu's choice then sets who may join.
	internal static Raft_Network StartHost(RequestJoinAuthSetting auth, string password)
	{
		Engine.Fresh();
		Unguard(typeof(Raft_Network));
		Host.SetActiveScene(Raft_Network.GameSceneName);
		// Fixed so each joiner passing Settings.AppBuildID matches; any other value is refused
		// with Fail_MissmatchAppBuildID.
		Settings.AppBuildID = 10199006;
		GameObject go = new GameObject("Network");
		go.AddComponent<LoadSceneManager>();
		Raft_Network network = go.AddComponent<Raft_Network>();
		go.AddComponent<NetworkUpdateManager>();
		// HostGame can be called again later to change who may join, as the friends-only test
		// does.
		network.HostGame(auth, password);
		Frames(1);
		return network;
	}

	static ChatManager StartChat()
	{
		GameManager.IsInNewGame = true;
		GameObject panel = new GameObject("ChatMessage");
		ChatMessagePanel chatPanel = panel.AddComponent<ChatMessagePanel>();
		chatPanel.chatText = new GameObject("Text").AddComponent<TextMeshProUGUI>();
		chatPanel.usernameText = new GameObject("Name").AddComponent<Text>();
		chatPanel.uiImage = new GameObject("Image").AddComponent<Image>();
		// The panel is the pool's prefab and stays inactive; FindObjectsOfType skips inactive
		// objects, so ChatTexts never counts it.
		panel.SetActive(false);

		GameObject go = new GameObject("Chat");
		ChatTextFieldController field = go.AddComponent<ChatTextFieldController>();
		field.chatInputField = new GameObject("InputField").AddComponent<InputField>();
		field.scrollBarChatContentBar = new GameObject("Scroll").AddComponent<Scrollbar>();
		field.chatMessagePoolParent = go.transform;
		Set(field, "chatMessageParent", new GameObject("Messages").AddComponent<RectTransform>());
		ObjectPool pool = new ObjectPool();
		Set(pool, "objectPrefab", panel);
		// Private pool and field members are set by name; two panels are made ahead of use.
		Set(pool, "initialPoolSize", 2);
		Set(field, "chatMessagePool", pool);
		ChatManager chat = go.AddComponent<ChatManager>();
		Frames(1);
		return chat;
	}

	static List<string> ChatTexts()
	{
		List<string> texts = new List<string>();
		// Only active panels, that is, lines on screen, are returned.
		foreach (ChatMessagePanel panel in UnityEngine.Object.FindObjectsOfType<ChatMessagePanel>())
		{
			texts.Add(panel.chatText.text);
		}
		return texts;
	}

	internal static Settings StartSaveAndSettings()
	{
		Unguard(typeof(SaveAndLoad));
		Unguard(typeof(Settings));
		new GameObject("Save").AddComponent<SaveAndLoad>();
		Settings settings = new GameObject("Settings").AddComponent<Settings>();
		// One frame lets both components start before the caller uses them.
		Frames(1);
		return settings;
	}

	// A new run of the program: the singleton guard of a manager made by an earlier test is lifted.
	internal static void Unguard(Type type)
	{
		// GetField returns null if the type has no private static initialized field, so the call
		// then throws NullReferenceException.
		type.GetField("initialized", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, false);
	}

	// Another Steam user, sending and reading the stand-in's datagrams (header: magic, sender, channel,
	// packet number, fragment index and count).
	internal sealed class Peer : IDisposable
	{
		public readonly CSteamID id;
		readonly UdpClient socket;
		/// <summary>
		/// Per-peer packet counter, starting at 0 and raised after each Send.
		/// </summary>
		uint number;

		public Peer(int n)
		{
			// The base id ends in three zeros, so the id modulo 1000 is n + 100 for n below 900;
			// Peer(11) gets port base + 111. Distinct n per test keep the ports apart.
			id = new CSteamID(76561198000000000UL + (ulong)(n + 100));
			socket = new UdpClient(new IPEndPoint(IPAddress.Loopback, Port(id)));
		}

		static int Port(CSteamID user)
		{
			// Both sides use this rule, so the host's port comes from its own Steam id the same
			// way.
			return int.Parse(Environment.GetEnvironmentVariable("STEAM_P2P_BASE_PORT")) + (int)(user.m_SteamID % 1000UL);
		}

		public void Send(Packet packet, NetworkChannel channel)
		{
			byte[] data = SerializationUtility.SerializeValue(packet, DataFormat.Binary);
			// A 24-byte header, then the packet: magic at 0, sender id at 4 (8 bytes), channel at
			// 12, packet number at 16, fragment index 0 at 20 and fragment count 1 at 22, so every
			// Send is one unfragmented datagram.
			byte[] datagram = new byte[24 + data.Length];
			BitConverter.TryWriteBytes(new Span<byte>(datagram, 0, 4), 0x50325053);
			BitConverter.TryWriteBytes(new Span<byte>(datagram, 4, 8), id.m_SteamID);
			BitConverter.TryWriteBytes(new Span<byte>(datagram, 12, 4), (int)channel);
			BitConverter.TryWriteBytes(new Span<byte>(datagram, 16, 4), number++);
			BitConverter.TryWriteBytes(new Span<byte>(datagram, 20, 2), (ushort)0);
			BitConverter.TryWriteBytes(new Span<byte>(datagram, 22, 2), (ushort)1);
			Buffer.BlockCopy(data, 0, datagram, 24, data.Length);
			socket.Send(datagram, datagram.Length, new IPEndPoint(IPAddress.Loopback, Port(SteamUser.GetSteamID())));
		}

		public InitiateResult? Join(int appBuildID, string password)
		{
			Send(new Packet_Single(EP2PSend.k_EP2PSendReliable, new Message_InitiateConnection(Messages.InitiateSession, appBuildID, password)), NetworkChannel.Channel_Session);
			// Null when the host sends no InitiateConnectionResult within 30 frames.
			return Wait<Message_InitiateConnectionResult>()?.result;
		}

		// The first message of that type the host sends within 30 frames, or null.
		public T Wait<T>() where T : Message
		{
			for (int i = 0; i < 30; i++)
			{
				Frames(1);
				// Every datagram already waiting is read each frame; those before a match, and
				// other messages in a matched one, are consumed and a later Wait will not see
				// them.
				while (socket.Available > 0)
				{
					IPEndPoint from = null;
					byte[] datagram = socket.Receive(ref from);
					// The 24-byte header is skipped unread, sender and channel included.
					byte[] data = new byte[datagram.Length - 24];
					Buffer.BlockCopy(datagram, 24, data, 0, data.Length);
					Packet packet = SerializationUtility.DeserializeValue<Packet>(data, DataFormat.Binary);
					// A packet that is not Packet_Single is taken as Packet_Multiple, and its
					// messages are searched in order.
					Message[] messages = packet is Packet_Single single ? new[] { single.message } : ((Packet_Multiple)packet).messages;
					foreach (Message message in messages)
					{
						if (message is T found)
						{
							return found;
						}
					}
				}
			}
			return null;
		}

		public void Dispose()
		{
			// Releases the port so a later Peer with the same n can bind it.
			socket.Dispose();
		}
	}
}
