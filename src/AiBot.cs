/*
 * Drives the computer opponent in a local game through BattleController's turn flow. On Start it
 * sets its strategy flags from SettingsSystem.BotAILevel and, if the enemy side is already ready,
 * clones the player's ships and auto-places them on its own board. Camera moves and animations are
 * replaced by immediate calls, and whenever the state is PLAYER_SHOOT it fires. It shoots first at
 * candidate cells queued around earlier hits, then at cells where the largest surviving enemy ship
 * still fits, and otherwise at any empty cell. Shot results arrive through OnPlayerShootResult,
 * which refills the candidates and narrows them to one axis after two adjacent hits; a sunk ship
 * clears the last-hit link.
 */
using System;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.Networking;
public class AiBot : BattleController {
    public ShipPlaceSystemNotofier m_playerShipNotifier;
    /// <summary>
    /// Candidate cells for chasing a hit ship. ShootResult appends empty neighbours of each hit,
    /// and BotWaitAndShoot drops cells that are no longer EMPTY before picking one at random.
    /// </summary>
    List<CellKeeper> m_cellToCheck = new List<CellKeeper>();
    public bool m_AdvancedFirstShoot = true;
    public bool m_BestAdvancedFirstShoot = true;
    /// <summary>
    /// Countdown length for the tiered best shot. m_toBestShoot is post-decremented and compared
    /// with zero, so a value of 3 lets the tiered pick run on every fourth advanced blind shot.
    /// </summary>
    public int m_BestAdvancedFirstShootInterval = 3;
    public bool m_ShootWithFreeBorders = true;
    /// <summary>
    /// Latest hit of the current chase. ShootResult checks whether a new hit is one of its
    /// neighbours to find the ship's axis, and ShipSinkedEvent clears it.
    /// </summary>
    CellKeeper m_lastHitCell;
    private int m_toBestShoot;

    enum SHIP_DIRECTION {
        UNKNOWN = 0,
        HORIZONTAL = 1,
        VERTICAL = 2
    }
    SHIP_DIRECTION m_targetDirection;

    bool m_AiInProgress = false;
    /// <summary>
    /// Outside a local game the bot destroys itself; otherwise it resets both ready flags and
    /// subscribes to shot, sink and end events, which UnsubscribeOnFinish removes again.
    /// </summary>
    void Awake() {
        if (m_GameSettings.LocalGame) {
            m_toBestShoot = m_BestAdvancedFirstShootInterval;
            m_shipNotifier.ClearShips();
            m_battleSystem.PlayerReady = false;
            m_battleSystem.EnemyReady = false;
            m_battleSystem.OnPlayerShootResult += ShootResult;
            m_battleSystem.OnEnemyShipSinked += ShipSinkedEvent;
            m_battleSystem.OnWin += UnsubscribeOnFinish;
            m_battleSystem.OnLoose += UnsubscribeOnFinish;
        }
        else
            Destroy(this.gameObject);
    }

    /// <summary>
    /// Levels above 1 turn on all three smarter strategies and lower levels turn them all off,
    /// overriding whatever the fields held.
    /// </summary>
    protected override void Start() {

        if (SettingsSystem.BotAILevel > 1) {
            m_AdvancedFirstShoot = true;
            m_BestAdvancedFirstShoot = true;
            m_ShootWithFreeBorders = true;
        }
        else {
            m_AdvancedFirstShoot = false;
            m_BestAdvancedFirstShoot = false;
            m_ShootWithFreeBorders = false;
        }

        base.Start();
        m_battleSystem.FirstMove = false;
        m_shipNotifier.ClearShips();
        if (m_battleSystem.EnemyReady)
            this.PrepareField();

    }

    /// <summary>
    /// Forcing level 3 makes PrepareField use AutoPlaceAdvanced, and the player side is then marked
    /// ready.
    /// </summary>
    void SupportBotPrepare() {
        SettingsSystem.BotAILevel = 3;
        PrepareField();
        m_battleSystem.PlayerReady = true;
    }

