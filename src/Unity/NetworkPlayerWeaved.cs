/*
 * Each command and RPC travels as its method name plus a NetworkWriter of arguments. The CallCmd…
 * and CallRpc… methods build that writer with Ints, Flag or ShipArgs, and the static constructor
 * registers, under the same name, a receiver that reads the values back in the same order and
 * calls the method on the target instance. Names and argument order are the only contract between
 * the two ends, so changing one side without the other makes the receiver read the wrong values.
 * The Networkm_ properties here only read and assign their fields.
 */
using Unity;
using UnityEngine.Networking;

/// <summary>
/// What Unity's weaver adds to NetworkPlayer: CallCmd… sends a command to the server's instance,
/// CallRpc… a client RPC to every client's instance, each with its arguments written through
/// NetworkWriter (ints packed, int arrays by GeneratedNetworkCode), and the receivers that read them
/// back. Networkm_… set the [SyncVar] fields; the server sends every change of those on to the clients.
/// </summary>
public partial class NetworkPlayer
{
	public float Networkm_moveTimer { get { return m_moveTimer; } set { m_moveTimer = value; } }
	public bool Networkm_waitPlayerMove { get { return m_waitPlayerMove; } set { m_waitPlayerMove = value; } }

	/// <summary>
	/// A static constructor runs once before the type is first used, so every handler is registered
	/// before any NetworkPlayer can receive a message.
	/// </summary>
	static NetworkPlayer()
	{
		RegisterCommandDelegate(typeof(NetworkPlayer), "CmdPlayerReady", (o, r) => ((NetworkPlayer)o).CmdPlayerReady());
		RegisterCommandDelegate(typeof(NetworkPlayer), "CmdSendShoot", (o, r) => ((NetworkPlayer)o).CmdSendShoot(Int(r)));
		// Arguments are read in the order ShipArgs writes them: hit cell, cell array, ship type,
		// variant, start cell; C# evaluates call arguments left to right, which keeps the reads in
		// that order.
		RegisterCommandDelegate(typeof(NetworkPlayer), "CmdEnenyShowRemainShip", (o, r) => ((NetworkPlayer)o).CmdEnenyShowRemainShip(Int(r), GeneratedNetworkCode._ReadArrayInt32_None(r), Int(r), Int(r), Int(r)));
		RegisterCommandDelegate(typeof(NetworkPlayer), "CmdSendShootResult", (o, r) => ((NetworkPlayer)o).CmdSendShootResult(Int(r), Int(r)));
		RegisterCommandDelegate(typeof(NetworkPlayer), "CmdSendShipSinked", (o, r) => ((NetworkPlayer)o).CmdSendShipSinked(Int(r), GeneratedNetworkCode._ReadArrayInt32_None(r), Int(r), Int(r), Int(r)));
		RegisterCommandDelegate(typeof(NetworkPlayer), "CmdPlayerLoose", (o, r) => ((NetworkPlayer)o).CmdPlayerLoose());
		// Booleans are read with ReadBoolean to mirror Flag, not as packed ints.
		RegisterCommandDelegate(typeof(NetworkPlayer), "CmdSwitchToEnemyTurn", (o, r) => ((NetworkPlayer)o).CmdSwitchToEnemyTurn(r.ReadBoolean()));
		RegisterCommandDelegate(typeof(NetworkPlayer), "CmdPlayerInactive", (o, r) => ((NetworkPlayer)o).CmdPlayerInactive());
		RegisterCommandDelegate(typeof(NetworkPlayer), "CmdRevengeRequest", (o, r) => ((NetworkPlayer)o).CmdRevengeRequest());
		RegisterCommandDelegate(typeof(NetworkPlayer), "CmdStateChanged", (o, r) => ((NetworkPlayer)o).CmdStateChanged(Int(r)));
		RegisterRpcDelegate(typeof(NetworkPlayer), "RpcPlayerReady", (o, r) => ((NetworkPlayer)o).RpcPlayerReady());
		RegisterRpcDelegate(typeof(NetworkPlayer), "RpcReceiveShoot", (o, r) => ((NetworkPlayer)o).RpcReceiveShoot(Int(r)));
		RegisterRpcDelegate(typeof(NetworkPlayer), "RpcEnenyShowRemainShip", (o, r) => ((NetworkPlayer)o).RpcEnenyShowRemainShip(Int(r), GeneratedNetworkCode._ReadArrayInt32_None(r), Int(r), Int(r), Int(r)));
		RegisterRpcDelegate(typeof(NetworkPlayer), "RpcReceiveShootResult", (o, r) => ((NetworkPlayer)o).RpcReceiveShootResult(Int(r), Int(r)));
		RegisterRpcDelegate(typeof(NetworkPlayer), "RpcReceiveShipSinked", (o, r) => ((NetworkPlayer)o).RpcReceiveShipSinked(Int(r), GeneratedNetworkCode._ReadArrayInt32_None(r), Int(r), Int(r), Int(r)));
		RegisterRpcDelegate(typeof(NetworkPlayer), "RpcPlayerLoose", (o, r) => ((NetworkPlayer)o).RpcPlayerLoose());
		RegisterRpcDelegate(typeof(NetworkPlayer), "RpcSwitchToPlayerTurn", (o, r) => ((NetworkPlayer)o).RpcSwitchToPlayerTurn(r.ReadBoolean()));
		// The name must equal the string sent by CallRpcPlayerInactiven, letter for letter.
		RegisterRpcDelegate(typeof(NetworkPlayer), "RpcPlayerInactiven", (o, r) => ((NetworkPlayer)o).RpcPlayerInactiven());
		RegisterRpcDelegate(typeof(NetworkPlayer), "RpcRevengeRequest", (o, r) => ((NetworkPlayer)o).RpcRevengeRequest());
		RegisterRpcDelegate(typeof(NetworkPlayer), "RpcStateChanged", (o, r) => ((NetworkPlayer)o).RpcStateChanged(Int(r)));
	}

