// The rules the network game rests on, through the game's own classes: the move-timer hand-over, the lobby's timers.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using Host;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;
using Xunit;
using Debug = UnityEngine.Debug;

namespace Game.Tests
{
	/// <summary>A host process run from the built Host.dll, fed typed commands, its output kept.</summary>
	sealed class HostProcess : IDisposable
	{
		/// <summary>
		/// The dotnet child process running Host.dll; its stdin takes commands and its stdout is
		/// read asynchronously into m_output.
		/// </summary>
		readonly Process m_process;
		/// <summary>
		/// Every read and write of m_output happens under a lock on it, since OutputDataReceived
		/// fires on a thread other than the test's.
		/// </summary>
		readonly StringBuilder m_output = new StringBuilder();
		/// <summary>
		/// A unique temp folder for each process, handed over as BATTLESHIP_PREFS_DIR so that two
		/// hosts on one machine get separate folders; Dispose deletes it.
		/// </summary>
		readonly string m_prefs = Path.Combine(Path.GetTempPath(), "battleship-net-" + Guid.NewGuid().ToString("N"));

		public HostProcess(string player, int port, float timeScale)
		{
			// The Host.dll path is quoted so that a base directory containing spaces still forms
			// one argument.
			var info = new ProcessStartInfo("dotnet", "\"" + Path.Combine(AppContext.BaseDirectory, "Host.dll") + "\"")
			{ RedirectStandardInput = true, RedirectStandardOutput = true, UseShellExecute = false };
			info.Environment["BATTLESHIP_PREFS_DIR"] = m_prefs;
			info.Environment["BATTLESHIP_PLAYER_NAME"] = player;
			info.Environment["BATTLESHIP_NET_ADDRESS"] = "127.0.0.1";
			info.Environment["BATTLESHIP_NET_PORT"] = port.ToString();
			// The invariant culture keeps the decimal separator a dot, e.g. "10" or "0.5",
			// whatever the machine's locale.
			info.Environment["BATTLESHIP_TIME_SCALE"] = timeScale.ToString(System.Globalization.CultureInfo.InvariantCulture);
			m_process = Process.Start(info);
			m_process.OutputDataReceived += (_, e) => { lock (m_output) m_output.AppendLine(e.Data); };
			// The handler is attached before BeginOutputReadLine, so the first lines are not read
			// before anyone listens.
			m_process.BeginOutputReadLine();
		}

		public void Type(params string[] lines) { foreach (string l in lines) m_process.StandardInput.WriteLine(l); }

		/// <summary>
		/// Output(from) returns everything appended since character offset from; Length supplies
		/// that offset.
		/// </summary>
		string Output(int from) { lock (m_output) return m_output.ToString(from, m_output.Length - from); }
		int Length { get { lock (m_output) return m_output.Length; } }

		/// <summary>Prints each screen five times a second until what each process prints after this call holds its text; returns those screens.</summary>
		public static string[] Until(float seconds, params (HostProcess p, string text)[] waits)
		{
			// Each wait only searches output printed after this call, so text printed earlier
			// cannot satisfy it.
			int[] from = waits.Select(w => w.p.Length).ToArray();
			var seen = new string[waits.Length];
			for (var clock = Stopwatch.StartNew(); clock.Elapsed.TotalSeconds < seconds; Thread.Sleep(200))
			{
				for (int i = 0; i < waits.Length; i++)
				{
					if (seen[i] != null) continue;
					// A print is sent on every 200 ms poll until this process's text has been
					// seen; after that, this process gets no more prints.
					waits[i].p.Type("print");
					string output = waits[i].p.Output(from[i]);
					int at = output.IndexOf(waits[i].text, StringComparison.Ordinal);
					// The returned screen starts at the last "== scenes" header before the match
					// and runs to the end of the output read. If no header is found, LastIndexOf
					// gives -1 and Math.Max turns it into 0.
					if (at >= 0) seen[i] = output.Substring(Math.Max(0, output.LastIndexOf("== scenes", at, StringComparison.Ordinal)));
				}
				if (seen.All(x => x != null)) return seen;
			}
			// On timeout, the first unmet wait is reported together with at most the last 3000
			// characters that process printed since the call.
			int missing = Array.IndexOf(seen, null);
			string last = waits[missing].p.Output(from[missing]);
			throw new TimeoutException("no \"" + waits[missing].text + "\" within " + seconds + " s; last output:\n" + last.Substring(Math.Max(0, last.Length - 3000)));
		}

		public string Until(string text, float seconds) => Until(seconds, (this, text))[0];

		/// <summary>The cells of a board with a mark ('#' ships, 'X' hits) in the screen given, as "x y".</summary>
		public static List<string> Ships(string screen, string board = "your board:", char mark = '#')
		{
			// Takes the ten lines after the board's title. The cell for column x sits at character
			// 2 + x, and row r maps to y = 9 - r. For example, a mark at character 5 of the first
			// row gives "3 9".
			string[] rows = screen.Substring(screen.IndexOf(board, StringComparison.Ordinal)).Split('\n').Skip(1).Take(10).ToArray();
			return Enumerable.Range(0, 100).Where(i => rows[i / 10][2 + i % 10] == mark).Select(i => i % 10 + " " + (9 - i / 10)).ToList();
		}

