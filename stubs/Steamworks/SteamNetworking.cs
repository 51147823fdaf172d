// Stand-in for Steamworks.NET's SteamNetworking (Steam's P2P packets), for real between processes
// on this machine: each user receives UDP on 127.0.0.1 at STEAM_P2P_BASE_PORT + (id mod 1000).
// A packet travels as one or more datagrams, each with a header (sender id, channel, packet number,
// fragment index and count), and is put together again on arrival. Packets from a user with no
// session are held and raise P2PSessionRequest_t once; accepting the session, or sending to the
// user, lets them through. Each session sends from its own connected socket, so when no one listens
// on the user's port the ICMP "port unreachable" surfaces there (ConnectionRefused), which raises
// P2PSessionConnectFail_t and closes the session.
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace Steamworks
{
	public static class SteamNetworking
	{
		const int Magic = 0x50325053;
		const int HeaderSize = 24;
		const int FragmentSize = 60000;
		const uint MaxUnreliableSize = 1200;
		const uint MaxReliableSize = 1024 * 1024;

		class Packet
		{
			public ulong sender;
			public int channel;
			public byte[] data;
		}

		class Session
		{
			public bool accepted;
			public bool requestRaised;
			public bool received;
			public Socket socket;
			public readonly List<Packet> held = new List<Packet>();
		}

		static readonly object startLock = new object();
		static readonly List<Packet> inbox = new List<Packet>();
		static readonly Dictionary<ulong, Session> sessions = new Dictionary<ulong, Session>();
		static readonly Dictionary<int, Queue<Packet>> channels = new Dictionary<int, Queue<Packet>>();
		static Socket listener;
		static volatile bool running;
		static uint nextPacketNumber;
		static bool allowRelay;

		internal static void Start()
		{
			lock (startLock)
			{
				if (running)
				{
					return;
				}
				running = true;
				listener = new Socket(AddressFamily.InterNetwork, SocketType.Dgram, ProtocolType.Udp);
				listener.ReceiveBufferSize = 4 * 1024 * 1024;
				try
				{
					listener.Bind(new IPEndPoint(IPAddress.Loopback, SteamSettings.PortOf(SteamSettings.LocalID)));
				}
				catch (SocketException e)
				{
					UnityEngine.Debug.LogError("Steam stand-in: can't receive P2P packets on port " + SteamSettings.PortOf(SteamSettings.LocalID) + ": " + e.Message);
					return;
				}
				Thread thread = new Thread(Receive) { IsBackground = true, Name = "Steam P2P receive" };
				thread.Start(listener);
			}
		}

		internal static void Stop()
		{
			lock (startLock)
			{
				running = false;
				listener?.Dispose();
				listener = null;
				foreach (Session session in sessions.Values)
				{
					session.socket?.Dispose();
				}
				sessions.Clear();
			}
		}

		public static bool AllowP2PPacketRelay(bool bAllow)
		{
			// The flag is kept but nothing in this stub reads it, since every packet goes straight
			// over loopback; Steam uses it to allow or forbid relayed connections.
			allowRelay = bAllow;
			return true;
		}

		public static bool SendP2PPacket(CSteamID steamIDRemote, byte[] pubData, uint cubData, EP2PSend eP2PSendType, int nChannel = 0)
		{
			Start();
			// Beyond the size limit the send type changes nothing here: reliable packets get no
			// resending or ordering, unlike Steam, which resends them until they arrive and keeps
			// them in order.
			bool reliable = eP2PSendType == EP2PSend.k_EP2PSendReliable || eP2PSendType == EP2PSend.k_EP2PSendReliableWithBuffering;
			if (!steamIDRemote.IsValid() || cubData > pubData.Length || cubData > (reliable ? MaxReliableSize : MaxUnreliableSize))
			{
				return false;
			}
			Session session = Accept(steamIDRemote);
			if (session.socket == null)
			{
				session.socket = new Socket(AddressFamily.InterNetwork, SocketType.Dgram, ProtocolType.Udp);
				session.socket.Connect(new IPEndPoint(IPAddress.Loopback, SteamSettings.PortOf(steamIDRemote)));
			}
			uint number = nextPacketNumber++;
			int count = Math.Max(1, (int)((cubData + FragmentSize - 1) / FragmentSize));
			for (int index = 0; index < count; index++)
			{
				int offset = index * FragmentSize;
				int length = Math.Min(FragmentSize, (int)cubData - offset);
				byte[] datagram = new byte[HeaderSize + length];
				BitConverter.TryWriteBytes(new Span<byte>(datagram, 0, 4), Magic);
				BitConverter.TryWriteBytes(new Span<byte>(datagram, 4, 8), SteamSettings.LocalID.m_SteamID);
				BitConverter.TryWriteBytes(new Span<byte>(datagram, 12, 4), nChannel);
				BitConverter.TryWriteBytes(new Span<byte>(datagram, 16, 4), number);
				BitConverter.TryWriteBytes(new Span<byte>(datagram, 20, 2), (ushort)index);
				BitConverter.TryWriteBytes(new Span<byte>(datagram, 22, 2), (ushort)count);
				Buffer.BlockCopy(pubData, offset, datagram, HeaderSize, length);
				try
				{
					session.socket.Send(datagram);
				}
				catch (SocketException)
				{
					// An earlier packet to this user was refused: no one is there.
					Fail(steamIDRemote.m_SteamID);
					return false;
				}
			}
			return true;
		}

		public static bool IsP2PPacketAvailable(out uint pcubMsgSize, int nChannel = 0)
		{
			Pump();
			Queue<Packet> queue;
			if (channels.TryGetValue(nChannel, out queue) && queue.Count > 0)
			{
				pcubMsgSize = (uint)queue.Peek().data.Length;
				return true;
			}
			pcubMsgSize = 0;
			return false;
		}

		public static bool ReadP2PPacket(byte[] pubDest, uint cubDest, out uint pcubMsgSize, out CSteamID psteamIDRemote, int nChannel = 0)
		{
			Pump();
			Queue<Packet> queue;
			if (!channels.TryGetValue(nChannel, out queue) || queue.Count == 0)
			{
				pcubMsgSize = 0;
				psteamIDRemote = CSteamID.Nil;
				return false;
			}
			Packet packet = queue.Dequeue();
			Buffer.BlockCopy(packet.data, 0, pubDest, 0, (int)Math.Min(cubDest, (uint)packet.data.Length));
			pcubMsgSize = (uint)packet.data.Length;
			psteamIDRemote = new CSteamID(packet.sender);
			return true;
		}

		public static bool AcceptP2PSessionWithUser(CSteamID steamIDRemote)
		{
			if (!steamIDRemote.IsValid())
			{
				return false;
			}
			Accept(steamIDRemote);
			return true;
		}

		public static bool CloseP2PSessionWithUser(CSteamID steamIDRemote)
		{
			Session session;
			if (!sessions.Remove(steamIDRemote.m_SteamID, out session))
			{
				return false;
			}
			session.socket?.Dispose();
			return true;
		}

		public static bool GetP2PSessionState(CSteamID steamIDRemote, out P2PSessionState_t pConnectionState)
		{
			pConnectionState = new P2PSessionState_t();
			Session session;
			if (!sessions.TryGetValue(steamIDRemote.m_SteamID, out session))
			{
				return false;
			}
			pConnectionState.m_bConnectionActive = (byte)(session.accepted && session.received ? 1 : 0);
			pConnectionState.m_bConnecting = (byte)(session.accepted && !session.received ? 1 : 0);
			// Fixed at 127.0.0.1. The send-queue counts, relay flag and session error are never
			// filled in and stay 0, whereas Steam reports them.
			pConnectionState.m_nRemoteIP = 0x7F000001;
			pConnectionState.m_nRemotePort = (ushort)SteamSettings.PortOf(steamIDRemote);
			return true;
		}

		// Main thread: moves what the receive thread put together into the channels (or holds it),
		// and turns refused sends into P2PSessionConnectFail_t.
		internal static void Pump()
		{
			Start();
			Packet[] arrived;
			lock (inbox)
			{
				arrived = inbox.ToArray();
				inbox.Clear();
			}
			foreach (Packet packet in arrived)
			{
				Session session = GetSession(packet.sender);
				session.received = true;
				if (session.accepted)
				{
					Deliver(packet);
				}
				else
				{
					session.held.Add(packet);
					if (!session.requestRaised)
					{
						session.requestRaised = true;
						CallbackDispatcher.Post(new P2PSessionRequest_t { m_steamIDRemote = new CSteamID(packet.sender) });
					}
				}
			}
			List<ulong> refused = null;
			foreach (KeyValuePair<ulong, Session> pair in sessions)
			{
				if (pair.Value.socket != null && (int)pair.Value.socket.GetSocketOption(SocketOptionLevel.Socket, SocketOptionName.Error) != 0)
				{
					(refused ??= new List<ulong>()).Add(pair.Key);
				}
			}
			if (refused != null)
			{
				refused.ForEach(Fail);
			}
		}

		static Session GetSession(ulong steamID)
		{
			Session session;
			if (!sessions.TryGetValue(steamID, out session))
			{
				session = new Session();
				sessions.Add(steamID, session);
			}
			return session;
		}

		static Session Accept(CSteamID steamID)
		{
			Session session = GetSession(steamID.m_SteamID);
			session.accepted = true;
			session.held.ForEach(Deliver);
			session.held.Clear();
			return session;
		}

		static void Deliver(Packet packet)
		{
			Queue<Packet> queue;
			if (!channels.TryGetValue(packet.channel, out queue))
			{
				queue = new Queue<Packet>();
				channels.Add(packet.channel, queue);
			}
			queue.Enqueue(packet);
		}

		static void Fail(ulong steamID)
		{
			CloseP2PSessionWithUser(new CSteamID(steamID));
			CallbackDispatcher.Post(new P2PSessionConnectFail_t
			{
				m_steamIDRemote = new CSteamID(steamID),
				m_eP2PSessionError = (byte)EP2PSessionError.k_EP2PSessionErrorTimeout
			});
		}

		// Receive thread: reads datagrams and puts the fragments of each packet together.
		static void Receive(object state)
		{
			Socket socket = (Socket)state;
			byte[] buffer = new byte[65536];
			Dictionary<(ulong, uint), byte[][]> partial = new Dictionary<(ulong, uint), byte[][]>();
			EndPoint from = new IPEndPoint(IPAddress.Any, 0);
			while (running)
			{
				int length;
				try
				{
					length = socket.ReceiveFrom(buffer, ref from);
				}
				catch (SocketException)
				{
					continue;
				}
				catch (ObjectDisposedException)
				{
					return;
				}
				if (length < HeaderSize || BitConverter.ToInt32(buffer, 0) != Magic)
				{
					continue;
				}
				ulong sender = BitConverter.ToUInt64(buffer, 4);
				int channel = BitConverter.ToInt32(buffer, 12);
				uint number = BitConverter.ToUInt32(buffer, 16);
				int index = BitConverter.ToUInt16(buffer, 20);
				int count = BitConverter.ToUInt16(buffer, 22);
				byte[] fragment = new ReadOnlySpan<byte>(buffer, HeaderSize, length - HeaderSize).ToArray();
				byte[] data = fragment;
				if (count > 1)
				{
					byte[][] parts;
					if (!partial.TryGetValue((sender, number), out parts))
					{
						parts = new byte[count][];
						partial.Add((sender, number), parts);
					}
					parts[index] = fragment;
					if (Array.IndexOf(parts, null) >= 0)
					{
						continue;
					}
					partial.Remove((sender, number));
					int total = 0;
					foreach (byte[] part in parts)
					{
						total += part.Length;
					}
					data = new byte[total];
					int at = 0;
					foreach (byte[] part in parts)
					{
						Buffer.BlockCopy(part, 0, data, at, part.Length);
						at += part.Length;
					}
				}
				lock (inbox)
				{
					inbox.Add(new Packet { sender = sender, channel = channel, data = data });
				}
			}
		}
	}
}