	/// <summary>
	/// The packed uint is cast back to int, which in the default unchecked context restores
	/// negatives: -1 is written as 4294967295 and read back as -1.
	/// </summary>
	static int Int(NetworkReader reader)
	{
		return (int)reader.ReadPackedUInt32();
	}

	/// <summary>
	/// Returns a fresh writer per call; with no values it is empty, which is what the argument-less
	/// calls send.
	/// </summary>
	static NetworkWriter Ints(params int[] values)
	{
		NetworkWriter writer = new NetworkWriter();
		foreach (int value in values)
			writer.WritePackedUInt32((uint)value);
		return writer;
	}

	/// <summary>
	/// Holds one bool, written with Write so that ReadBoolean reads it back.
	/// </summary>
	static NetworkWriter Flag(bool value)
	{
		NetworkWriter writer = new NetworkWriter();
		writer.Write(value);
		return writer;
	}

	/// <summary>
	/// hitCell goes first as a packed int, then the array through GeneratedNetworkCode, then the
	/// three ints; the receivers above read in exactly this order.
	/// </summary>
	static NetworkWriter ShipArgs(int hitCell, int[] cells, int shipType, int shipVariant, int startCellId)
	{
		NetworkWriter writer = Ints(hitCell);
		GeneratedNetworkCode._WriteArrayInt32_None(writer, cells);
		writer.WritePackedUInt32((uint)shipType);
		writer.WritePackedUInt32((uint)shipVariant);
		writer.WritePackedUInt32((uint)startCellId);
		return writer;
	}

	/// <summary>
	/// Each writer here must match the receiver registered under the same name in the static
	/// constructor.
	/// </summary>
	public void CallCmdPlayerReady() { SendCommandInternal("CmdPlayerReady", Ints()); }
	public void CallCmdSendShoot(int cellId) { SendCommandInternal("CmdSendShoot", Ints(cellId)); }
	public void CallCmdEnenyShowRemainShip(int hitCell, int[] cells, int shipType, int shipVariant, int startCellId) { SendCommandInternal("CmdEnenyShowRemainShip", ShipArgs(hitCell, cells, shipType, shipVariant, startCellId)); }
	public void CallCmdSendShootResult(int cellId, int result) { SendCommandInternal("CmdSendShootResult", Ints(cellId, result)); }
	public void CallCmdSendShipSinked(int hitCell, int[] cells, int shipType, int shipVariant, int startCellId) { SendCommandInternal("CmdSendShipSinked", ShipArgs(hitCell, cells, shipType, shipVariant, startCellId)); }
	public void CallCmdPlayerLoose() { SendCommandInternal("CmdPlayerLoose", Ints()); }
	public void CallCmdSwitchToEnemyTurn(bool enemyMove) { SendCommandInternal("CmdSwitchToEnemyTurn", Flag(enemyMove)); }
	public void CallCmdPlayerInactive() { SendCommandInternal("CmdPlayerInactive", Ints()); }
	public void CallCmdRevengeRequest() { SendCommandInternal("CmdRevengeRequest", Ints()); }
	public void CallCmdStateChanged(int state) { SendCommandInternal("CmdStateChanged", Ints(state)); }

	/// <summary>
	/// The RPC senders reuse the same helpers, so each command and the RPC paired with it in the
	/// registrations carry the same layout.
	/// </summary>
	public void CallRpcPlayerReady() { SendRPCInternal("RpcPlayerReady", Ints()); }
	public void CallRpcReceiveShoot(int cellId) { SendRPCInternal("RpcReceiveShoot", Ints(cellId)); }
	public void CallRpcEnenyShowRemainShip(int hitCell, int[] cells, int shipType, int shipVariant, int startCellId) { SendRPCInternal("RpcEnenyShowRemainShip", ShipArgs(hitCell, cells, shipType, shipVariant, startCellId)); }
	public void CallRpcReceiveShootResult(int cellId, int result) { SendRPCInternal("RpcReceiveShootResult", Ints(cellId, result)); }
	public void CallRpcReceiveShipSinked(int hitCell, int[] cells, int shipType, int shipVariant, int startCellId) { SendRPCInternal("RpcReceiveShipSinked", ShipArgs(hitCell, cells, shipType, shipVariant, startCellId)); }
	public void CallRpcPlayerLoose() { SendRPCInternal("RpcPlayerLoose", Ints()); }
	public void CallRpcSwitchToPlayerTurn(bool playerMove) { SendRPCInternal("RpcSwitchToPlayerTurn", Flag(playerMove)); }
	public void CallRpcPlayerInactiven() { SendRPCInternal("RpcPlayerInactiven", Ints()); }
	public void CallRpcRevengeRequest() { SendRPCInternal("RpcRevengeRequest", Ints()); }
	public void CallRpcStateChanged(int state) { SendRPCInternal("RpcStateChanged", Ints(state)); }
}