		public void Dispose()
		{
			// quit is typed first so the host can end on its own, and an IOException from a closed
			// stdin is ignored. If the process has not exited after 5 seconds, its whole process
			// tree is killed.
			try { Type("quit"); } catch (IOException) { }
			if (!m_process.WaitForExit(5000)) m_process.Kill(true);
			if (Directory.Exists(m_prefs)) Directory.Delete(m_prefs, true);
		}
	}

	public class NetworkTests : Harness
	{
		/// <summary>Alice hosts, Bob joins; Alice places her ships, Bob leaves his to the placement timer; returns Bob's ship cells.</summary>
		static List<string> Join(HostProcess alice, HostProcess bob)
		{
			// Both players reach the network menu before either presses QuickPlay; Alice must be
			// shown waiting before Bob presses.
			foreach (HostProcess p in new[] { alice, bob })
			{
				p.Until("[NetworkButton]", 20f);
				p.Type("press NetworkButton");
				p.Until("[QuickPlayButton]", 10f);
			}
			alice.Type("press QuickPlayButton");
			alice.Until("Waiting for the other player", 10f);
			bob.Type("press QuickPlayButton");
			// lobby[0] is Alice's screen and lobby[1] is Bob's, in the order the waits are given.
			string[] lobby = HostProcess.Until(10f, (alice, "EnemyName: Bob"), (bob, "EnemyName: Alice"));
			Assert.Contains("PlayerName: Alice", lobby[0]);
			Assert.Contains("PlayerName: Bob", lobby[1]);
			alice.Until("[AutoPlaceButton]", 15f);
			alice.Type("press AutoPlaceButton", "wait 0.3", "press StartButton");
			return HostProcess.Ships(bob.Until("enemy board:", 20f));
		}

		/// <summary>Bob's ships are placed by the timer, then Alice sinks them all.</summary>
		[Fact]
		public void TwoHostProcessesPlayANetworkGameToItsEnd()
		{
			using var alice = new HostProcess("Alice", 7793, 10f);
			using var bob = new HostProcess("Bob", 7793, 10f);
			List<string> ships = Join(alice, bob);
			// The placement timer must have placed a full fleet of 20 cells.
			Assert.Equal(20, ships.Count);
			string won = null;
			// Up to three passes are made over all ship cells. A pass that times out is retried,
			// and the exception filter lets the third timeout fail the test.
			for (int pass = 0; pass < 3 && won == null; pass++)
			{
				foreach (string cell in ships) alice.Type("click enemy " + cell, "wait 0.6");
				try { won = alice.Until("You win!", 15f); }
				catch (TimeoutException) when (pass < 2) { }
			}
			// Alice's enemy board and Bob's own board must both show X exactly on the timer-placed
			// cells. Ships lists cells in the same order every time, so the lists compare
			// directly.
			Assert.Equal(ships, HostProcess.Ships(won, "enemy board:", 'X'));
			Assert.Equal(ships, HostProcess.Ships(bob.Until("You lose", 15f), "your board:", 'X'));

			// after a rematch exactly one side holds the first move: of two shots at once, one lands
			alice.Type("set GameSettingsSystem NetworkMoveTime 100");
			bob.Type("set GameSettingsSystem NetworkMoveTime 100");
			alice.Until("[RematchButton]", 20f);
			bob.Until("[LoseRematchButton]", 20f);
			alice.Type("press RematchButton");
			bob.Type("press LoseRematchButton");
			foreach (HostProcess p in new[] { alice, bob })
			{
				p.Until("[AutoPlaceButton]", 20f);
				p.Type("press AutoPlaceButton", "wait 0.3", "press StartButton");
			}
			HostProcess.Until(20f, (alice, "enemy board:"), (bob, "enemy board:"));
			Thread.Sleep(1000);
			alice.Type("click enemy 0 0");
			bob.Type("click enemy 0 0");
			Thread.Sleep(2000);
			string[] boards = HostProcess.Until(5f, (alice, "enemy board:"), (bob, "enemy board:"));
			// Ships is counted for both X and o, since a shot at 0 0 may hit or miss. Exactly one
			// of the two screens must show it on its own board.
			Assert.Single(boards, b => HostProcess.Ships(b, "your board:", 'X').Count + HostProcess.Ships(b, "your board:", 'o').Count > 0);
		}

