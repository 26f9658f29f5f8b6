// Stand-in for UNet's connections, server and client: length-prefixed messages over TCP sockets, read without blocking each frame.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;
using UnityEngine.SceneManagement;

namespace UnityEngine.Networking
{
	internal enum MsgType : ushort { Scene = 1, Spawn, Destroy, Command, Rpc, SyncVar }

	/// <summary>
	/// Only two codes exist here, with the numbers UNet gives Timeout and DNSFailure; UNet's
	/// NetworkError has the other codes too, such as Ok as 0.
	/// </summary>
	public enum NetworkError { Timeout = 6, DNSFailure = 11 }

	/// <summary>A link to the other process; the host's own client has one without a socket.</summary>
	public class NetworkConnection
	{
		static readonly byte[] s_buffer = new byte[16384];
		static readonly List<(Socket socket, long until)> s_closing = new List<(Socket, long)>();
		internal Socket m_socket;
		readonly List<byte> m_in = new List<byte>();
		internal readonly Queue<NetworkReader> m_messages = new Queue<NetworkReader>();
		public int connectionId;
		public string address;
		public bool isConnected { get; internal set; }

		internal static NetworkWriter Begin(MsgType type)
		{
			var w = new NetworkWriter();
			w.Write((ushort)type);
			return w;
		}

		internal void Send(NetworkWriter message)
		{
			if (m_socket == null || !isConnected) return;
			byte[] body = message.ToArray();
			var frame = new byte[body.Length + 4];
			BitConverter.TryWriteBytes(frame, body.Length);
			body.CopyTo(frame, 4);
			try { m_socket.Send(frame); }
			catch (Exception) { isConnected = false; }
		}

		/// <summary>Reads what has arrived into whole messages; false once the other side has closed.</summary>
		internal bool Receive()
		{
			try
			{
				while (isConnected && m_socket.Poll(0, SelectMode.SelectRead))
				{
					int n = m_socket.Receive(s_buffer);
					if (n == 0) isConnected = false;
					else m_in.AddRange(new ArraySegment<byte>(s_buffer, 0, n));
				}
			}
			catch (Exception) { isConnected = false; }
			while (m_in.Count >= 4)
			{
				int length = m_in[0] | m_in[1] << 8 | m_in[2] << 16 | m_in[3] << 24;
				if (m_in.Count < length + 4) break;
				m_messages.Enqueue(new NetworkReader(m_in.GetRange(4, length).ToArray()));
				m_in.RemoveRange(0, length + 4);
			}
			return isConnected;
		}

		/// <summary>Closes gracefully: what was sent still arrives, then the socket closes once the other side has closed too.</summary>
		public void Disconnect()
		{
			isConnected = false;
			if (m_socket == null) return;
			try { m_socket.Shutdown(SocketShutdown.Send); s_closing.Add((m_socket, Environment.TickCount64 + 3000)); }
			catch (Exception) { m_socket.Close(); }
			m_socket = null;
		}

		internal static void PollClosing()
		{
			foreach (var c in s_closing.ToArray())
			{
				bool done = Environment.TickCount64 > c.until;
				try { while (!done && c.socket.Poll(0, SelectMode.SelectRead)) done = c.socket.Receive(s_buffer) == 0; }
				catch (Exception) { done = true; }
				if (done) { c.socket.Close(); s_closing.Remove(c); }
			}
		}

		public override string ToString() => "connection(" + connectionId + ", " + address + ")";
	}

	public static class NetworkServer
	{
		static Socket s_listener;
		static int s_nextConnectionId;
		static uint s_nextNetId;
		internal static readonly List<NetworkConnection> connections = new List<NetworkConnection>();
		internal static NetworkConnection localConnection;

		public static bool active { get; private set; }

