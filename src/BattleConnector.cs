/*
 * Links two BattleSystemNotofier instances in one scene so each acts as the other's opponent.
 * Readiness, shots, shot results, sunk ships and losses raised by one side are passed to the
 * matching method of the other. Start makes the subscriptions, and FinishBattle removes them all
 * when either side wins.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Pairs a cell id with the outcome of a shot on that cell.
/// </summary>
public struct CellHitResult
{
    public int CellId;
    public SHOOT_RESULT Result;

    public CellHitResult(int cellId, SHOOT_RESULT result)
    {
        CellId = cellId;
        Result = result;
    }
}

public class BattleConnector : MonoBehaviour
{
    public BattleSystemNotofier player1;
    public BattleSystemNotofier player2;

    [SerializeField] private GameObject _debugUI;

    void Start()
    {
        player1.OnPlayerReady += P1Ready;
        player2.OnPlayerReady += P2Ready;

        player1.OnPlayerShoot += P1Shoot;
        player2.OnPlayerShoot += P2Shoot;

        // Crossed: when player1 reports the result of a shot on its board, the result goes to
        // player2, whose P2Shoot sent that shot to player1.
        player1.OnEnemyShootResult += P2ShootResult;
        player2.OnEnemyShootResult += P1ShootResult;

        player1.OnPlayerShipSinked += P1ShipSinked;
        player2.OnPlayerShipSinked += P2ShipSinked;

        // A win on either side tears down the wiring; a loss instead tells the other side it won.
        player1.OnWin += new SimpeEvent(FinishBattle);
        player1.OnLoose += new SimpeEvent(P1Loose);
        player2.OnWin += new SimpeEvent(FinishBattle);
        player2.OnLoose += new SimpeEvent(P2Loose);

        // The debug UI is optional and is shown only when UiDebug.IS_DEBUG is set.
        if (_debugUI != null)
        {
            _debugUI.SetActive(UiDebug.IS_DEBUG);
        }
    }

    void FinishBattle()
    {
        player1.OnPlayerReady -= P1Ready;
        player2.OnPlayerReady -= P2Ready;

        player1.OnPlayerShoot -= P1Shoot;
        player2.OnPlayerShoot -= P2Shoot;

        player1.OnEnemyShootResult -= P2ShootResult;
        player2.OnEnemyShootResult -= P1ShootResult;

        player1.OnPlayerShipSinked -= P1ShipSinked;
        player2.OnPlayerShipSinked -= P2ShipSinked;

        player1.OnWin -= new SimpeEvent(FinishBattle);
        player1.OnLoose -= new SimpeEvent(P1Loose);
        player2.OnWin -= new SimpeEvent(FinishBattle);
        player2.OnLoose -= new SimpeEvent(P2Loose);
    }

    void P1Ready()
    {
        player2.EnemyReady = true;
    }

    void P2Ready()
    {
        player1.EnemyReady = true;
    }

    void P1Shoot(int cellId)
    {
        player2.EnemyShoot(cellId);
    }

    void P2Shoot(int cellId)
    {
        player1.EnemyShoot(cellId);
    }

    void P1ShootResult(int cellId, SHOOT_RESULT result)
    {
        player1.PlayerShootResult(cellId, result);
    }

    void P2ShootResult(int cellId, SHOOT_RESULT result)
    {
        player2.PlayerShootResult(cellId, result);
    }

    /// <summary>
    /// Sunk-ship details pass unchanged to the opponent's EnemyShipSinked.
    /// </summary>
    void P1ShipSinked(int hitCell, List<int> cells, int shipType, int shipVariant, int startCellId)
    {
        player2.EnemyShipSinked(hitCell, cells, shipType, shipVariant, startCellId);
    }

    void P2ShipSinked(int hitCell, List<int> cells, int shipType, int shipVariant, int startCellId)
    {
        player1.EnemyShipSinked(hitCell, cells, shipType, shipVariant, startCellId);
    }

    void P1Loose()
    {
        player2.PlayerWin();
    }

    void P2Loose()
    {
        player1.PlayerWin();
    }
}
