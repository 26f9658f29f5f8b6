// The rules the placement and battle jobs rest on: the notifiers' events and ShipPlacer.TryPlace.
using System.Collections.Generic;
using System.Linq;
using Host;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	public class RulesTests : Harness
	{
		[Fact]
		public void ReadyIsRaisedOnEveryTrueAndResetsOrAnUnchangedTurnRaiseNothing()
		{
			// Built with CreateInstance alone, so only the events raised by these setters are
			// recorded.
			var n = ScriptableObject.CreateInstance<BattleSystemNotofier>();
			var seen = new List<string>();
			n.OnPlayerReady += () => seen.Add("ready");
			n.OnSwitchToPlayerMove += on => seen.Add("turn " + on);
			n.OnPlayerRevengeRequest += () => seen.Add("revenge");
			// Each true on PlayerReady raises OnPlayerReady, even when repeated, and false raises
			// nothing. Setting IsPlayerTurn to false is expected to leave it unchanged and raise
			// nothing. Only the true on PlayerWantRevenge is reported.
			n.PlayerReady = true;
			n.PlayerReady = true;
			n.PlayerReady = false;
			n.IsPlayerTurn = false;
			n.PlayerWantRevenge = true;
			n.PlayerWantRevenge = false;
			Assert.Equal(new[] { "ready", "ready", "revenge" }, seen);
		}

		[Fact]
		public void ShipNotifierIsReadyOnlyWhenEveryShipIsOnTheBoard()
		{
			var n = ScriptableObject.CreateInstance<ShipPlaceSystemNotofier>();
			var seen = new List<string>();
			n.OnAllShipsReady += () => seen.Add("ready");
			n.OnShipsNotReady += () => seen.Add("not ready");
			ShipKeeper a = new GameObject("a").AddComponent<ShipKeeper>(), b = new GameObject("b").AddComponent<ShipKeeper>();
			a.m_shipNotifier = n;
			b.m_shipNotifier = n;
			// b is added twice. The five events must come in exactly this order, and the last
			// "ready" is expected once b, the only ship off the board, is removed.
			n.AddShip(a);
			n.AddShip(b);
			n.AddShip(b);
			a.OnBoard = true;
			b.OnBoard = true;
			b.OnBoard = false;
			n.RemoveShip(b);
			Assert.Equal(new[] { "not ready", "not ready", "not ready", "ready", "ready" }, seen);
		}

		[Fact]
		public void TryPlaceRefusesShipsThatOverlapTouchOrLeaveTheBoard()
		{
			PlayerPrefs.SetInt("NeedTotorial", 1);
			StartToMenu();
			Type("press PlayButton");
			Seconds(2f);
			Cell[] board = Assets.PlayerBoard.Board;
			// At finds the CellKeeper at x, y on the player's board; First throws if none matches.
			CellKeeper At(int x, int y) => board.First(c => c.position.x == x && c.position.y == y).cellKeeper;
			ShipKeeper one = GameObject.Find("Ship1a").GetComponent<ShipKeeper>(), other = GameObject.Find("Ship1b").GetComponent<ShipKeeper>();
			ShipKeeper four = GameObject.Find("Ship4").GetComponent<ShipKeeper>();
			List<CellKeeper> cells = null;

			// After Ship1a takes 4 4, Ship1b is refused on that cell and on the diagonal neighbour
			// 5 5, yet fits at 6 4, one empty cell away.
			Assert.True(ShipPlacer.TryPlace(At(4, 4), one, ref cells));
			ShipPlacer.ShipTakePlace(one);
			Assert.True(one.OnBoard);
			Assert.False(ShipPlacer.TryPlace(At(4, 4), other, ref cells));
			Assert.False(ShipPlacer.TryPlace(At(5, 5), other, ref cells));
			Assert.True(ShipPlacer.TryPlace(At(6, 4), other, ref cells));
			// Ship4 is refused from 0 9 but accepted from 0 5.
			Assert.False(ShipPlacer.TryPlace(At(0, 9), four, ref cells));
			Assert.True(ShipPlacer.TryPlace(At(0, 5), four, ref cells));

			// A MISS cell is still accepted by default; passing true as the last argument makes
			// TryPlace refuse it.
			At(6, 4).m_cell.state = Cell.CELL_STATE.MISS;
			Assert.True(ShipPlacer.TryPlace(At(6, 4), other, ref cells));
			Assert.False(ShipPlacer.TryPlace(At(6, 4), other, ref cells, true));
		}
	}
}