    /// <summary>
    /// Removes all four subscriptions made in Awake, itself included, so a later win or loss event
    /// does not call it again.
    /// </summary>
    void UnsubscribeOnFinish() {
        m_battleSystem.OnPlayerShootResult -= ShootResult;
        m_battleSystem.OnEnemyShipSinked -= ShipSinkedEvent;
        m_battleSystem.OnWin -= UnsubscribeOnFinish;
        m_battleSystem.OnLoose -= UnsubscribeOnFinish;
    }

    /// <summary>
    /// Only hits update the hunt state. Border indices 0 and 4 are treated as the vertical
    /// neighbours and 2 and 6 as the horizontal ones.
    /// </summary>
    void ShootResult(int cellId, SHOOT_RESULT result) {
        if (result == SHOOT_RESULT.HIT) {
            // An empty candidate list means no chase is running, so this hit starts a new one with
            // an unknown axis.
            if (m_cellToCheck.Count == 0) {
                m_targetDirection = SHIP_DIRECTION.UNKNOWN;
            }
            // A hit next to the previous hit fixes the axis: hitting along 0/4 sets VERTICAL,
            // any other neighbour sets HORIZONTAL, then candidates on the crossing axis are
            // dropped.
            if (m_lastHitCell != null && m_targetDirection == SHIP_DIRECTION.UNKNOWN) {
                for (int i = 0; i < m_lastHitCell.m_cell.BorderCell.Length; i++) {
                    Cell cell = m_lastHitCell.m_cell.BorderCell[i];
                    if (cell != null && cell.Id == cellId) {
                        if (i == 0 || i == 4)
                            m_targetDirection = SHIP_DIRECTION.VERTICAL;
                        else
                            m_targetDirection = SHIP_DIRECTION.HORIZONTAL;
                        break;
                    }
                }

                // If the new hit is not a neighbour of the last one, the axis stays UNKNOWN and
                // this loop removes nothing.
                for (int i = 0; i < m_lastHitCell.m_cell.BorderCell.Length; i++) {
                    Cell cell = m_lastHitCell.m_cell.BorderCell[i];
                    if (cell != null) {
                        bool needClear = false;

                        if (m_targetDirection == SHIP_DIRECTION.HORIZONTAL) {
                            if (i == 0 || i == 4)
                                needClear = true;
                        }

                        if (m_targetDirection == SHIP_DIRECTION.VERTICAL) {
                            if (i == 2 || i == 6)
                                needClear = true;
                        }

                        if (needClear && m_cellToCheck.Contains(cell.cellKeeper))
                            m_cellToCheck.Remove(cell.cellKeeper);
                    }

                }

            }


            // The cell held in m_CellWaitResultAnimation becomes the new anchor. If it or its
            // neighbour array is missing, no candidates are queued.
            m_lastHitCell = m_CellWaitResultAnimation;
            if (m_lastHitCell == null || m_lastHitCell.m_cell == null || m_lastHitCell.m_cell.BorderCell == null)
                return;
            // Queues EMPTY neighbours on the allowed axis: with UNKNOWN, indices 0, 2, 4 and 6;
            // with VERTICAL, only 0 and 4; with HORIZONTAL, only 2 and 6. Other indices are never
            // queued. No Contains check is made, so a cell next to two hits can be queued twice
            // and weigh more in the random pick. BotWaitAndShoot removes every copy once the cell
            // is no longer EMPTY.
            for (int i = 0; i < m_lastHitCell.m_cell.BorderCell.Length; i++) {
                Cell cell = m_lastHitCell.m_cell.BorderCell[i];
                if (cell != null && cell.state == Cell.CELL_STATE.EMPTY) {
                    if (m_targetDirection == SHIP_DIRECTION.VERTICAL || m_targetDirection == SHIP_DIRECTION.UNKNOWN) {
                        if (i == 0 || i == 4) {
                            m_cellToCheck.Add(cell.cellKeeper);
                            continue;
                        }
                    }

                    if (m_targetDirection == SHIP_DIRECTION.HORIZONTAL || m_targetDirection == SHIP_DIRECTION.UNKNOWN) {
                        if (i == 2 || i == 6)
                            m_cellToCheck.Add(cell.cellKeeper);
                    }
                }
            }


        }
    }

