// Stand-in for UNet's networked objects: NetworkIdentity, NetworkBehaviour (commands, client RPCs, [SyncVar]s), NetworkLobbyPlayer and the script attributes.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine.Networking
{
	[AttributeUsage(AttributeTargets.Method)] public sealed class CommandAttribute : Attribute { }
	[AttributeUsage(AttributeTargets.Method)] public sealed class ClientRpcAttribute : Attribute { }
	[AttributeUsage(AttributeTargets.Method)] public sealed class ClientCallbackAttribute : Attribute { }
	/// <summary>A field the server sends to the clients whenever it changes there; hook names a method taking the new value, run on each client.</summary>
	[AttributeUsage(AttributeTargets.Field)] public sealed class SyncVarAttribute : Attribute { public string hook; }

	/// <summary>Marks an object spawned over the network; added to a spawned prefab instance that lacks it.</summary>
	[DisallowMultipleComponent]
	public sealed class NetworkIdentity : MonoBehaviour
	{
		internal static readonly Dictionary<uint, NetworkIdentity> spawned = new Dictionary<uint, NetworkIdentity>();
		internal int prefabIndex;

		public uint netId { get; private set; }
		public bool isServer { get; internal set; }
		public bool isLocalPlayer { get; private set; }
		public NetworkConnection connectionToClient { get; internal set; }

		internal NetworkBehaviour[] Behaviours => GetComponents<NetworkBehaviour>();
		internal static List<NetworkIdentity> Live => spawned.Values.Where(id => id != null).ToList();

		internal static NetworkIdentity Setup(GameObject go, uint netId, int prefabIndex, bool localPlayer)
		{
			NetworkIdentity id = go.GetComponent<NetworkIdentity>() ?? go.AddComponent<NetworkIdentity>();
			id.netId = netId;
			id.prefabIndex = prefabIndex;
			id.isLocalPlayer = localPlayer;
			spawned[netId] = id;
			return id;
		}

		/// <summary>Once the spawned state is set: lobby players live across scene loads, as in UNet.</summary>
		internal void Started()
		{
			if (GetComponent<NetworkLobbyPlayer>() != null) DontDestroyOnLoad(gameObject);
			foreach (NetworkBehaviour b in Behaviours)
			{
				if (b is NetworkLobbyPlayer lobbyPlayer) Engine.Run(lobbyPlayer.OnClientEnterLobby);
			}
		}

		internal static void DestroyAll()
		{
			foreach (NetworkIdentity id in Live) Destroy(id.gameObject);
			spawned.Clear();
		}
	}

	public class NetworkBehaviour : MonoBehaviour
	{
		/// <summary>What the weaver generates for each command and RPC: reads the arguments and calls the method.</summary>
		public delegate void CmdDelegate(NetworkBehaviour obj, NetworkReader reader);
		static readonly Dictionary<(Type, bool, string), CmdDelegate> s_handlers = new Dictionary<(Type, bool, string), CmdDelegate>();
		static readonly Dictionary<Type, FieldInfo[]> s_syncFields = new Dictionary<Type, FieldInfo[]>();
		object[] m_sent;

		NetworkIdentity Identity => GetComponent<NetworkIdentity>();
		public bool isServer => Identity != null && Identity.isServer;
		public bool isLocalPlayer => Identity != null && Identity.isLocalPlayer;
		public uint netId => Identity != null ? Identity.netId : 0;
		public NetworkConnection connectionToClient => Identity?.connectionToClient;

		protected static void RegisterCommandDelegate(Type type, string cmdName, CmdDelegate func) { s_handlers[(type, true, cmdName)] = func; }
		protected static void RegisterRpcDelegate(Type type, string rpcName, CmdDelegate func) { s_handlers[(type, false, rpcName)] = func; }

		/// <summary>Runs the command on the server's instance of this object: directly on the host, else sent there. Only the local player may.</summary>
		protected void SendCommandInternal(string cmdName, NetworkWriter writer)
		{
			if (!NetworkClient.active || !isLocalPlayer) Debug.LogWarning("Command " + cmdName + " not sent: " + (NetworkClient.active ? "no authority over " + name : "no client running"));
			else if (isServer) InvokeHandler(this, true, cmdName, new NetworkReader(writer));
			else NetworkClient.s_remote.connection.Send(Message(MsgType.Command, cmdName, writer));
		}

		/// <summary>Runs the RPC on every client's instance of this object, the host's own included. Server only.</summary>
		protected void SendRPCInternal(string rpcName, NetworkWriter writer)
		{
			if (!NetworkServer.active || !isServer) { Debug.LogWarning("ClientRpc " + rpcName + " called on a client or with no server running"); return; }
			NetworkServer.SendToRemote(Message(MsgType.Rpc, rpcName, writer));
			InvokeHandler(this, false, rpcName, new NetworkReader(writer));
		}

		NetworkWriter Header(MsgType type)
		{
			NetworkWriter w = NetworkConnection.Begin(type);
			w.WritePackedUInt32(netId);
			w.Write((byte)Array.IndexOf(Identity.Behaviours, this));
			return w;
		}

		NetworkWriter Message(MsgType type, string method, NetworkWriter args)
		{
			NetworkWriter w = Header(type);
			w.Write(method);
			byte[] bytes = args.ToArray();
			w.Write(bytes, bytes.Length);
			return w;
		}

		internal static NetworkBehaviour Find(NetworkReader reader)
		{
			uint id = reader.ReadPackedUInt32();
			int index = reader.ReadByte();
			return NetworkIdentity.spawned.TryGetValue(id, out NetworkIdentity identity) && identity != null ? identity.Behaviours.ElementAtOrDefault(index) : null;
		}

		internal static void InvokeHandler(NetworkBehaviour obj, bool command, string name, NetworkReader reader)
		{
			for (Type t = obj.GetType(); t != null; t = t.BaseType)
				if (s_handlers.TryGetValue((t, command, name), out CmdDelegate handler)) { Engine.Run(() => handler(obj, reader)); return; }
			Debug.LogError("Found no receiver for " + (command ? "command " : "ClientRpc ") + name + " on " + obj.name);
		}

		// ---- [SyncVar]s: the server compares them each frame with what it last sent ----
		FieldInfo[] SyncFields
		{
			get
			{
				if (s_syncFields.TryGetValue(GetType(), out FieldInfo[] fields)) return fields;
				var list = new List<FieldInfo>();
				for (Type t = GetType(); t != typeof(NetworkBehaviour); t = t.BaseType)
					list.InsertRange(0, t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
						.Where(f => f.IsDefined(typeof(SyncVarAttribute), false)));
				return s_syncFields[GetType()] = list.ToArray();
			}
		}

		/// <summary>Sends each [SyncVar] changed since the last call to the clients and runs its hook on the host's own client.</summary>
		internal void CheckSyncVars()
		{
			FieldInfo[] fields = SyncFields;
			bool first = m_sent == null;
			if (first) m_sent = new object[fields.Length];
			for (int i = 0; i < fields.Length; i++)
			{
				object value = fields[i].GetValue(this);
				if (!first && Equals(value, m_sent[i])) continue;
				m_sent[i] = value;
				if (first) continue;
				NetworkWriter w = Header(MsgType.SyncVar);
				w.Write((byte)i);
				w.WriteObject(value);
				NetworkServer.SendToRemote(w);
				CallHook(fields[i], value);
			}
		}

		internal void WriteSyncVars(NetworkWriter w) { foreach (FieldInfo f in SyncFields) w.WriteObject(f.GetValue(this)); }
		/// <summary>The state sent with a spawn: set without hooks, as in UNet.</summary>
		internal void ReadSyncVars(NetworkReader r) { foreach (FieldInfo f in SyncFields) f.SetValue(this, r.ReadObject(f.FieldType)); }

		internal void ApplySyncVar(int index, NetworkReader r)
		{
			FieldInfo f = SyncFields[index];
			object value = r.ReadObject(f.FieldType);
			f.SetValue(this, value);
			CallHook(f, value);
		}

		void CallHook(FieldInfo field, object value)
		{
			string hook = field.GetCustomAttribute<SyncVarAttribute>().hook;
			if (string.IsNullOrEmpty(hook)) return;
			for (Type t = GetType(); t != null; t = t.BaseType)
			{
				MethodInfo m = t.GetMethod(hook, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, new[] { field.FieldType }, null);
				if (m == null) continue;
				try { m.Invoke(this, new[] { value }); }
				catch (TargetInvocationException e) { Debug.LogException(e.InnerException); }
				return;
			}
			Debug.LogError("SyncVar hook " + hook + " not found on " + GetType().Name);
		}
	}

	/// <summary>A player in the lobby: once every lobby player is ready to begin, the server starts the play scene.</summary>
	public class NetworkLobbyPlayer : NetworkBehaviour
	{
		[SyncVar] public bool readyToBegin;

		static NetworkLobbyPlayer()
		{
			RegisterCommandDelegate(typeof(NetworkLobbyPlayer), "CmdReadyToBegin", (obj, reader) => ((NetworkLobbyPlayer)obj).ServerReady(reader.ReadBoolean()));
		}

		public void SendReadyToBeginMessage()
		{
			var w = new NetworkWriter();
			w.Write(true);
			SendCommandInternal("CmdReadyToBegin", w);
		}

		void ServerReady(bool ready)
		{
			readyToBegin = ready;
			(NetworkManager.singleton as NetworkLobbyManager)?.CheckReadyToBegin();
		}

		/// <summary>Runs on each peer when this lobby player has been spawned there.</summary>
		public virtual void OnClientEnterLobby() { }
	}
}
