/*
 * Runs a guided ship-placement tutorial as one coroutine. StartTutorial stores the settings system
 * and the finish callback, then ITutorial leads the player through four steps in a fixed order:
 * drag one chosen ship onto the board, press the rotate button, press the auto button, then press
 * the start button. Between steps it switches which ship colliders can be hit and moves a 3D or UI
 * TutorialCursor over the next target. It then waits on _wasTrigger, which OnTrigger sets from
 * whichever button listener is attached at that moment. The helpers keep the dragged ship in
 * variant 0 and can re-place it near a board edge after the rotate step.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class Tutorial : MonoBehaviour
{
    /// <summary>
    /// Invoked once, at the very end of ITutorial after the start button is pressed.
    /// </summary>
    private Action _onFinish;
    [SerializeField]
    private TutorialCursor _cursorIn3d;
    [SerializeField]
    private TutorialCursor _cursorInUI;

    [SerializeField]
    private ShipPlacer _shipPlacer;

    [SerializeField]
    private RectTransform _rotateBtn;
    [SerializeField]
    private RectTransform _autoBtn;
    [SerializeField]
    private RectTransform _start;

    [SerializeField]
    private BoardSystem _board;

    private SettingsSystem SettingsSystem;

    /// <summary>
    /// The one ship the player is guided to drag. The ship placer picks it when the coroutine
    /// starts, and every helper below reads it.
    /// </summary>
    private ShipKeeper _targetToDrag;

    /// <summary>
    /// Set by OnTrigger from the button being listened to. Each wait loop polls it, and the code
    /// sets it back to false before it arms the next button.
    /// </summary>
    private bool _wasTrigger;

    public void StartTutorial(Action onFinishTutorial, SettingsSystem settingsSystem)
    {
        SettingsSystem = settingsSystem;
        _onFinish = onFinishTutorial;
        StartCoroutine(ITutorial());
    }

    /// <summary>
    /// True only when every cell of the dragged ship is linked to a board cell keeper. An empty
    /// cell list also yields true.
    /// </summary>
    private bool CanBePlacedDragShip()
    {
        var targetCells = _targetToDrag.ship.Cells;
        for (int i = 0; i < targetCells.Count; i++)
        {
            if (targetCells[i].cellKeeper == null)
                return false;
        }

        return true;
    }

    private IEnumerator ITutorial()
    {
        _targetToDrag = _shipPlacer.GetShipForTutorial();
        _autoBtn.GetComponent<Button>().interactable = false;

        // Order matters here. All ship colliders go off first and then the target's collider goes
        // on, so the target stays grabbable even if its collider is one that EnableAllShips turned
        // off.
        EnableAllShips(false);
        SetEnableTarget(true);

        yield return new WaitForSeconds(1f);

        _cursorIn3d.gameObject.SetActive(true);
        _cursorInUI.gameObject.SetActive(false);

        // The 3D cursor starts 10 units along -Z from the ship. It sweeps +10 along X every 2 s
        // and restarts forever, since SetLoops(-1) keeps it going until the DOKill below.
        _cursorIn3d.transform.position = _targetToDrag.transform.position + Vector3.back * 10;
        _cursorIn3d.transform.DOMoveX(_cursorIn3d.transform.position.x + 10, 2f).SetLoops(-1).SetEase(Ease.InOutQuad);

        bool exit = false;
        // Each frame the ship is forced back to variant 0. The loop ends once the ship is on the
        // board and at least one of its cells has a cell keeper, not necessarily all of them;
        // CanBePlacedDragShip later checks every cell.
        while (!exit)
        {
            ForceToBeTargetInOneVariant();

            if (_targetToDrag.OnBoard)
            {
                var targetCells = _targetToDrag.ship.Cells;
                for (int i = 0; i < targetCells.Count; i++)
                {
                    if (targetCells[i].cellKeeper == null)
                        continue;

                    exit = true;
                }
            }

            yield return null;
        }

        // One frame passes between the last check and leaving the loop, so the variant is forced
        // again here.
        ForceToBeTargetInOneVariant();

        SettingsSystem.TutorialPased();
        SetEnableTarget(false);

        // Read before the 3D cursor is hidden, so the UI cursor appears at the same screen spot.
        // Camera.main must exist.
        Vector3 cursorPos = Camera.main.WorldToScreenPoint(_cursorIn3d.transform.position);

        _cursorIn3d.transform.DOKill();
        _cursorIn3d.gameObject.SetActive(false);
        _cursorInUI.gameObject.SetActive(true);

        _cursorInUI.transform.position = cursorPos;
        _cursorInUI.transform.DOMove(_rotateBtn.transform.position, 1f).SetEase(Ease.InOutQuad);
        _cursorInUI.AnimationPress();

        // Until the matching RemoveListener below, any rotate click sets _wasTrigger.
        _rotateBtn.GetComponent<Button>().onClick.AddListener(OnTrigger);

        while (!_wasTrigger)
        {
            yield return null;
        }

        yield return new WaitForSeconds(0.5f);
        SetEnableTarget(false);
        EnableAllShips(false);

        // After the rotate click, if any ship cell has no cell keeper,
        // UpdateTargetToCorrectPosition tries to move the ship.
        if (!CanBePlacedDragShip())
        {
            UpdateTargetToCorrectPosition();
        }

        EnableAllShips(false);

        // Cleared before the auto button's listener is attached, so the rotate click does not
        // satisfy the next wait.
        _wasTrigger = false;
        _rotateBtn.GetComponent<Button>().onClick.RemoveListener(OnTrigger);
        _rotateBtn.GetComponent<Button>().interactable = false;

        _autoBtn.GetComponent<Button>().interactable = true;

        // DOComplete before DOKill makes the running move end at its target position before the
        // new move starts.
        _cursorInUI.transform.DOComplete();
        _cursorInUI.transform.DOKill();
        _cursorInUI.transform.DOMove(_autoBtn.transform.position, 0.5f);
        _cursorInUI.AnimationPress();

        _autoBtn.GetComponent<Button>().onClick.AddListener(OnTrigger);

        while (!_wasTrigger)
        {
            yield return null;
        }

        EnableAllShips(false);
        _autoBtn.GetComponent<Button>().onClick.RemoveListener(OnTrigger);

        yield return new WaitForSeconds(1f);

        // The cursor aims 20 units above the start button's pivot.
        var pos = _start.transform.position + Vector3.up * 20;

        _cursorInUI.transform.DOComplete();
        _cursorInUI.transform.DOKill();
        _cursorInUI.transform.DOMove(pos, 0.5f).SetEase(Ease.InOutQuad);
        _cursorInUI.AnimationPress();

        // _wasTrigger is still true from the auto click. Clearing it before attaching the start
        // listener keeps the next loop waiting.
        _wasTrigger = false;

        _start.GetComponent<Button>().onClick.AddListener(OnTrigger);

        while (_wasTrigger == false)
        {
            yield return null;
        }

        // All colliders are turned back on before control returns through the finish callback.
        SetEnableTarget(true);
        EnableAllShips(true);
        _start.GetComponent<Button>().onClick.RemoveListener(OnTrigger);

        _onFinish.Invoke();
    }

    /// <summary>
    /// Assumes every ship has at least two entries in shipAllVariants, each with a CapsuleCollider.
    /// </summary>
    private void EnableAllShips(bool val)
    {
        var ships = _shipPlacer.GetAllShips();
        foreach (var ship in ships)
        {
            ship.shipAllVariants[0].GetComponent<CapsuleCollider>().enabled = val;
            ship.shipAllVariants[1].GetComponent<CapsuleCollider>().enabled = val;
        }
    }

    private void SetEnableTarget(bool enable)
    {
        _targetToDrag.ship.GetComponent<CapsuleCollider>().enabled = enable;
    }

    /// <summary>
    /// Sets every board cell's visual effect to FREE, so every cell must carry a cell keeper.
    /// </summary>
    private void ClearBoard()
    {
        var board = _board.Board;
        for (int i = 0; i < board.Length; i++)
        {
            board[i].cellKeeper.SetVisualEffect(CellKeeper.VISUAL_EFFECT.FREE);
        }
    }

    /// <summary>
    /// The anchor is the first ship cell's keeper, or the last cell's when the first is off the
    /// board. Only anchors near the edges move the ship: x &gt;= 7 re-places it at column 7 and x
    /// &lt;= 2 at column 1, keeping the anchor's y. For example, an anchor at (8, 4) tries (7, 4),
    /// and x from 3 to 6 leaves the ship as it is.
    /// </summary>
    private void UpdateTargetToCorrectPosition()
    {
        var shipCells = _targetToDrag.ship.Cells;

        CellKeeper anchorCell = shipCells[0].cellKeeper;
        if (anchorCell == null)
        {
            anchorCell = shipCells[shipCells.Count - 1].cellKeeper;
        }

        var board = _board.Board;
        if (anchorCell.m_cell.position.x >= 7)
        {
            ClearBoard();
            UpdateToPosition(board, 7, anchorCell.m_cell.position.y);
        }

        if (anchorCell.m_cell.position.x <= 2)
        {
            ClearBoard();
            UpdateToPosition(board, 1, anchorCell.m_cell.position.y);
        }
    }

    /// <summary>
    /// In variant 1 the target releases its cells, switches with NextVariant and takes cells again,
    /// after the board highlights are cleared. Any other variant number is left alone.
    /// </summary>
    private void ForceToBeTargetInOneVariant()
    {
        if (_targetToDrag.VariantNumber == 1)
        {
            ClearBoard();
            ShipPlacer.ShipReleasePlace(_targetToDrag);

            _targetToDrag.NextVariant();
            ShipPlacer.ShipTakePlace(_targetToDrag, true);
        }
    }

    /// <summary>
    /// Scans the whole board for the cell at (x, y). For that cell the ship's cells are released
    /// and TryPlace is tried there; cells are taken again only when TryPlace returns true.
    /// </summary>
    private void UpdateToPosition(Cell[] board, int x, int y)
    {
        for (int i = 0; i < board.Length; i++)
        {
            if(board[i].position.x == x && board[i].position.y == y)
            {
                List<CellKeeper> outCells = new List<CellKeeper>();

                ShipPlacer.ShipReleasePlace(_targetToDrag);
                if (ShipPlacer.TryPlace(board[i].cellKeeper, _targetToDrag, ref outCells, false))
                {
                    ShipPlacer.ShipTakePlace(_targetToDrag, true);
                }
            }
        }
    }

    /// <summary>
    /// Shared listener for the rotate, auto and start buttons. Each button gets it added and
    /// removed around its own wait.
    /// </summary>
    private void OnTrigger()
    {
        _wasTrigger = true;
    }
}
