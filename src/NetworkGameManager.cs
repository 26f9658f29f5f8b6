/*
 * Relays one networked two-player battle between local battle notifiers and the two NetworkPlayer
 * objects. Events raised by the local notifier go out through the local network player's Cmd
 * calls, and public methods such as EnemyShoot or EnemyReady route incoming messages back to the
 * local or enemy notifier. Awake subscribes to the notifier events unless the game is local or a
 * restart is pending, and Dispose undoes this. A revenge rematch reloads the active scene but
 * keeps this manager and both network players alive, moving them into the new scene once it has
 * loaded.
 */
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Networking;
using UnityEngine.SceneManagement;

public class NetworkGameManager : MonoBehaviour {

    public BattleSystemNotofier m_localPlayer;
    public BattleSystemNotofier m_enemyPlayer;

    public GameSettingsSystem m_gameSettings;

    public NetworkPlayer m_localNetPlayer;
    public NetworkPlayer m_EnemyNetPlayer;

    public LobbySystemNotofier m_lobbyNotifier;

    public bool m_server;

    /// <summary>
    /// Set by the instance that subscribes in Awake, cleared in Dispose, and set again in
    /// OnSceneLoaded after a rematch reload.
    /// </summary>
    public static NetworkGameManager Instance = null;

    /// <summary>
    /// Static so it survives the scene reload: RestartGame sets it, so the new scene's own manager
    /// destroys itself in Awake and clears the flag, leaving the preserved instance in charge.
    /// </summary>
    private static bool m_restart = false;

    /// <summary>
    /// True only for the instance that subscribed, so a duplicate destroyed in Awake neither
    /// unsubscribes nor clears Instance in Dispose.
    /// </summary>
    private bool m_inited = false;

    private void Awake()
    {
        // Revenge flags are reset on every Awake, even on a duplicate that is about to destroy
        // itself.
        m_enemyPlayer.PlayerWantRevenge = false;
        m_localPlayer.PlayerWantRevenge = false;

        if (m_gameSettings.LocalGame||m_restart)
        {
            GameObject.Destroy(gameObject);
            m_restart = false;
        }
        else
        {
            m_inited = true;
            Instance = this;
            m_localPlayer.OnPlayerReady += OnPlayerReady;
            m_localPlayer.OnPlayerShoot += OnPlayerShoot;
            m_localPlayer.OnEnemyShootResult += OnEnemyShootResult;
            m_localPlayer.OnPlayerShipSinked += OnPlayerShipSinked;
            m_localPlayer.OnPlayerMoveTimerStart += PlayerMoveTimerStart;
            m_localPlayer.OnEnemyMove += EnemyMoveWait;
            m_localPlayer.OnPlayerMove += PlayerMoveWait;
            m_localPlayer.OnLoose += OnPlayerLoose;
            m_localPlayer.OnSwitchToPlayerMove += OnSwitchToPlayerMove;
            m_localPlayer.OnPlayerInactive += OnPlayerInactive;
            m_localPlayer.OnPlayerRevengeRequest += PlayerWantRevenge;
            m_localPlayer.OnPlayerStateChange += PlayerStateChanged;
            m_enemyPlayer.OnPlayerMoveTimerStart += EnemyMoveTimerStart;
            m_lobbyNotifier.OnConnectionLost += OnConnectionLost;
            m_localPlayer.OnEnemyShowShips += OnEnenyShowRemainShip;
        }
    }

    public void OnDestroy()
    {
        Dispose();
    }

