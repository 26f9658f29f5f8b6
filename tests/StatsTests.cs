// Player stats and the spreadsheet configs, through the game's own classes.
using System;
using System.IO;
using Host;
using UserStats;
using UserStats.Common;
using UserStats.Configs;
using UserStats.Gold;
using Xunit;

namespace Game.Tests
{
	public class StatsTests : Harness
	{
		[Fact]
		public void DebugPanelButtonsChangeTheTotalsItShows()
		{
			// In the TestAchv debug GUI, one Hit, one Kill4 and one Win must total 60 score and
			// one win, read two frames later.
			Load("TestAchv");
			Type("gui Hit");
			Type("gui Kill4");
			Type("gui Win");
			Frames(2);
			string screen = Screen();
			Assert.Contains("TotalScore: 60", screen);
			Assert.Contains("Total win: 1", screen);
			Type("gui Reset data");
			Frames(2);
			Assert.Contains("TotalScore: 0", Screen());
		}

		[Fact]
		public void StreaksPayEveryRowCrossedAndResetTheOtherStreak()
		{
			// A HIT scores 10. The first SetWin returns 0 and the second 50.
			var handler = new UserStatsHandler(Assets.Score, Assets.Gold, Assets.InRow, Assets.StatsSteam);
			handler.UpdateStats("HIT");
			Assert.Equal(10, handler.TotalScore);
			Assert.Equal(0, handler.SetWin());
			Assert.Equal(50, handler.SetWin());
			// A loss zeroes WinInRow and sets LoseInRow to 1; the next win zeroes LoseInRow again.
			handler.SetLose();
			Assert.Equal(0, handler.GetUserStat("WinInRow"));
			Assert.Equal(1, handler.GetUserStat("LoseInRow"));
			handler.SetWin();
			Assert.Equal(0, handler.GetUserStat("LoseInRow"));
			// Going from streak 0 to 5 crosses several rows and pays their sum, 350.
			Assert.Equal(350, Assets.InRow.GetReward(0, 5));
		}

		[Fact]
		public void GoldPaysOnlyWhenTheNextThresholdIsCrossed()
		{
			// Only the next threshold above the old total counts: 0 to 99 reaches none, 0 to 100
			// pays 10, and 150 to 400 pays 20. From 50 the next is the 100 row, so 2000 still pays
			// 10.
			Assert.Equal(0, Assets.Gold.GetReward(0, 99));
			Assert.Equal(10, Assets.Gold.GetReward(0, 100));
			Assert.Equal(20, Assets.Gold.GetReward(150, 400));
			Assert.Equal(10, Assets.Gold.GetReward(50, 2000));
		}
	}

	public class SpreadsheetTests : Harness
	{
		/// <summary>
		/// xUnit builds a new instance for each test, so every test gets its own sheets folder,
		/// named through BATTLESHIP_SHEETS_DIR.
		/// </summary>
		readonly string m_sheets = Path.Combine(Path.GetTempPath(), "battleship-sheets-" + Guid.NewGuid().ToString("N"));

		public SpreadsheetTests() { Environment.SetEnvironmentVariable("BATTLESHIP_SHEETS_DIR", m_sheets); }

		void Sheet(string worksheet, string csv)
		{
			// Each worksheet is a CSV file named after it inside BattleshipConfig, the spreadsheet
			// name set on the credentials below.
			Directory.CreateDirectory(Path.Combine(m_sheets, "BattleshipConfig"));
			File.WriteAllText(Path.Combine(m_sheets, "BattleshipConfig", worksheet + ".csv"), csv);
		}

		[Fact]
		public void DownloadsReplaceTheConfigValues()
		{
			// The gold rows are written out of order (500, then 50). The readback shows 0 to 60
			// paying 1, while 60 to 400 pays 0 because the next threshold, 500, is not reached.
			Sheet("Score", "id,value\nHIT,7\nKILL_4,99\n");
			Sheet("Gold", "score,amount\n500,5\n50,1\n");
			Sheet("InRow", "streak,amount\n1,3\n4,9\n");
			Type("menu ScoreConfig Download latest Resourse");
			Type("menu GoldConfig Download latest Resourse");
			Type("menu WinLoseInRow Download latest Resourse");
			Assert.Equal(7, Assets.Score.GetValue("HIT"));
			Assert.Equal(99, Assets.Score.GetValue("KILL_4"));
			// KILL_2 is not in the sheet and keeps 30, so a download replaces only the listed ids.
			Assert.Equal(30, Assets.Score.GetValue("KILL_2"));
			Assert.Equal(1, Assets.Gold.GetReward(0, 60));
			Assert.Equal(0, Assets.Gold.GetReward(60, 400));
			// InRow row 1 pays 3 and row 4 pays 9, so going from 0 to 4 crosses both and pays 12.
			Assert.Equal(12, Assets.InRow.GetReward(0, 4));
			Assert.Empty(Errors());
		}

		[Fact]
		public void MissingSheetsAndIdsAreReportedAsTheCodeSays()
		{
			Directory.CreateDirectory(m_sheets);
			// Each failure has its own outcome. An empty folder and a missing Score sheet each
			// throw their own message. An unknown title is logged and returns null instead of
			// throwing. A Score sheet lacking a required id throws KeyNotFound.
			Assert.Equal("There are no spreadsheets in your docs.", Assert.Throws<Exception>(() => Assets.Score.UpdateConfigs()).Message);
			Sheet("Gold", "score,amount\n1,1\n");
			Assert.Equal("Missing Worksheet with name Score", Assert.Throws<Exception>(() => Assets.Score.UpdateConfigs()).Message);
			Assets.Credentials.SpreadSheet = "Nothing";
			Assert.Null(new GoogleSpreadSheetsGrabber(Assets.Credentials).GetSpreadSheet("Nothing"));
			Assert.Contains("Error: There is no such spreadsheet with such title in your docs.", Errors());
			Assets.Credentials.SpreadSheet = "BattleshipConfig";
			Sheet("Score", "id,value\nMISS,3\n");
			Assert.Equal("KeyNotFound", Assert.Throws<Exception>(() => Assets.Score.UpdateConfigs()).Message);
		}

		/// <summary>
		/// base.Dispose runs first; then the variable is cleared and the folder deleted.
		/// </summary>
		public override void Dispose()
		{
			base.Dispose();
			Environment.SetEnvironmentVariable("BATTLESHIP_SHEETS_DIR", null);
			if (Directory.Exists(m_sheets)) Directory.Delete(m_sheets, true);
		}
	}
}
