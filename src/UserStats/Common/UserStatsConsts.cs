/*
 * String ids for user statistics such as hits, kills, totals, streaks and special outcomes, plus
 * the leaderboard id, gathered so callers share one spelling.
 */
using UnityEngine;

namespace UserStats.Common
{
	public static class UserStatsConsts
	{
		public const string Hit = "HIT";

		public const string Kill1 = "KILL_1";

		public const string Kill2 = "KILL_2";

		public const string Kill3 = "KILL_3";

		public const string Kill4 = "KILL_4";

		public const string TotalScore = "TotalScore";

		public const string TotalGold = "TotalGold";

		public const string TotalWin = "TotalWin";

		public const string TotalLose = "TotalLose";

		public const string TotalKill = "TotalKill";

		public const string TotalSteamGames = "TotalSteamGames";

		public const string TotalPlayBattles = "TotalPlayBattles";

		public const string WinInRow = "WinInRow";

		public const string LoseInRow = "LoseInRow";

		public const string WinOnNoCellAvailableToShoot = "WinOnNoCellAvailableToShoot";

		public const string FirstShootHit = "FirstShootHit";

		public const string ShipLeft50 = "ShipLeft50";

		public const string ShipLeft70 = "ShipLeft70";

		public const string LoseInRowBot = "LoseInRowBot";

		public const string VisitInRowDays = "VisitInRowDays";

		public const string BordersHit = "BordersHit";

		/// <summary>
		/// The constant's name differs from its value, so anything referring to "TopPlayer"
		/// corresponds to LeaderBoard.
		/// </summary>
		public const string LeaderBoard = "TopPlayer";
	}
}