    private void Dispose()
    {
        if (m_inited)
        {
            Instance = null;
            m_localPlayer.OnPlayerReady -= OnPlayerReady;
            m_localPlayer.OnPlayerShoot -= OnPlayerShoot;
            m_localPlayer.OnEnemyShootResult -= OnEnemyShootResult;
            m_localPlayer.OnPlayerShipSinked -= OnPlayerShipSinked;
            m_localPlayer.OnPlayerMoveTimerStart -= PlayerMoveTimerStart;
            m_localPlayer.OnEnemyMove -= EnemyMoveWait;
            m_localPlayer.OnPlayerMove -= PlayerMoveWait;
            m_localPlayer.OnLoose -= OnPlayerLoose;
            m_localPlayer.OnSwitchToPlayerMove -= OnSwitchToPlayerMove;
            m_localPlayer.OnPlayerInactive -= OnPlayerInactive;
            m_localPlayer.OnPlayerRevengeRequest -= PlayerWantRevenge;
            m_localPlayer.OnPlayerStateChange -= PlayerStateChanged;
            m_localPlayer.OnEnemyShowShips -= OnEnenyShowRemainShip;
            m_enemyPlayer.OnPlayerMoveTimerStart -= EnemyMoveTimerStart;
            m_lobbyNotifier.OnConnectionLost -= OnConnectionLost;
            m_restart = false;
        }
    }

    /// <summary>
    /// Only the server side draws the first turn; the client learns it through
    /// CallCmdSwitchToEnemyTurn.
    /// </summary>
    public void SetLocalNetworkPlayer(NetworkPlayer player)
    {
        m_localNetPlayer = player;
        if(m_localNetPlayer.isServer)
        {
            //set who go first
            SetFirstTurn();
        }
    }

    /// <summary>
    /// The network command takes int[], so the list is converted here, and EnenyShowRemainShip
    /// turns the array back into a list for the enemy notifier.
    /// </summary>
    public void OnEnenyShowRemainShip(int hitCell, List<int> cells, int shipType, int shipVariant, int startCellId)
    { 
        m_localNetPlayer.CallCmdEnenyShowRemainShip(hitCell, cells.ToArray(), shipType, shipVariant, startCellId);
    }
    public void EnenyShowRemainShip(int hitCell, int[] cells, int shipType, int shipVariant, int startCellId)
    { 
        m_enemyPlayer.EnenyShowRemainShip( hitCell, cells.ToList(), shipType, shipVariant, startCellId);
    }

    private void SetFirstTurn()
    {
        // The int overload of Random.Range excludes its upper bound, so it yields 0 to 98; values
        // 0 to 49 give the local player the first move, which is 50 of 99 outcomes.
        var playerFirst = UnityEngine.Random.Range(0, 99) < 50;
        m_localPlayer.SwitchToPlayerMove(playerFirst);
        // Also kept as the first move itself: right after a scene load the battle controller has not
        // subscribed yet, so the switch alone would be lost.
        LocalPlayerFirstMove(playerFirst);
        // The remote side receives the inverse flag: if the server moves first, the enemy's turn
        // flag is false.
        m_localNetPlayer.CallCmdSwitchToEnemyTurn(!playerFirst);
        // This first timer uses a fixed 30 seconds rather than m_gameSettings.NetworkMoveTime,
        // which EnemyMoveWait uses.
        PlayerMoveTimerStart(true, 30.0f);
    }

    public void LocalPlayerFirstMove(bool firstMove)
    {
        m_localPlayer.FirstMove = firstMove;
    }

    public void OnPlayerReady()
    {
        if(m_localNetPlayer != null)
        {
            m_localNetPlayer.CallCmdPlayerReady();
        }
    }

    public void EnemyReady()
    {
        m_enemyPlayer.PlayerReady = true;
    }

    private void OnPlayerShoot(int cellId)
    {
        if(m_localNetPlayer != null)
        {
            m_localNetPlayer.CallCmdSendShoot(cellId);
        }
    }

    public void EnemyShoot(int cellId)
    {
        m_enemyPlayer.PlayerShoot(cellId);
    }

    private void OnEnemyShootResult(int cellId, SHOOT_RESULT result)
    {
        if (m_localNetPlayer != null)
        {
            m_localNetPlayer.CallCmdSendShootResult(cellId, (int)result);
        }
    }

    public void PlayerShootResult(int cellId, int result)
    {
        m_localPlayer.PlayerShootResult(cellId, (SHOOT_RESULT)result);
    }