    /// <summary>
    /// A sunk ship ends the chase so the next hit does not narrow candidates around its cells.
    /// </summary>
    void ShipSinkedEvent(int hitCell, List<int> cells, int shipType, int shipVariant, int startCellId) {
        m_lastHitCell = null;
    }

    /// <summary>
    /// Any pending animation timer is zeroed and finished at once, so the bot never waits on
    /// animations before its next shot.
    /// </summary>
    protected override void Update() {
        if (m_animationPlayTimer > 0) {
            m_animationPlayTimer = 0;
            FinishAnimation();
        }
        if (m_state == BATTLE_CONTROLLER_STATE.PLAYER_SHOOT && m_AiInProgress == false)
            BotShoot();
    }

    protected override void Hover() { }

    /// <summary>
    /// Runs only once: after PlayerReady is set, later calls return early. The bot then waits for
    /// the opponent's shot.
    /// </summary>
    protected override void StartBattle() {
        if (m_battleSystem.PlayerReady)
            return;
        if (m_battleSystem.EnemyReady)
            this.PrepareField();
        m_battleSystem.PlayerReady = true;
        m_state = BATTLE_CONTROLLER_STATE.WAIT_ENEMY_SHOOT;
        m_battleSystem.PlayerState = m_state;
    }

    /// <summary>
    /// Clones the player's ships, frees their places and auto-places them on the bot's board. Below
    /// level 3 the plain placer is used, from level 3 the advanced one. A failed placement is
    /// retried once, and the retry's result is returned.
    /// </summary>
    bool PrepareField() {
        CreateShips();
        ShipKeeper[] ships = m_shipNotifier.GetAllShips();
        foreach (ShipKeeper sk in ships) {
            ShipPlacer.ShipReleasePlace(sk);
        }
        if (SettingsSystem.BotAILevel < 3) {
            if (ShipPlacer.AutoPlace(ships, m_PlayerBoard.Board) != true) {
                return ShipPlacer.AutoPlace(ships, m_PlayerBoard.Board);
            }
        } else {
            if (ShipPlacer.AutoPlaceAdvanced(ships, m_PlayerBoard.Board) != true) {
                return ShipPlacer.AutoPlaceAdvanced(ships, m_PlayerBoard.Board);
            }
        }

        return true;
    }

    /// <summary>
    /// Each clone is registered with the bot's own notifier, so GetAllShips in PrepareField returns
    /// the clones rather than the player's ships.
    /// </summary>
    private void CreateShips() {
        ShipKeeper[] sks = m_playerShipNotifier.GetAllShips();
        foreach (ShipKeeper sk in sks) {
            GameObject newGO = Instantiate(sk.gameObject);
            ShipKeeper newSk = newGO.GetComponent<ShipKeeper>();
            newSk.m_shipNotifier = m_shipNotifier;
            // The clone takes the source ship's variant, so its cells and orientation match it.
            newSk.VariantNumber = sk.VariantNumber;
            m_shipNotifier.AddShip(newSk);
        }
    }

    /// <summary>
    /// If placement fails even after PrepareField's retry, the application quits; success marks the
    /// enemy side ready.
    /// </summary>
    void Prepare() {
        if (this.PrepareField() != true) {
            Application.Quit();
        } else
            m_battleSystem.EnemyReady = true;
    }

    /// <summary>
    /// Returns while a previous shot still awaits its result animation, so no second shot is
    /// started meanwhile.
    /// </summary>
    void BotShoot() {
        if (m_CellWaitResultAnimation != null)
            return;
        BotWaitAndShoot();
    }

