/*
 * Tracks the player's ships during placement and reports whether all are on the board. Ships
 * register through AddShip and leave through RemoveShip. ShipPlaceToBoard raises
 * OnShipPlaceOnBoard and then scans each registered ship's OnBoard flag. It raises OnShipsNotReady
 * at the first ship off the board, or OnAllShipsReady if there is none. ShipRemoveFromBoard only
 * raises its own event and does not recheck readiness.
 */
using System.Collections.Generic;
using UnityEngine;
using System;

public delegate void ShipPlaceEvent(ShipKeeper shipKeeper);

[CreateAssetMenu(fileName = "ShipPlaceSystemNotofier", menuName = "System/ShipPlaceSystemNotofier")]
public class ShipPlaceSystemNotofier : ScriptableObject
{

    public ShipPack m_ShipPack;
    public List<ShipKeeper> m_AllShips = new List<ShipKeeper>();
    public event ShipPlaceEvent OnShipRemoveFromBoard;
    public event ShipPlaceEvent OnShipPlaceOnBoard;
    public event SimpeEvent OnAllShipsReady;
    public event SimpeEvent OnShipsNotReady;

    public ShipKeeper[] GetAllShips()
    {
        return m_AllShips.ToArray();
    }

    public void ClearShips()
    {
        m_AllShips.Clear();
    }

    public void ShipRemoveFromBoard(ShipKeeper shipKeeper)
    {
        if (OnShipRemoveFromBoard != null)
            OnShipRemoveFromBoard(shipKeeper);
    }

    public void ShipPlaceToBoard(ShipKeeper shipKeeper)
    {
        if (OnShipPlaceOnBoard != null)
            OnShipPlaceOnBoard(shipKeeper);

        foreach (var item in m_AllShips)
        {
            if (!item.OnBoard)
            {
                ShipsNotReady();
                return;
            }
        }

        AllShipsReady();
    }

    /// <summary>
    /// A ship already in the list is ignored, so a duplicate registration never reaches the
    /// readiness scan.
    /// </summary>
    public void AddShip(ShipKeeper shipKeeper)
    {

        if (m_AllShips.Contains(shipKeeper))
            return;

        m_AllShips.Add(shipKeeper);

        foreach (var item in m_AllShips)
        {
            if (!item.OnBoard)
            {
                ShipsNotReady();
                return;
            }
        }
        AllShipsReady();
    }

    /// <summary>
    /// After removal only the all-ready case is reported. If a remaining ship is off the board it
    /// returns without raising anything, and an empty list skips the loop and raises
    /// OnAllShipsReady.
    /// </summary>
    public void RemoveShip(ShipKeeper shipKeeper)
    {
        if (m_AllShips.Contains(shipKeeper))
            m_AllShips.Remove(shipKeeper);

        foreach (var item in m_AllShips)
        {
            if (!item.OnBoard)
                return;
        }
        AllShipsReady();
    }

    public void AllShipsReady()
    {
        if (OnAllShipsReady != null)
            OnAllShipsReady();
    }

    public void ShipsNotReady()
    {
        if (OnShipsNotReady != null)
            OnShipsNotReady();
    }
}