		/// <summary>Alice shoots at empty cells whenever it is her turn; Bob never shoots, and his third timeout ends the game.</summary>
		[Fact]
		public void AnIdlePlayerIsEndedAfterMaxTurnsSkipTimeoutsWhileTheOtherShoots()
		{
			using var alice = new HostProcess("Alice", 7794, 10f);
			using var bob = new HostProcess("Bob", 7794, 10f);
			List<string> ships = Join(alice, bob);
			// Targets are every cell outside Bob's fleet, written "x y" like Ships, so each shot
			// is expected to miss.
			foreach (int i in Enumerable.Range(0, 100).Where(i => !ships.Contains(i % 10 + " " + i / 10)))
				alice.Type("click enemy " + i % 10 + " " + i / 10, "wait 0.2");
			bob.Until("InactivePanel:", 20f);
		}

		[Fact]
		public void MoveTimerGoesToOneSideAtATimeAndStopsWhenTheConnectionIsLost()
		{
			var me = Build.Asset<BattleSystemNotofier>("me");
			var enemy = Build.Asset<BattleSystemNotofier>("enemy");
			Assets.GameSettings.LocalGame = false;
			// The manager is built inactive so that every serialized field is set before
			// activation runs its Unity callbacks.
			GameObject go = Build.Go("NetworkGameManager", null, false);
			NetworkPlayer local = Build.Go("Local").Add<NetworkPlayer>(), remote = Build.Go("Remote").Add<NetworkPlayer>();
			go.Add<NetworkGameManager>(("m_localPlayer", me), ("m_enemyPlayer", enemy), ("m_gameSettings", Assets.GameSettings),
				("m_lobbyNotifier", Assets.Lobby), ("m_localNetPlayer", local), ("m_EnemyNetPlayer", remote));
			go.SetActive(true);

			me.PlayerMoveTimerStart(true, 15f);
			// me's timer goes to local and enemy's to remote. Starting one side leaves the other
			// not waiting, e.g. local drops to false at the next start.
			Assert.Equal((15f, true, false), (local.m_moveTimer, local.m_waitPlayerMove, remote.m_waitPlayerMove));
			enemy.PlayerMoveTimerStart(true, 10f);
			Assert.Equal((10f, true, false), (remote.m_moveTimer, remote.m_waitPlayerMove, local.m_waitPlayerMove));
			enemy.PlayerMoveTimerStart(false, 3f);
			// Stopping with false keeps the 10 already set; the 3 is not applied.
			Assert.Equal((10f, false), (remote.m_moveTimer, remote.m_waitPlayerMove));
			me.EnemyTurn();
			// EnemyTurn on me hands remote a full NetworkMoveTime and sets it waiting; PlayerTurn
			// then clears that wait.
			Assert.Equal((Assets.GameSettings.NetworkMoveTime, true), (remote.m_moveTimer, remote.m_waitPlayerMove));
			me.PlayerTurn();
			Assert.False(remote.m_waitPlayerMove);

			me.PlayerMoveTimerStart(true, 15f);
			enemy.PlayerMoveTimerStart(true, 15f);
			// With both sides waiting, a lost connection must clear both waits and mark me as
			// lost.
			Assets.Lobby.OnConnectionLost();
			Assert.False(local.m_waitPlayerMove || remote.m_waitPlayerMove);
			Assert.True(me.PlayerLost);
		}

		static string WaitTimer => GameObject.Find("WaitTimer").GetComponent<Text>().text;

		[Fact]
		public void LobbyWaitCountsUpToTheTimeOutAndThePrematchCountdownDownToZero()
		{
			Localisation.LocalisationConfig.Instance = Assets.Localisation;
			Load("NetworkLobby");
			LobbySystemNotofier lobby = Assets.Lobby;
			// With a 3 s limit, the wait counts up and shows 2 at 2 s. A join wait started then
			// does not reset it, so it still shows 2 at 2.5 s. By 3.5 s the limit has passed: the
			// error panel is up and the wait panel gone.
			Assets.GameSettings.MaxTimerConnectionWait = 3f;
			lobby.OnCreateMatchWait(true);
			Seconds(2f);
			Assert.Equal("2", WaitTimer);
			lobby.OnJoinMatchWait(true);
			Seconds(0.5f);
			Assert.Equal("2", WaitTimer);
			Seconds(1f);
			Assert.Contains("ErrorPanel:", Screen());
			Assert.Null(GameObject.Find("WaitPanel"));

			// Once a player joins and the name arrives, the label shows 5, then 3 two seconds
			// later and 0 by 7.1 s, without raising the error panel.
			lobby.OnPlayerJoitWait(true);
			lobby.OnEnemyNameSet("Bob");
			Seconds(0.1f);
			Assert.Equal("5", WaitTimer);
			lobby.OnEnemySkin(2);
			lobby.OnStartGameWait(true);
			Seconds(2f);
			Assert.Equal("3", WaitTimer);
			Assert.Contains("EnemyName: Bob", Screen());
			Seconds(5f);
			Assert.Equal("0", WaitTimer);
			Assert.DoesNotContain("ErrorPanel:", Screen());

			// With RevengeRestart set, a new create wait leaves the label at 0 after 1.5 s.
			Assets.GameSettings.RevengeRestart = true;
			lobby.OnCreateMatchWait(true);
			Seconds(1.5f);
			Assert.Equal("0", WaitTimer);
		}
	}
}
