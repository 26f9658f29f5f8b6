// Ship placement, the tutorial and the battle against the computer, played from the host's Game scene.
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Host;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	public class GameTests : Harness
	{
		/// <summary>
		/// Matches the exact type, so objects of classes derived from BattleController are skipped.
		/// </summary>
		static BattleController Player => Object.FindObjectsOfType<BattleController>().First(b => b.GetType() == typeof(BattleController));
		/// <summary>
		/// GameObject.Find gives null for an unknown name, so a misspelt ship fails here with a
		/// null reference.
		/// </summary>
		static ShipKeeper Ship(string name) => GameObject.Find(name).GetComponent<ShipKeeper>();

		void StartGame(bool tutorial = false)
		{
			// Stores 1, the value the tutorial test finds once the tutorial is done, so the game
			// opens past the tutorial.
			if (!tutorial) PlayerPrefs.SetInt("NeedTotorial", 1);
			StartToMenu();
			Type("press PlayButton");
			Seconds(2f);
		}

		/// <summary>A drag that lasts longer than a quick tap, which would rotate the ship.</summary>
		void Drag(string ship, int x, int y, string via = null)
		{
			Type("mouse " + ship);
			Type("down");
			Frames(2);
			// This real-time pause is what makes the press count as a drag rather than a tap.
			Thread.Sleep(150);
			// The optional stop moves the pointer over a second cell before the drop, as a real
			// drag would.
			if (via != null) { Type("mouse player " + via); Frames(2); }
			Type("mouse player " + x + " " + y);
			Frames(2);
			Type("up");
			Frames(2);
		}

		void Shoot(IntVector2 cell)
		{
			// Clicks sent outside the player's turn would be lost, so each shot waits up to 60
			// seconds for it.
			Until(() => Player.State == BATTLE_CONTROLLER_STATE.PLAYER_SHOOT, 60f, "the player's turn");
			Type("click enemy " + cell.x + " " + cell.y);
		}

		/// <summary>The computer's cells, with or without a ship, once its fleet is placed.</summary>
		List<IntVector2> BotCells(bool withShip)
		{
			Until(() => Player.State == BATTLE_CONTROLLER_STATE.PLAYER_SHOOT, 60f, "the first turn");
			// Reads the computer's own board, which is only filled once the first turn begins.
			return Find<AiBot>().m_PlayerBoard.Board.Where(c => (c.ship != null) == withShip).Select(c => c.position).ToList();
		}

		[Fact]
		public void ShipsAreDraggedOntoTheBoardAndBadDropsHandled()
		{
			StartGame();
			Drag("Ship4", 0, 9, via: "0 5");
			// A four-cell ship dropped at 0 9 must not be left on any row above 8, not even at 0
			// 5, which it passed over.
			Assert.DoesNotContain(Player.m_PlayerBoard.Board, c => c.ship == Ship("Ship4").ship && c.position.y < 8);
			Drag("Ship1a", 1, 4);
			Assert.True(Ship("Ship1a").OnBoard);

			Drag("Ship4", 3, 4);
			Assert.True(Ship("Ship4").OnBoard);
			string screen = Screen();
			// Row 4 shows Ship1a at x 1 and one cell of Ship4 at x 3, with an empty cell between
			// them.
			Assert.True(screen.Contains("4 .#.#......"), screen);

			// The cell 4 5 touches Ship4, so Ship3a stays off the board, though its start cell is
			// left at 4 5; Ship4 must still own every one of its cells.
			Drag("Ship3a", 4, 5);
			Assert.Equal(Player.m_PlayerBoard.Board.First(c => c.position.x == 4 && c.position.y == 5).cellKeeper, Ship("Ship3a").ship.startCell.cellKeeper);
			Assert.False(Ship("Ship3a").OnBoard);
			Assert.All(Ship("Ship4").ship.Cells, c => Assert.Same(Ship("Ship4").ship, c.cellKeeper.m_cell.ship));

			Vector3 home = Ship("Ship3b").transform.position;
			Type("mouse Ship3b");
			Type("down");
			Frames(2);
			Thread.Sleep(150);
			// Sets a screen point away from both boards directly, so the release sends the ship
			// back to where it started.
			Input.mousePosition = new Vector3(5f, 5f, 0f);
			Frames(2);
			Type("up");
			Frames(2);
			Assert.Equal(home, Ship("Ship3b").transform.position);
			Assert.False(Ship("Ship3b").OnBoard);
			Assert.Empty(Errors());
		}

		[Fact]
		public void OneShotAnimationsPlayToTheirEnd()
		{
			StartGame();
			// the avatar's idle has restarted once; a miss right after it still hands back to idle
			AvatarHandler avatar = Object.FindObjectsOfType<AvatarHandler>().First(a => a._isMyAvatar);
			Spine.AnimationState eyes = avatar.gameObject.GetComponentInChildren<Spine.Unity.SkeletonGraphic>().AnimationState;
			Seconds(2.5f);
			avatar.PlayMiss();
			Seconds(1.2f);
			Assert.Equal("idle", eyes.GetCurrent(0).Animation.Name);

			// a second hit shown while the first is running plays its whole time
			SimpleEyes hit = Find<SimpleEyes>();
			Transform eyesOfHit = hit.gameObject.GetComponentInChildren<Spine.Unity.SkeletonAnimation>().transform;
			hit.Play(Vector3.zero);
			Seconds(0.5f);
			hit.Play(Vector3.zero);
			Seconds(1.4f);
			// Both plays together last 1.9 seconds, and the second's 1.4 seconds must end with the
			// scale back at 1 to two decimals.
			Assert.Equal(1f, eyesOfHit.localScale.x, 2);
		}

		[Fact]
		public void AutoPlaceFillsTheBoardWithTenShipsThatDoNotTouch()
		{
			StartGame();
			Assert.False(Active("StartButton"));
			Type("press AutoPlaceButton");
			Frames(5);
			Cell[] board = Player.m_PlayerBoard.Board;
			// Ten ships of sizes 4, 3, 3, 2, 2, 2, 1, 1, 1, 1 fill 20 cells.
			Assert.Equal(20, board.Count(c => c.ship != null));
			// Every occupied neighbour must belong to the same ship; edge cells have null
			// neighbours, hence b?.ship.
			Assert.All(board.Where(c => c.ship != null), c => Assert.All(c.BorderCell.Where(b => b?.ship != null), b => Assert.Same(c.ship, b.ship)));
			Assert.True(Active("StartButton"));
		}

		[Fact]
		public void TutorialTeachesTheFirstGameOnly()
		{
			StartGame(tutorial: true);
			string screen = Screen();
			// During the tutorial auto-placing is disabled.
			Assert.True(screen.Contains("[AutoPlaceButton] (disabled)"), screen);
			Until(() => Screen().Contains("TutorialHand3D: pointing at Ship4"), 3f, "the tutorial hand at the ship to drag");
			Drag("Ship4", 3, 4);
			Seconds(1f);
			Assert.Contains("TutorialHand: pointing at RotateButton", Screen());
			Type("press RotateButton");
			Seconds(1f);
			Type("press AutoPlaceButton");
			Seconds(1.5f);
			Type("press StartButton");
			Seconds(1f);
			Assert.Equal(1, PlayerPrefs.GetInt("NeedTotorial"));
			Until(() => Player.State == BATTLE_CONTROLLER_STATE.PLAYER_SHOOT, 20f, "the first shot");
			Assert.Empty(Errors());

			Type("press PauseButton");
			Type("press PauseExitButton");
			Seconds(2f);
			Type("press PlayButton");
			Seconds(2f);
			// After a second start the tutorial no longer applies, so AutoPlaceButton shows as
			// enabled.
			Assert.Contains("[AutoPlaceButton] Auto", Screen());
		}

		[Fact]
		public void AWonGameShowsTheWinPanelAndRematchStartsAgain()
		{
			StartGame();
			Type("press AutoPlaceButton");
			Type("press StartButton");
			foreach (IntVector2 cell in BotCells(withShip: true)) Shoot(cell);
			Until(() => Active("WinPanel"), 60f, "the win panel");
			// All 20 of the computer's ship cells are marked X on the enemy board.
			Assert.Equal(20, HostProcess.Ships(Screen(), "enemy board:", 'X').Count);
			// No cell of the player's board changed from EMPTY during the game.
			Assert.All(Player.m_PlayerBoard.Board, c => Assert.Equal(Cell.CELL_STATE.EMPTY, c.state));
			Until(() => Active("RematchButton"), 20f, "the rematch button");
			Until(() => System.Text.RegularExpressions.Regex.IsMatch(Screen(), "TotalPoints: [1-9]"), 20f, "the points counted");
			Assert.Matches("HitsPoints: [1-9]", Screen());
			Type("press RematchButton");
			Seconds(2f);
			Assert.True(Active("AutoPlaceButton"));
			Assert.False(Active("WinPanel"));
			Type("press PauseButton");
			Type("press PauseExitButton");
			Seconds(3f);
			string menu = Screen();
			string score = System.Text.RegularExpressions.Regex.Match(menu, "Score: ([1-9][0-9]*)").Groups[1].Value;
			Assert.Matches("Gold: [1-9]", menu);
			// The newline makes the Points line match the whole score, not just its first digits.
			Assert.Contains("Points: " + score + "\n", menu);
			Assert.Empty(Errors());
		}

		[Fact]
		public void AGameOfMissesIsLostToAComputerThatShootsEachCellOnce()
		{
			StartGame();
			// Four times speed keeps the long losing game short; the limits below are in game
			// time.
			Time.timeScale = 4f;
			Type("press AutoPlaceButton");
			Type("press StartButton");
			var misses = new Queue<IntVector2>(BotCells(withShip: false));
			var shots = new List<int>();
			Assets.PlayerBattle.OnEnemyShoot += id =>
			{
				// The bot shoots each cell once; a shot sent again while its answer is pending is the same message.
				if (shots.Count > 0 && id == shots[^1]) return;
				Assert.DoesNotContain(id, shots);
				shots.Add(id);
			};
			while (!Active("LosePanel"))
			{
				Until(() => Player.State == BATTLE_CONTROLLER_STATE.PLAYER_SHOOT || Active("LosePanel"), 200f, "a turn or the loss");
				if (!Active("LosePanel")) Shoot(misses.Dequeue());
			}
			// The loss comes only after all 20 of the player's ship cells are hit.
			Assert.Equal(20, Player.m_PlayerBoard.Board.Count(c => c.ship != null && c.state == Cell.CELL_STATE.HIT));
			Assert.True(shots.Count >= 20);
			// After its first hit that does not sink a ship, the computer shoots next to that hit.
			Cell At(int id) => Player.m_PlayerBoard.Board.First(c => c.Id == id);
			// The first shot that hits a ship with a cell still not shot at that moment (index -1
			// or later) is a hit that did not sink it.
			int hit = Enumerable.Range(0, shots.Count).First(i => At(shots[i]).ship is Ship s
				&& s.Cells.Any(c => shots.IndexOf(c.cellKeeper.m_cell.Id) is int k && (k < 0 || k > i)));
			IntVector2 a = At(shots[hit]).position, b = At(shots[hit + 1]).position;
			// A Manhattan distance of 1, for example 3 4 followed by 3 5, means the next shot is
			// an edge neighbour.
			Assert.Equal(1, System.Math.Abs(a.x - b.x) + System.Math.Abs(a.y - b.y));
			// Time is static and shared by every test, so the scale is put back to 1.
			Time.timeScale = 1f;
			Assert.Empty(Errors());
		}
	}
}