    private void OnPlayerShipSinked(int hitCell, List<int> cells, int shipType, int shipVariant, int startCellId)
    {
        if (m_localNetPlayer != null)
        {
            m_localNetPlayer.CallCmdSendShipSinked(hitCell, cells.ToArray(), shipType, shipVariant, startCellId);
        }
    }

    /// <summary>
    /// The received array is copied element by element into a list, because the notifier's
    /// EnemyShipSinked takes a List&lt;int&gt;.
    /// </summary>
    public void EnemyShipSinked(int hitCell, int[] cells, int shipType, int shipVariant, int startCellId)
    {
        List<int> list = new List<int>();
        foreach(var cell in cells)
        {
            list.Add(cell);
        }

        m_localPlayer.EnemyShipSinked(hitCell, list, shipType, shipVariant, startCellId);
    }


    /// <summary>
    /// With on true, it sets the local timer and clears the enemy's wait flag, so only the local
    /// player is shown as waiting. With on false, it only clears the local wait flag and leaves the
    /// timer value unchanged.
    /// </summary>
    private void PlayerMoveTimerStart(bool on, float time)
    {
        if (on)
        {
            if(m_localNetPlayer != null)
            {
                m_localNetPlayer.Networkm_moveTimer = time; 
            }
            if (m_EnemyNetPlayer != null)
            {
                m_EnemyNetPlayer.Networkm_waitPlayerMove = false;
            }
        }

        if (m_localNetPlayer != null)
        {
            m_localNetPlayer.Networkm_waitPlayerMove = on;
        }
    }

    /// <summary>
    /// Mirrors PlayerMoveTimerStart with the roles swapped. With on true, it starts the enemy timer
    /// and clears the local wait flag.
    /// </summary>
    private void EnemyMoveTimerStart(bool on, float time)
    {
        if (on)
        {
            if (m_EnemyNetPlayer != null)
            {
                m_EnemyNetPlayer.Networkm_moveTimer = time;
            }

            if (m_localNetPlayer != null)
            {
                m_localNetPlayer.Networkm_waitPlayerMove = false;
            }
        }

        if (m_EnemyNetPlayer != null)
        {
            m_EnemyNetPlayer.Networkm_waitPlayerMove = on;
        }
    }

    /// <summary>
    /// Sets the enemy's wait flag and sets its timer from the settings instead of a value passed by
    /// the event.
    /// </summary>
    private void EnemyMoveWait()
    {
        if (m_EnemyNetPlayer != null)
        {
            m_EnemyNetPlayer.Networkm_waitPlayerMove = true;
            m_EnemyNetPlayer.Networkm_moveTimer = m_gameSettings.NetworkMoveTime;
        }
    }

    private void PlayerMoveWait()
    {
        if (m_EnemyNetPlayer != null)
        {
            m_EnemyNetPlayer.Networkm_waitPlayerMove = false;
        }
    }

    public void OnPlayerMoveTimerUpdate(float time)
    {
        m_localPlayer.MoveTimerUpdate(time);
    }

    public void OnEnemyMoveTimerUpdate(float time)
    {
        m_enemyPlayer.MoveTimerUpdate(time);
    }

    public void OnPlayerLoose()
    {
        if (m_localNetPlayer != null)
        {
            m_localNetPlayer.CallCmdPlayerLoose();
        }
    }

    public void EnemyLoose()
    {
        m_localPlayer.PlayerWin();
    }

    public void SetPlayerShootMove(bool playerMove)
    {
        m_localPlayer.SwitchToPlayerMove(playerMove);
    }

    /// <summary>
    /// Only the instance marked m_server forwards turn switches, sending the opposite flag to the
    /// other side.
    /// </summary>
    private void OnSwitchToPlayerMove(bool playerMove)
    {
        if (m_server && m_localNetPlayer != null)
        {
            m_localNetPlayer.CallCmdSwitchToEnemyTurn(!playerMove);
        }
    }

