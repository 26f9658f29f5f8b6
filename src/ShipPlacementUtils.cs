using UnityEngine;

public static class ShipPlacementUtils
{
    /// <summary>
    /// The position of the first board cell under the ship that is not hit yet, where the eyes can
    /// move; noFreeCell when every cell is hit.
    /// </summary>
    public static Vector3 GetBestPostionForEyes(Ship ship, out bool noFreeCell)
    {
        foreach (Cell cell in ship.Cells)
        {
            if (cell.cellKeeper != null && cell.cellKeeper.m_cell.state != Cell.CELL_STATE.HIT)
            {
                noFreeCell = false;
                return cell.cellKeeper.transform.position;
            }
        }

        noFreeCell = true;
        return ship.transform.position;
    }
}
