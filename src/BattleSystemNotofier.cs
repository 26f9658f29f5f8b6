/*
 * Central battle event hub stored as a ScriptableObject asset. Callers set its properties or call
 * its methods, and each one passes its arguments on to the matching delegate field when something
 * is subscribed. Beyond that null check and invoke, nothing here orders or interprets events. The
 * order and meaning of events are decided by whoever raises them and whoever listens. Turn and
 * state notify only when their value changes, while the readiness and revenge properties notify on
 * every assignment of true.
 */
using System.Collections.Generic;
using UnityEngine;


[CreateAssetMenu(fileName = "BattleSystemNotofier", menuName = "System/BattleSystemNotofier")]
public class BattleSystemNotofier : ScriptableObject
{
    /// <summary>
    /// Events are public delegate fields, not C# events, so besides += and -= any holder of the
    /// asset can assign or clear them. Every raising method checks for null first because a field
    /// with no subscribers is null.
    /// </summary>
    public SimpeEvent OnPlayerReady;
    public SimpeEvent OnEnemyReady;
    /// <summary>
    /// Private backing flags, written only by the PlayerReady and EnemyReady setters.
    /// </summary>
    bool m_playerReady;
    bool m_enemyReady;
    bool m_IsPlayerTurn;
    public ShootEvent OnPlayerShoot;
    public ShootEvent OnEnemyShoot;
    public StateEvent OnPlayerStateChange;
    BATTLE_CONTROLLER_STATE m_state;
    public ShootResultEvent OnEnemyShootResult;
    public ShootResultEvent OnPlayerShootResult;
    public ShipSinkedEvent OnPlayerShipSinked;
    public ShipSinkedEvent OnEnemyShipSinked;
    public ShipSinkedEvent OnPlayerShowShips;
    public ShipSinkedEvent OnEnemyShowShips;
    public SimpeEvent OnWin;
    public SimpeEvent OnLoose;
    public SimpeEvent OnCameraReady;
    public SimpeEvent OnPlayerMove;
    public SimpeEvent OnEnemyMove;


    public FloatEvent OnMoveTimerUpdate;
    public TimerStartEvent OnPlayerMoveTimerStart;

    public BooleanEvent OnSwitchToPlayerMove;
    public SimpeEvent OnPlayerInactive;

    public bool FirstMove = true;
    public bool PlayerLost;
    bool m_playerWantRevenge;

    /// <summary>
    /// Assigning the current value does nothing. Only a real change is stored and raises
    /// OnSwitchToPlayerMove with the new value, e.g. false to true sends true once, and a second
    /// true sends nothing.
    /// </summary>
    public bool IsPlayerTurn
    {
        get { return m_IsPlayerTurn; }
        set
        {
            if (value != m_IsPlayerTurn)
            {
                m_IsPlayerTurn = value;
                SwitchToPlayerMove(m_IsPlayerTurn);
            }
        }
    }
    /// <summary>
    /// OnPlayerStateChange fires only when the state actually differs, so reassigning the same
    /// state is silent.
    /// </summary>
    public BATTLE_CONTROLLER_STATE PlayerState
    {
        get { return m_state; }
        set
        {
            if (m_state != value)
            {
                m_state = value;

                if (OnPlayerStateChange != null)
                    OnPlayerStateChange(m_state);
            }
        }
    }

    public SimpeEvent OnPlayerRevengeRequest;

    /// <summary>
    /// There is no change check here: every assignment of true raises OnPlayerRevengeRequest again,
    /// while false is stored silently.
    /// </summary>
    public bool PlayerWantRevenge
    {
        get { return m_playerWantRevenge; }
        set
        {
            m_playerWantRevenge = value;
            if (m_playerWantRevenge)
            {
                if (OnPlayerRevengeRequest != null)
                    OnPlayerRevengeRequest.Invoke();
            }
        }
    }

    /// <summary>
    /// Each assignment of true raises OnPlayerReady, even if the flag was already true, and false
    /// only clears it. EnemyReady below follows the same rule.
    /// </summary>
    public bool PlayerReady
    {
        get => m_playerReady; set
        {
            m_playerReady = value;

            if (m_playerReady)
                if (OnPlayerReady != null) OnPlayerReady();

        }
    }

    public bool EnemyReady
    {
        get=>m_enemyReady; set
        {
            m_enemyReady = value;

            if (m_enemyReady)
                if (OnEnemyReady != null) OnEnemyReady();

        }
    }

    public void PlayerTurn()
    {
        if (OnPlayerMove != null)
            OnPlayerMove();
    }

    public void EnemyTurn()
    {
        if (OnEnemyMove != null)
            OnEnemyMove();
    }

    public void PlayerShoot(int cellId)
    {
        if (OnPlayerShoot != null)
            OnPlayerShoot(cellId);
    }

    public void EnemyShoot(int cellId)
    {
        if (OnEnemyShoot != null)
            OnEnemyShoot(cellId);
    }

    public void PlayerShootResult(int cellId, SHOOT_RESULT result)
    {
        if (OnPlayerShootResult != null)
            OnPlayerShootResult(cellId, result);
    }

    public void EnemyShootResult(int cellId, SHOOT_RESULT result)
    {
        if (OnEnemyShootResult != null)
            OnEnemyShootResult(cellId, result);
    }

    /// <summary>
    /// The four ship methods pass hitCell, the cell list, type, variant and start cell through
    /// unchanged. They differ only in which ShipSinkedEvent field they raise.
    /// </summary>
    public void PlayerShipSinked(int hitCell, List<int> cells, int shipType, int shipVariant, int startCellId)
    {
        if (OnPlayerShipSinked != null)
            OnPlayerShipSinked(hitCell, cells, shipType, shipVariant, startCellId);
    }

    public void PlayerShowRemainShip(int hitCell, List<int> cells, int shipType, int shipVariant, int startCellId)
    {
        if (OnPlayerShowShips != null)
            OnPlayerShowShips(hitCell, cells, shipType, shipVariant, startCellId);
    }

    public void EnenyShowRemainShip(int hitCell, List<int> cells, int shipType, int shipVariant, int startCellId)
    {
        if (OnEnemyShowShips != null)
            OnEnemyShowShips(hitCell, cells, shipType, shipVariant, startCellId);
    }

    public void EnemyShipSinked(int hitCell, List<int> cells, int shipType, int shipVariant, int startCellId)
    {
        if (OnEnemyShipSinked != null)
            OnEnemyShipSinked(hitCell, cells, shipType, shipVariant, startCellId);
    }

    public void PlayerWin()
    {
        if (OnWin != null)
            OnWin();
    }

    public void PlayerLoose()
    {
        if (OnLoose != null)
            OnLoose();
    }

    public void CameraReady()
    {
        if (OnCameraReady != null)
            OnCameraReady();
    }

    public void MoveTimerUpdate(float time)
    {
        if (OnMoveTimerUpdate != null)
            OnMoveTimerUpdate(time);
    }

    public void PlayerMoveTimerStart(bool on, float time)
    {
        if (OnPlayerMoveTimerStart != null)
            OnPlayerMoveTimerStart(on, time);
    }

    /// <summary>
    /// Public, so the switch can be raised directly; the IsPlayerTurn setter calls it only on a
    /// real change.
    /// </summary>
    public void SwitchToPlayerMove(bool playerMove)
    {
        if (OnSwitchToPlayerMove != null)
            OnSwitchToPlayerMove(playerMove);
    }

    public void PlayerInactive()
    {
        if (OnPlayerInactive != null)
            OnPlayerInactive();
    }
}