    void BotWaitAndShoot() {
        List<CellKeeper> toRemove = new List<CellKeeper>();

        foreach (CellKeeper ck in m_cellToCheck) {
            if (ck != null && ck.m_cell.state != Cell.CELL_STATE.EMPTY)
                toRemove.Add(ck);
        }

        foreach (CellKeeper ck in toRemove) {
            m_cellToCheck.Remove(ck);
        }

        bool blindShoot = true;
        if (m_cellToCheck.Count > 0) {
            // Random.Range with ints excludes the upper bound, so Count lets every candidate be
            // picked.
            CellKeeper ck = m_cellToCheck[UnityEngine.Random.Range(0, m_cellToCheck.Count)];
            blindShoot = false;
            this.FireTo(ck);
        }

        // Reached only when no chase shot was fired. The largest remaining ship is the one whose
        // fit is tested; on a tie, the first in the list is kept.
        if (blindShoot && m_AdvancedFirstShoot && m_enemyShipsLeft.Count > 0) {
            ShipKeeper shipToFit = m_enemyShipsLeft[0];
            foreach (ShipKeeper ship in m_enemyShipsLeft) {
                if (shipToFit.ship.Cells.Count < ship.ship.Cells.Count) {
                    shipToFit = ship;
                }
            }

            List<Cell> cellToShoot = new List<Cell>();
            List<CellKeeper> cksToMove;
            foreach (Cell cell in m_EnemyBoard.Board) {
                if (cell.state == Cell.CELL_STATE.EMPTY) {
                    cksToMove = new List<CellKeeper>();
                    // A cell qualifies if the ship fits there in its current variant or after one
                    // NextVariant. The variant change is not undone, so later cells are tested
                    // starting from the switched variant.
                    if (ShipPlacer.TryPlace(cell.cellKeeper, shipToFit, ref cksToMove, true)) {
                        cellToShoot.Add(cell);
                    } else {
                        shipToFit.NextVariant();
                        if (ShipPlacer.TryPlace(cell.cellKeeper, shipToFit, ref cksToMove, true)) {
                            cellToShoot.Add(cell);
                        }
                    }
                }
            }


            if (cellToShoot.Count > 0) {
                if (m_BestAdvancedFirstShoot) {
                    // Post-decrement: starting from 3, the checks see 3, 2, 1 and then 0. The
                    // tiered pick therefore runs on the fourth advanced blind shot, and the
                    // countdown is reset.
                    if (m_toBestShoot-- <= 0) {
                        m_toBestShoot = m_BestAdvancedFirstShootInterval;
                        List<Cell> bestCells = new List<Cell>();
                        List<Cell> goodCells = new List<Cell>();
                        List<Cell> okCells = new List<Cell>();

                        foreach (Cell c in cellToShoot) {
                            // Counts free neighbours at indices 0, 2, 4 and 6. A null neighbour
                            // does not count, so a cell with a missing neighbour scores at most 3.
                            // Cells scoring 0 or 1 join no tier, and if every tier is empty the
                            // plain pick below is used.
                            int borderCountFree = 0;
                            if (c.BorderCell[0] != null && c.BorderCell[0].state == Cell.CELL_STATE.EMPTY)
                                borderCountFree += 1;
                            if (c.BorderCell[2] != null && c.BorderCell[2].state == Cell.CELL_STATE.EMPTY)
                                borderCountFree += 1;
                            if (c.BorderCell[4] != null && c.BorderCell[4].state == Cell.CELL_STATE.EMPTY)
                                borderCountFree += 1;
                            if (c.BorderCell[6] != null && c.BorderCell[6].state == Cell.CELL_STATE.EMPTY)
                                borderCountFree += 1;
                            if (borderCountFree == 4)
                                bestCells.Add(c);
                            if (borderCountFree == 3)
                                goodCells.Add(c);
                            if (borderCountFree == 2)
                                okCells.Add(c);
                        }
                        if (bestCells.Count > 0) {
                            Cell cellToFire = GetCellWithFreeBorders(bestCells);
                            blindShoot = false;
                            FireTo(cellToFire.cellKeeper);
                        } else if (goodCells.Count > 0) {
                            Cell cellToFire = GetCellWithFreeBorders(goodCells);
                            blindShoot = false;
                            FireTo(cellToFire.cellKeeper);
                        } else if (okCells.Count > 0) {
                            Cell cellToFire = GetCellWithFreeBorders(okCells);
                            blindShoot = false;
                            FireTo(cellToFire.cellKeeper);
                        }

                    }
                }
                if (blindShoot) {
                    Cell cellToFire = GetCellWithFreeBorders(cellToShoot);
                    blindShoot = false;
                    FireTo(cellToFire.cellKeeper);
                }
            }
        }

        // Fallback when no chase shot fired and the advanced pick is off or found no fitting cell:
        // any EMPTY cell may be chosen.
        if (blindShoot) {
            List<Cell> cellToShoot = new List<Cell>();
            foreach (Cell c in m_EnemyBoard.Board) {
                if (c.state == Cell.CELL_STATE.EMPTY)
                    cellToShoot.Add(c);
            }
            if (cellToShoot.Count > 0) {
                Cell target = GetCellWithFreeBorders(cellToShoot);
                this.FireTo(target.cellKeeper);
            }
        }
        m_AiInProgress = false;
    }

