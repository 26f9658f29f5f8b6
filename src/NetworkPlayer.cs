/*
 * Relays a two-player match's events between clients. Each client calls a Cmd method on its own
 * player object, the server forwards the same arguments to all clients, and the matching Rpc
 * handler acts only on the non-local copy, so only the opponent's NetworkGameManager reacts. Start
 * registers each copy with NetworkGameManager as the local or enemy player, and OnDestroy clears
 * the enemy slot. The host counts down a synced move timer, and each change is routed to the
 * player's or the enemy's timer update.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.Networking;
public partial class NetworkPlayer : NetworkBehaviour
{
	/// <summary>
	/// The hook runs on clients when the server changes the value, and it must store the value
	/// itself, which is why OnChangeTimer assigns it.
	/// </summary>
	[SyncVar(hook = "OnChangeTimer")]
	public float m_moveTimer;
	private float _currentDtime = 0f;
	[SyncVar]
	public bool m_waitPlayerMove;
	/// <summary>
	/// At 60 fps about 30 frames add up to 0.5 s, and then m_moveTimer drops by the whole
	/// accumulated amount, so the synced value changes twice a second instead of every frame.
	/// </summary>
	public float _moveTimerInterval = 0.5f;
	private void OnDestroy()
	{
		// Only the remote player's object clears the enemy slot, and the local reference is left
		// in place.
		if (!base.isLocalPlayer && NetworkGameManager.Instance != null)
		{
			NetworkGameManager.Instance.m_EnemyNetPlayer = null;
		}
	}
	private void OnChangeTimer(float time)
	{
		m_moveTimer = time;
		if (base.isLocalPlayer)
		{
			NetworkGameManager.Instance.OnPlayerMoveTimerUpdate(time);
		}
		else
		{
			NetworkGameManager.Instance.OnEnemyMoveTimerUpdate(time);
		}
	}
	[ClientCallback]
	private void Start()
	{
		if (!NetworkClient.active)
		{
			return;
		}
		if (NetworkGameManager.Instance != null)
		{
			if (base.isLocalPlayer)
			{
				NetworkGameManager.Instance.m_localNetPlayer = this;
				// The host flag is passed before m_server is assigned, so the callee cannot rely
				// on m_server yet.
				NetworkGameManager.Instance.LocalPlayerFirstMove(base.isServer);
				NetworkGameManager.Instance.m_server = base.isServer;
			}
			else
			{
				NetworkGameManager.Instance.m_EnemyNetPlayer = this;
			}
		}
	}
	[ClientCallback]
	private void Update()
	{
		if (!NetworkClient.active)
		{
			return;
		}
		// Only the host's instances count down, and other clients see the result through the
		// SyncVar hook.
		if (base.isServer)
		{
			if (m_waitPlayerMove)
			{
				_currentDtime += Time.deltaTime;
				if (_currentDtime >= this._moveTimerInterval)
				{
					// Subtracting the accumulated time rather than the interval keeps the
					// overshoot past 0.5 s from being lost.
					m_moveTimer = m_moveTimer - _currentDtime;
					_currentDtime = 0;
				}
			}
		}
	}

	[Command]
	public void CmdPlayerReady()
	{
		CallRpcPlayerReady();
	}
	[ClientRpc]
	public void RpcPlayerReady()
	{
		// The sender's own copy also receives this call, and the check skips it so only the
		// opponent reacts.
		if (!base.isLocalPlayer)
		{
			NetworkGameManager.Instance.EnemyReady();
		}
	}

	[Command]
	public void CmdSendShoot(int cellId)
	{
		CallRpcReceiveShoot(cellId);
	}
	[ClientRpc]
	public void RpcReceiveShoot(int cellId)
	{
		if (!base.isLocalPlayer)
		{
			Debug.Log("RpcReceiveShoot" + cellId);
			NetworkGameManager.Instance.EnemyShoot(cellId);
		}
	}

	[Command]
	public void CmdEnenyShowRemainShip(int hitCell, int[] cells, int shipType, int shipVariant, int startCellId)
	{
		CallRpcEnenyShowRemainShip(hitCell, cells, shipType, shipVariant, startCellId);
	}
	[ClientRpc]
	public void RpcEnenyShowRemainShip(int hitCell, int[] cells, int shipType, int shipVariant, int startCellId)
	{
		if (!base.isLocalPlayer)
		{
			Debug.Log("++++ RpcEnenyShowRemainShip");
			NetworkGameManager.Instance.EnenyShowRemainShip(hitCell, cells, shipType, shipVariant, startCellId);
		}
	}
	[Command]
	public void CmdSendShootResult(int cellId, int result)
	{
		CallRpcReceiveShootResult(cellId, result);
	}

	[ClientRpc]
	public void RpcReceiveShootResult(int cellId, int result)
	{
		if (!base.isLocalPlayer)
		{
			NetworkGameManager.Instance.PlayerShootResult(cellId, result);
		}
	}

	[Command]
	public void CmdSendShipSinked(int hitCell, int[] cells, int shipType, int shipVariant, int startCellId)
	{
		CallRpcReceiveShipSinked(hitCell, cells, shipType, shipVariant, startCellId);
	}

	[ClientRpc]
	public void RpcReceiveShipSinked(int hitCell, int[] cells, int shipType, int shipVariant, int startCellId)
	{
		if (!base.isLocalPlayer)
		{
			NetworkGameManager.Instance.EnemyShipSinked(hitCell, cells, shipType, shipVariant, startCellId);
		}
	}
	[Command]
	public void CmdPlayerLoose()
	{
		Debug.Log("CmdPlayerInactive");
		CallRpcPlayerLoose();
	}
	[ClientRpc]
	public void RpcPlayerLoose()
	{
		if (!base.isLocalPlayer)
		{
			NetworkGameManager.Instance.EnemyLoose();
		}
	}

	[Command]
	public void CmdSwitchToEnemyTurn(bool enemyMove)
	{
		// The flag passes through unchanged, and the opponent applies it as its own shoot-move
		// state.
		CallRpcSwitchToPlayerTurn(enemyMove);
	}
	[ClientRpc]
	public void RpcSwitchToPlayerTurn(bool playerMove)
	{
		if (!base.isLocalPlayer)
		{
			NetworkGameManager.Instance.SetPlayerShootMove(playerMove);
		}
	}
	[Command]
	public void CmdPlayerInactive()
	{
		Debug.Log("CmdPlayerInactive");
		CallRpcPlayerInactiven();
	}

	[ClientRpc]
	public void RpcPlayerInactiven()
	{
		Debug.Log("CmdPlayerInactive");
		if (!base.isLocalPlayer)
		{
			NetworkGameManager.Instance.EnemyInactive();
		}
	}
	[Command]
	public void CmdRevengeRequest()
	{
		CallRpcRevengeRequest();
	}
	[ClientRpc]
	public void RpcRevengeRequest()
	{
		if (!base.isLocalPlayer)
		{
			NetworkGameManager.Instance.EnemyWantRevenge();
		}
	}

	[Command]
	public void CmdStateChanged(int state)
	{
		CallRpcStateChanged(state);
	}
	[ClientRpc]
	public void RpcStateChanged(int state)
	{
		if (!base.isLocalPlayer)
		{
			NetworkGameManager.Instance.EnemyStateChanged(state);
		}
	}
}
