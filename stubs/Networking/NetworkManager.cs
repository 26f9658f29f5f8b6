// Stand-in for UNet's NetworkManager and NetworkLobbyManager (host or client between two processes, lobby, play scene) and the legacy Network.Disconnect.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.SceneManagement;

namespace UnityEngine.Networking
{
	/// <summary>One per process (the singleton): starts a host (a server with its own client) or a client of another process's host.</summary>
	public class NetworkManager : MonoBehaviour
	{
		public static NetworkManager singleton;
		/// <summary>The scene the server has all peers in.</summary>
		public static string networkSceneName = "";
		public string networkAddress = "127.0.0.1";
		public int networkPort = 7777;
		/// <summary>Seconds a client waits for the host to answer.</summary>
		public float connectTimeout = 5f;
		public bool dontDestroyOnLoad = true;
		public GameObject playerPrefab;
		public NetworkClient client;

		static NetworkManager()
		{
			Engine.PreUpdate += () =>
			{
				NetworkConnection.PollClosing();
				if (NetworkServer.active) NetworkServer.Poll();
				NetworkClient.s_remote?.Poll();
			};
			Engine.PostUpdate += () =>
			{
				if (NetworkServer.active)
					foreach (NetworkIdentity id in NetworkIdentity.Live)
						foreach (NetworkBehaviour b in id.Behaviours) b.CheckSyncVars();
			};
		}

		/// <summary>A second manager (from loading its scene again) gives way to the one that lives on.</summary>
		void Awake()
		{
			if (dontDestroyOnLoad && singleton != null && singleton != this) { DestroyImmediate(gameObject); return; }
			singleton = this;
			if (dontDestroyOnLoad) DontDestroyOnLoad(gameObject);
		}

		protected virtual void OnDestroy()
		{
			if (singleton != this) return;
			Shutdown();
			singleton = null;
		}

		/// <summary>Listens on networkPort and starts this process's own client; null when the port can't be had.</summary>
		public virtual NetworkClient StartHost()
		{
			Shutdown();
			if (!NetworkServer.Listen(networkAddress, networkPort)) return null;
			networkSceneName = SceneManager.GetActiveScene().name;
			client = new NetworkClient { connection = NetworkServer.localConnection };
			NetworkClient.active = true;
			OnStartHost();
			OnServerConnect(client.connection);
			return client;
		}

		/// <summary>Connects to networkAddress:networkPort; OnClientError follows in a later frame if that fails.</summary>
		public virtual NetworkClient StartClient()
		{
			Shutdown();
			client = new NetworkClient();
			client.Connect(networkAddress, networkPort, connectTimeout);
			return client;
		}

		public void StopHost() { Shutdown(); }
		public void StopClient() { Shutdown(); }

		/// <summary>Ends every connection (without callbacks) and destroys the spawned objects.</summary>
		internal static void Shutdown()
		{
			NetworkServer.Shutdown();
			NetworkClient.Shutdown();
			NetworkIdentity.DestroyAll();
			if (singleton != null) singleton.client = null;
		}

		/// <summary>The server moves every peer to a scene; once it has loaded here, OnServerSceneChanged runs.</summary>
		public virtual void ServerChangeScene(string newSceneName)
		{
			networkSceneName = newSceneName;
			NetworkWriter w = NetworkConnection.Begin(MsgType.Scene);
			w.Write(newSceneName);
			NetworkServer.SendToRemote(w);
			SceneManager.LoadScene(newSceneName);
			Engine.NextFrame(() => OnServerSceneChanged(newSceneName));
		}

		internal virtual bool AcceptConnection() => true;
		internal virtual GameObject GetPrefab(int index) => playerPrefab;

		public virtual void OnStartHost() { }
		public virtual void OnServerConnect(NetworkConnection conn) { }
		/// <summary>A client has gone: its objects are already destroyed.</summary>
		public virtual void OnServerDisconnect(NetworkConnection conn) { }
		public virtual void OnServerSceneChanged(string sceneName) { }
		/// <summary>The host has closed the connection or is gone; the client stops after this, if it has not stopped already.</summary>
		public virtual void OnClientDisconnect(NetworkConnection conn) { }
		/// <summary>The connection could not be made (refused, time-out, unknown host): the client has already stopped.</summary>
		public virtual void OnClientError(NetworkConnection conn, int errorCode) { }
	}

	/// <summary>A manager whose clients first meet in lobbyScene as lobby players; when all are ready, every peer goes to playScene with one playerPrefab per connection.</summary>
	public class NetworkLobbyManager : NetworkManager
	{
		public string lobbyScene = "";
		public string playScene = "";
		public NetworkLobbyPlayer lobbyPlayerPrefab;
		public int maxPlayers = 4;
		public int minPlayers = 1;

		List<NetworkLobbyPlayer> LobbyPlayers => NetworkIdentity.Live.Select(id => id.GetComponent<NetworkLobbyPlayer>()).Where(p => p != null).ToList();
		public int numPlayers => LobbyPlayers.Count;

		internal override bool AcceptConnection() => numPlayers < maxPlayers && networkSceneName == lobbyScene;
		internal override GameObject GetPrefab(int index) => index == 1 ? lobbyPlayerPrefab.gameObject : playerPrefab;

		/// <summary>Each connection gets a lobby player, spawned on every peer.</summary>
		public override void OnServerConnect(NetworkConnection conn)
		{
			if (lobbyPlayerPrefab != null) NetworkServer.Spawn(Instantiate(lobbyPlayerPrefab.gameObject), 1, conn);
		}

		internal void CheckReadyToBegin()
		{
			List<NetworkLobbyPlayer> players = LobbyPlayers;
			if (networkSceneName == lobbyScene && players.Count >= Math.Max(minPlayers, 1) && players.All(p => p.readyToBegin)) OnLobbyServerPlayersReady();
		}

		public virtual void OnLobbyServerPlayersReady() { ServerChangeScene(playScene); }

		public override void OnServerSceneChanged(string sceneName)
		{
			if (sceneName != playScene || playerPrefab == null) return;
			foreach (NetworkLobbyPlayer lobbyPlayer in LobbyPlayers) NetworkServer.Spawn(Instantiate(playerPrefab), 0, lobbyPlayer.connectionToClient);
		}
	}
}

namespace UnityEngine
{
	/// <summary>Unity's legacy networking: only Disconnect, which ends any connection the UNet stand-in holds.</summary>
	public static class Network
	{
		public static void Disconnect() { Networking.NetworkManager.Shutdown(); }
	}
}
