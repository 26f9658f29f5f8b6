/*
 * Contract for user statistics: load and save, load and error status, integer stats read and
 * written by string id, and leaderboard users delivered through a callback.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UserStats.Common;
using Google.GData.Client;
using Google.GData.Spreadsheets;
using DG.Tweening;

namespace UserStats.Data
{
	public interface IUserStatsData
	{
		void Load();
		void Save();
		bool IsDataLoaded();
		bool IsError();
		int GetCurrentStat(string id);
		void SetCurrentStat(string id, int value);
		void GetLeaderboardUsers(Action<List<LeaderboardUsers>> callBack, bool forceGet);
	}
}
