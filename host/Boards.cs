// The Game scene's boards for the host: screen points of cells and objects (through the camera, where the
// scripts' own raycasts find them), and each visible board as a text grid.
using System;
using System.Linq;
using System.Text;
using UnityEngine;
using Object = UnityEngine.Object;

namespace Host
{
	public static class Boards
	{
		static readonly Color NotAllowed = new Color(253f / 255f, 123f / 255f, 161f / 255f), Allowed = new Color(193f / 255f, 1f, 124f / 255f);

		/// <summary>The player's own controller (the computer's AiBot is a BattleController too).</summary>
		static BattleController Player => Object.FindObjectsOfType<BattleController>().FirstOrDefault(b => b.GetType() == typeof(BattleController));

		static GameBoard Find(BoardSystem system) => Object.FindObjectsOfType<GameBoard>().FirstOrDefault(g => g.m_BoardSystem == system && g.m_board != null);

		/// <summary>"player": the player's own board; "enemy": the board the player shoots at.</summary>
		static GameBoard Board(string name)
		{
			BattleController bc = Player ?? throw new InvalidOperationException("no battle in the active scene");
			BoardSystem system = name == "player" ? bc.m_PlayerBoard : name == "enemy" ? bc.m_EnemyBoard
				: throw new ArgumentException("a board is player or enemy, not " + name);
			return Find(system) ?? throw new InvalidOperationException("the " + name + " board is not built");
		}

		public static Vector3 Screen(Vector3 world) => (Camera.main ?? throw new InvalidOperationException("no main camera")).WorldToScreenPoint(world);

		public static bool OnScreen(Vector3 p) => p.z > 0f && p.x >= 0f && p.y >= 0f && p.x <= UnityEngine.Screen.width && p.y <= UnityEngine.Screen.height;

		/// <summary>The screen point of cell (x, y) of the named board, x and y from 0 as in Cell.position.</summary>
		public static Vector3 CellScreenPoint(string board, int x, int y)
		{
			GameBoard b = Board(board);
			if (x < 0 || y < 0 || x >= b.m_sizeX || y >= b.m_sizeY) throw new ArgumentException("no cell " + x + " " + y + " on a " + b.m_sizeX + "x" + b.m_sizeY + " board");
			return Screen(b.m_board[x, y].cellKeeper.transform.position);
		}

		/// <summary>The screen point of the active object of that name; of several, the first one on the screen.</summary>
		public static Vector3 ObjectScreenPoint(string objectName)
		{
			Vector3[] points = Object.FindObjectsOfType<Transform>().Where(t => t.gameObject.name == objectName).Select(t => Screen(t.position)).ToArray();
			if (points.Length == 0) throw new ArgumentException("no active object named " + objectName);
			return points.FirstOrDefault(OnScreen, points[0]);
		}

		static bool Near(Color a, Color b) => Mathf.Abs(a.r - b.r) < 0.01f && Mathf.Abs(a.g - b.g) < 0.01f && Mathf.Abs(a.b - b.b) < 0.01f;

		/// <summary>Ship '#', hit 'X', miss 'o', empty '.'; while ships are placed on it, the tint a free cell shows.</summary>
		static char Mark(Cell c, bool placing)
		{
			if (c.state == Cell.CELL_STATE.HIT) return 'X';
			if (c.state == Cell.CELL_STATE.MISS) return 'o';
			if (c.ship != null) return '#';
			if (placing)
			{
				var block = new MaterialPropertyBlock();
				c.cellKeeper.GetComponent<Renderer>().GetPropertyBlock(block);
				Color tint = block.GetColor("_Color");
				if (Near(tint, NotAllowed)) return 'n';
				if (Near(tint, Allowed)) return 'a';
			}
			return '.';
		}

		/// <summary>Appends each board of the active scene that the camera shows, row 9 on top.</summary>
		public static void Print(StringBuilder sb)
		{
			BattleController bc = Player;
			if (bc == null || Camera.main == null) return;
			ShipPlacer placer = Object.FindObjectOfType<ShipPlacer>();
			foreach (var (title, system) in new[] { ("your board", bc.m_PlayerBoard), ("enemy board", bc.m_EnemyBoard) })
			{
				GameBoard b = Find(system);
				if (b == null || !OnScreen(Screen(b.m_board[b.m_sizeX / 2, b.m_sizeY / 2].cellKeeper.transform.position))) continue;
				bool placing = placer != null && placer.m_boardSystem == system;
				sb.AppendLine(title + ":");
				for (int y = b.m_sizeY - 1; y >= 0; y--)
				{
					sb.Append(y).Append(' ');
					for (int x = 0; x < b.m_sizeX; x++) sb.Append(Mark(b.m_board[x, y], placing));
					sb.AppendLine();
				}
				sb.AppendLine("  " + string.Concat(Enumerable.Range(0, b.m_sizeX).Select(x => x % 10)));
			}
		}
	}
}