		internal static bool Listen(string address, int port)
		{
			// Only localhost or a loopback address is bound as given; any other or unparsable
			// address makes the listener take every interface, unlike UNet's Listen(ipAddress,
			// port), which binds the address it is given.
			IPAddress ip = address == "localhost" ? IPAddress.Loopback
				: IPAddress.TryParse(address, out IPAddress parsed) && IPAddress.IsLoopback(parsed) ? parsed : IPAddress.Any;
			try
			{
				s_listener = new Socket(ip.AddressFamily, SocketType.Stream, ProtocolType.Tcp);
				s_listener.Bind(new IPEndPoint(ip, port));
				s_listener.Listen(4);
			}
			catch (SocketException e)
			{
				Debug.LogWarning("Cannot host on port " + port + ": " + e.Message);
				s_listener.Close();
				s_listener = null;
				return false;
			}
			active = true;
			localConnection = new NetworkConnection { address = "localClient", isConnected = true };
			return true;
		}

		internal static void Shutdown()
		{
			s_listener?.Close();
			s_listener = null;
			foreach (NetworkConnection conn in connections) conn.Disconnect();
			connections.Clear();
			active = false;
			localConnection = null;
		}

		internal static void SendToRemote(NetworkWriter message)
		{
			foreach (NetworkConnection conn in connections) conn.Send(message);
		}

		internal static void Poll()
		{
			while (active && s_listener.Poll(0, SelectMode.SelectRead))
			{
				Socket socket = s_listener.Accept();
				socket.NoDelay = true;
				var conn = new NetworkConnection { m_socket = socket, connectionId = ++s_nextConnectionId, address = socket.RemoteEndPoint.ToString(), isConnected = true };
				NetworkManager manager = NetworkManager.singleton;
				if (manager == null || !manager.AcceptConnection()) { conn.Disconnect(); continue; }
				connections.Add(conn);
				// Every live object is spawned on the new peer as soon as it is accepted; UNet
				// instead waits until the client is marked ready before spawning objects for it.
				foreach (NetworkIdentity id in NetworkIdentity.Live) conn.Send(SpawnMessage(id, conn));
				manager.OnServerConnect(conn);
			}
			foreach (NetworkConnection conn in connections.ToArray())
			{
				bool open = conn.Receive();
				while (active && conn.m_messages.Count > 0) { NetworkReader message = conn.m_messages.Dequeue(); Engine.Run(() => HandleCommand(conn, message)); }
				if (open || !connections.Remove(conn)) continue;
				conn.Disconnect();
				DestroyPlayersForConnection(conn);
				NetworkManager.singleton?.OnServerDisconnect(conn);
			}
		}

		static void HandleCommand(NetworkConnection conn, NetworkReader reader)
		{
			if ((MsgType)reader.ReadUInt16() != MsgType.Command) return;
			NetworkBehaviour target = NetworkBehaviour.Find(reader);
			string name = reader.ReadString();
			if (target == null) return;
			if (target.connectionToClient != conn) Debug.LogWarning("Command " + name + " from " + conn + " for an object it has no authority over");
			else NetworkBehaviour.InvokeHandler(target, true, name, reader);
		}

		/// <summary>Makes a spawned object of an instance of one of the manager's prefabs (0: playerPrefab, 1: lobbyPlayerPrefab), owned by conn, on every peer.</summary>
		internal static void Spawn(GameObject go, int prefabIndex, NetworkConnection owner)
		{
			NetworkIdentity id = NetworkIdentity.Setup(go, ++s_nextNetId, prefabIndex, owner == localConnection);
			id.isServer = true;
			id.connectionToClient = owner;
			foreach (NetworkBehaviour b in id.Behaviours) b.CheckSyncVars();
			foreach (NetworkConnection conn in connections) conn.Send(SpawnMessage(id, conn));
			id.Started();
		}

		static NetworkWriter SpawnMessage(NetworkIdentity id, NetworkConnection conn)
		{
			NetworkWriter w = NetworkConnection.Begin(MsgType.Spawn);
			w.WritePackedUInt32(id.netId);
			w.Write((byte)id.prefabIndex);
			w.Write(id.connectionToClient == conn);
			foreach (NetworkBehaviour b in id.Behaviours) { b.CheckSyncVars(); b.WriteSyncVars(w); }
			return w;
		}