    /// <summary>
    /// After the command is sent, m_localNetPlayer is nulled, so the null-guarded forwarders above
    /// become no-ops. The connection is closed even if no network player was set.
    /// </summary>
    private void OnPlayerInactive()
    {
        if (m_localNetPlayer != null)
        {
            m_localNetPlayer.CallCmdPlayerInactive();
            m_localPlayer.PlayerLost = true;
            m_localNetPlayer = null;
        }
        m_lobbyNotifier.CloseConnection();
    }

    public void EnemyInactive()
    {
        m_enemyPlayer.PlayerInactive();
        m_localPlayer.PlayerLost = true;
    }

    /// <summary>
    /// Both timer calls pass false, so both wait flags are cleared and the timer values are left as
    /// they were.
    /// </summary>
    private void OnConnectionLost()
    {
        Debug.Log("CmdPlayerInactive");
        PlayerMoveTimerStart(false, 0.0f);
        EnemyMoveTimerStart(false, 0.0f);
        m_localPlayer.PlayerLost = true;
    }

    /// <summary>
    /// Both network players must be set here, because DontDestroyOnLoad is called on their
    /// GameObjects. The sceneLoaded handler is added before the load starts so that it sees the new
    /// scene.
    /// </summary>
    private void RestartGame()
    {
        m_restart = true;
        m_gameSettings.RevengeRestart = true;
        DontDestroyOnLoad(gameObject);
        DontDestroyOnLoad(m_localNetPlayer.gameObject);
        DontDestroyOnLoad(m_EnemyNetPlayer.gameObject);
        SceneManager.sceneLoaded += OnSceneLoaded;
        SceneManager.LoadSceneAsync(SceneManager.GetActiveScene().name);
    }

    void OnSceneLoaded(Scene scene, LoadSceneMode mode)
    {
        SceneManager.sceneLoaded -= OnSceneLoaded;

        // DontDestroyOnLoad moves objects into a persistent scene. Parenting them under a new
        // object, which is created in the loaded active scene, and then unparenting them moves
        // them back into that scene, so they are no longer persistent.
        GameObject go = new GameObject();
        gameObject.transform.parent = go.transform;
        m_localNetPlayer.gameObject.transform.parent = go.transform;
        m_EnemyNetPlayer.gameObject.transform.parent = go.transform;

        gameObject.transform.parent = null;
        m_localNetPlayer.gameObject.transform.parent = null;
        m_EnemyNetPlayer.gameObject.transform.parent = null;
        GameObject.Destroy(go);

        Instance = this;
        // Only the server draws who moves first; the other side is sent the opposite flag.
        if (m_localNetPlayer.isServer)
            SetFirstTurn();
        m_gameSettings.RevengeRestart = false;
    }

    /// <summary>
    /// Sends the local request, then restarts only if the enemy's request has already arrived. If
    /// it has not, EnemyWantRevenge starts the restart when the enemy's request comes in.
    /// </summary>
    private void PlayerWantRevenge()
    {
        m_localNetPlayer.CallCmdRevengeRequest();
        if(m_enemyPlayer.PlayerWantRevenge)
        {
            RestartGame();
        }
    }

    /// <summary>
    /// Records the enemy's request, then restarts only if the local flag is already set. Whichever
    /// request arrives second triggers the reload.
    /// </summary>
    public void EnemyWantRevenge()
    {
        m_enemyPlayer.PlayerWantRevenge = true;
        if (m_localPlayer.PlayerWantRevenge)
        {
            RestartGame();
        }
    }

    /// <summary>
    /// The state enum travels as an int and is cast back in EnemyStateChanged.
    /// </summary>
    private void PlayerStateChanged(BATTLE_CONTROLLER_STATE state)
    {
        m_localNetPlayer.CallCmdStateChanged((int)state);
    }

    public void EnemyStateChanged(int state)
    {
        m_enemyPlayer.PlayerState = (BATTLE_CONTROLLER_STATE)state;
    }

}
