/*
 * Builds a grid of Cell objects with one instantiated prefab per cell at local position (x, y). It
 * links each cell to its eight neighbours and hands a flat array of all cells to the board system.
 * Each Cell keeps its ship, position, hit state and the CellKeeper component tied to it.
 */
using Common;
using UnityEngine;

public class Cell
{
	public enum CELL_STATE
	{
		EMPTY,
		MISS,
		HIT
	}

	public Ship ship;
	public IntVector2 position;
	/// <summary>
	/// Neighbours run clockwise from above: 0 is (x, y+1), 2 is (x+1, y), 4 is (x, y-1), 6 is (x-1,
	/// y), and odd indices are the diagonals between them; entries off the board are null.
	/// </summary>
	public Cell[] BorderCell = new Cell[8];

	private CELL_STATE m_state;

	public CellKeeper cellKeeper;

	public CELL_STATE state
	{
		get
		{
			return m_state;
		}
		set
		{
			m_state = value;
		}
	}

	public int Id
	{
		get
		{
			return position.GetHashCode();
		}
	}

	public Cell(int x, int y)
	{
		position.x = x;
		position.y = y;
		state = CELL_STATE.EMPTY;
	}

	public Cell[] GetNonDiaganalCells()
	{
		Cell[] cells = new Cell[4];
		cells[0] = BorderCell[0];
		cells[1] = BorderCell[2];
		cells[2] = BorderCell[4];
		cells[3] = BorderCell[6];
		return cells;
	}

	public Cell[] GetDiaganalCells()
	{
		Cell[] cells = new Cell[4];
		cells[0] = BorderCell[1];
		cells[1] = BorderCell[3];
		cells[2] = BorderCell[5];
		cells[3] = BorderCell[7];
		return cells;
	}

}

public class GameBoard : MonoBehaviour
{
	public BoardSystem m_BoardSystem;
	public Cell[,] m_board;
	public int m_sizeX = 10;
	public int m_sizeY = 10;
	public GameObject m_cellPrefab;

	void Awake()
	{
		MusicManager.Instance.PlaySound(SoundType.BackgoundMusic);
		if (m_sizeX>0 && m_sizeY>0)
		{
			m_board = new Cell[m_sizeX, m_sizeY];
			for (int i = 0; i < m_sizeX; ++i)
			{
				for (int j = 0; j < m_sizeY; ++j)
				{
					Cell newCell = new Cell(i, j);
					m_board[i, j] = newCell;
					GameObject cell = Instantiate(m_cellPrefab);
					cell.transform.parent = transform;
					cell.transform.localPosition = new Vector3(i, j, 0);
					CellKeeper cell_keeper = cell.GetComponent<CellKeeper>();
					cell_keeper.m_cell = newCell;
					newCell.cellKeeper = cell_keeper;
				}
			}
			Cell[] cells = new Cell[m_board.Length];
			for (int i = 0; i < m_sizeX; ++i)
			{
				for (int j = 0; j < m_sizeY; ++j)
				{
					Cell cell = m_board[i, j];
					// The flat index is x + sizeX*y, so on a 10 by 10 board cell (3, 2) lands at
					// 23.
					cells[i+ m_sizeX*j] = cell;
					// Neighbours are linked in a second pass because GetCell needs every cell of
					// m_board already created.
					cell.BorderCell[0] = GetCell(i, j + 1);
					cell.BorderCell[1] = GetCell(i + 1, j + 1);
					cell.BorderCell[2] = GetCell(i + 1, j);
					cell.BorderCell[3] = GetCell(i + 1, j - 1);
					cell.BorderCell[4] = GetCell(i, j - 1);
					cell.BorderCell[5] = GetCell(i - 1, j - 1);
					cell.BorderCell[6] = GetCell(i - 1, j);
					cell.BorderCell[7] = GetCell(i - 1, j + 1);
				}
			}
			m_BoardSystem.SetBoard(cells);
		}
	}

	/// <summary>
	/// Returns null outside 0..size-1.
	/// </summary>
	Cell GetCell(int x, int y)
	{
		if (x >= 0 && x < m_sizeX && y >= 0 && y < m_sizeY)
		{
			return m_board[x, y];
		}
		return null;
	}
	
	Cell GetCell(IntVector2 position)
	{
		return GetCell(position.x, position.y);
	}
	
	
}