		public static void DestroyPlayersForConnection(NetworkConnection conn)
		{
			foreach (NetworkIdentity id in NetworkIdentity.Live.Where(i => i.connectionToClient == conn).ToList())
			{
				NetworkWriter w = NetworkConnection.Begin(MsgType.Destroy);
				w.WritePackedUInt32(id.netId);
				SendToRemote(w);
				NetworkIdentity.spawned.Remove(id.netId);
				Object.Destroy(id.gameObject);
			}
		}
	}

	public class NetworkClient
	{
		internal static NetworkClient s_remote;
		Task m_connecting;
		readonly Stopwatch m_clock = Stopwatch.StartNew();
		float m_timeout;
		bool m_sceneLoading;

		/// <summary>True from the start of a client (the host's own included) until it stops.</summary>
		public static bool active { get; internal set; }
		public NetworkConnection connection { get; internal set; }

		internal void Connect(string address, int port, float timeout)
		{
			var socket = new Socket(SocketType.Stream, ProtocolType.Tcp) { NoDelay = true };
			connection = new NetworkConnection { m_socket = socket, address = address + ":" + port };
			m_timeout = timeout;
			m_connecting = socket.ConnectAsync(address, port);
			active = true;
			s_remote = this;
		}

		internal static void Shutdown()
		{
			s_remote?.connection.Disconnect();
			s_remote = null;
			active = false;
		}

		internal void Poll()
		{
			if (m_connecting != null)
			{
				if (!m_connecting.IsCompleted && m_clock.Elapsed.TotalSeconds < m_timeout) return;
				Exception error = m_connecting.IsCompletedSuccessfully ? null : m_connecting.Exception?.GetBaseException() ?? new TimeoutException();
				m_connecting = null;
				NetworkManager manager = NetworkManager.singleton;
				if (error != null)
				{
					Debug.Log("Could not connect to " + connection.address + ": " + error.Message);
					NetworkManager.Shutdown();
					manager?.OnClientError(connection, (int)(error is SocketException se && se.SocketErrorCode == SocketError.HostNotFound ? NetworkError.DNSFailure : NetworkError.Timeout));
					return;
				}
				connection.isConnected = true;
			}
			bool open = connection.Receive();
			if (!m_sceneLoading) Dispatch();
			if (open || s_remote != this) return;
			NetworkManager.singleton?.OnClientDisconnect(connection);
			if (s_remote == this) NetworkManager.Shutdown();
		}

		void Dispatch()
		{
			m_sceneLoading = false;
			while (s_remote == this && !m_sceneLoading && connection.m_messages.Count > 0) { NetworkReader message = connection.m_messages.Dequeue(); Engine.Run(() => Handle(message)); }
		}

		void Handle(NetworkReader r)
		{
			switch ((MsgType)r.ReadUInt16())
			{
				case MsgType.Scene:
					// The rest waits until the scene has loaded, which happens right after this, in this frame.
					NetworkManager.networkSceneName = r.ReadString();
					SceneManager.LoadScene(NetworkManager.networkSceneName);
					m_sceneLoading = true;
					Engine.NextFrame(Dispatch);
					break;
				case MsgType.Spawn:
					uint netId = r.ReadPackedUInt32();
					int prefab = r.ReadByte();
					NetworkIdentity id = NetworkIdentity.Setup(Object.Instantiate(NetworkManager.singleton.GetPrefab(prefab)), netId, prefab, r.ReadBoolean());
					foreach (NetworkBehaviour b in id.Behaviours) b.ReadSyncVars(r);
					id.Started();
					break;
				case MsgType.Destroy:
					if (NetworkIdentity.spawned.Remove(r.ReadPackedUInt32(), out NetworkIdentity gone) && gone != null) Object.Destroy(gone.gameObject);
					break;
				case MsgType.Rpc:
					NetworkBehaviour target = NetworkBehaviour.Find(r);
					string name = r.ReadString();
					if (target != null) NetworkBehaviour.InvokeHandler(target, false, name, r);
					break;
				case MsgType.SyncVar:
					NetworkBehaviour owner = NetworkBehaviour.Find(r);
					int field = r.ReadByte();
					if (owner != null) owner.ApplySyncVar(field, r);
					break;
			}
		}
	}
}
