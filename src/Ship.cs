/*
 * Builds a ship's cell shape from the inspector grid m_shipField on Awake. Nonzero entries become
 * Cell objects in a y-flipped array, each cell is linked to its eight neighbours, and the cells
 * are collected into Cells, with startCell picked from m_centralCell. ShipKeeper fills in
 * shipKeeper and the Spine fields.
 */
using System.Collections.Generic;
using UnityEngine;
using Animations.Spine;
using Skin.Spine;

[System.Serializable]
public class Column
{
    public int[] columnData;
}

public class Ship : MonoBehaviour
{
    public Column[] m_shipField;
    private Cell[,] m_cells;

    public IntVector2 m_centralCell;
    List<Cell> m_shipCells = new List<Cell>();
    public Cell startCell
    {
        get;
        protected set;
    }

    public List<Cell> Cells
    {
        get
        {
            return m_shipCells;
        }
    }

    public ShipKeeper shipKeeper;  //=> AllRefInInspector
    public SpineAnimationController SpineAnimation; //=> InAwake
    public SpineSkinController SpineSkin; //=> InAwake

    private int m_sizeX;
    private int m_sizeY;
    public bool IngoreLogic = false;

    private void Awake()
    {
        // The mesh is hidden even when IngoreLogic skips the build; in that case Cells stays empty
        // and startCell stays null.
        GetComponent<MeshRenderer>().enabled = false;
        if (IngoreLogic)
            return;

        int countY = 0;
        m_sizeX = m_shipField.Length;

        for (int i = 0; i < m_shipField.Length; i++)
        {
            Column currentCol = m_shipField[i];
            if (countY < currentCol.columnData.Length)
                countY = currentCol.columnData.Length;
        }
        // The height is the longest column, so columns may differ in length.
        m_sizeY = countY;
        m_cells = new Cell[m_shipField.Length, countY];
        for (int i = 0; i < m_shipField.Length; i++)
        {
            Column currentCol = m_shipField[i];
            for (int j = 0; j < currentCol.columnData.Length; j++)
            {
                if (currentCol.columnData[j] != 0)
                {
                    Cell newCell = new Cell(i, j);
                    // Rows are stored flipped: with countY 3, entry j 0 lands at index 2, and a
                    // shorter column fills downward from the top index, leaving the low indices
                    // null. The Cell itself is built with the unflipped j.
                    m_cells[i, countY - j - 1] = newCell;
                }
            }
        }

        for (int i = 0; i < m_sizeX; i++)
            for (int j = 0; j < m_sizeY; j++)
            {
                Cell currentCell = m_cells[i, j];
                if (currentCell != null)
                {
                    // Neighbours run around the cell, starting at (i, j+1) and turning toward +x;
                    // positions that are off the grid or empty give null.
                    currentCell.BorderCell[0] = GetCell(i, j + 1);
                    currentCell.BorderCell[1] = GetCell(i + 1, j + 1);
                    currentCell.BorderCell[2] = GetCell(i + 1, j);
                    currentCell.BorderCell[3] = GetCell(i + 1, j - 1);
                    currentCell.BorderCell[4] = GetCell(i, j - 1);
                    currentCell.BorderCell[5] = GetCell(i - 1, j - 1);
                    currentCell.BorderCell[6] = GetCell(i - 1, j);
                    currentCell.BorderCell[7] = GetCell(i - 1, j + 1);
                    // Cells ends up ordered by column, then by stored row index.
                    m_shipCells.Add(currentCell);
                }
            }
        // m_centralCell is read in the flipped coordinates; an empty or off-grid position gives a
        // null startCell.
        startCell = GetCell(m_centralCell.x, m_centralCell.y);
    }

    private Cell GetCell(int x, int y)
    {
        if (x >= 0 && x < m_sizeX && y >= 0 && y < m_sizeY)
        {
            return m_cells[x, y];
        }
        return null;
    }
}