    /// <summary>
    /// Every caller checks that the list is non-empty, which the random indexing below relies on.
    /// </summary>
    Cell GetCellWithFreeBorders(List<Cell> sourceCells) {
        Cell targetCell = null;
        List<Cell> freeBorder = new List<Cell>();
        // Integer Random.Range excludes 99, so 30 of the 99 values 0..98 pass. That gives about a
        // 30.3% chance to prefer an edge cell.
        bool edgeCell = UnityEngine.Random.Range(0, 99) < 30;

        if (m_ShootWithFreeBorders) {
            // A cell has a free border if any neighbour, at any index, is null or EMPTY. With
            // m_ShootWithFreeBorders off this list stays empty, and the pick comes straight from
            // sourceCells.
            for (int i = 0; i < sourceCells.Count; i++) {
                Cell cell = sourceCells[i];
                for (int j = 0; j < cell.BorderCell.Length; j++) {
                    if (cell.BorderCell[j] != null && cell.BorderCell[j].state != Cell.CELL_STATE.EMPTY)
                        continue;
                    freeBorder.Add(cell);
                    break;
                }
            }
        }

        if (freeBorder.Count > 0) {
            if (edgeCell) {
                targetCell = GetEdgeCell(freeBorder);
            } else
                targetCell = freeBorder[UnityEngine.Random.Range(0, freeBorder.Count)];
        } else if (edgeCell) {
            targetCell = GetEdgeCell(sourceCells);
        } else
            targetCell = sourceCells[UnityEngine.Random.Range(0, sourceCells.Count)];
        return targetCell;
    }

    /// <summary>
    /// Prefers cells with at least one null neighbour and falls back to a uniform random pick from
    /// all of sourceCells.
    /// </summary>
    Cell GetEdgeCell(List<Cell> sourceCells) {
        Cell targetCell = null;
        List<Cell> edgeBorderCell = new List<Cell>();
        for (int i = 0; i < sourceCells.Count; i++) {
            Cell cell = sourceCells[i];
            for (int j = 0; j < cell.BorderCell.Length; j++) {
                if (cell.BorderCell[j] == null) {
                    edgeBorderCell.Add(cell);
                    break;
                }
            }
        }
        if (edgeBorderCell.Count > 0) {
            targetCell = edgeBorderCell[UnityEngine.Random.Range(0, edgeBorderCell.Count)];
        } else
            targetCell = sourceCells[UnityEngine.Random.Range(0, sourceCells.Count)];
        return targetCell;
    }


    /// <summary>
    /// The camera move is skipped: the state is set and CameraReady is called at once. The other
    /// three move overrides below do the same.
    /// </summary>
    protected override void MoveToShootPos(bool isFirstMove = false) {
        State = BATTLE_CONTROLLER_STATE.MOVE_TO_SHOOT_POS;
        CameraReady();
    }

    protected override void MoveToPlayPlayerShootAnimPos() {
        State = BATTLE_CONTROLLER_STATE.MOVE_TO_PLAYER_SHOOT_ANIMATION_POS;
        CameraReady();
    }

    protected override void MoveToWatchEnemyMovePos() {
        State = BATTLE_CONTROLLER_STATE.MOVE_TO_WATCH_ENEMY_MOVE_POS;
        CameraReady();
    }

    protected override void MoveToEnemyShootAnimPos() {
        State = BATTLE_CONTROLLER_STATE.MOVE_TO_ENEMY_SHOOT_ANIMATION_POS;
        CameraReady();
    }

}
