/*
 * Applies game events to a stats store. Score and gold totals are read from and written back to
 * IUserStatsData under fixed ids, and rewards come from the score, gold and win-streak configs.
 * Every change is a read followed by a write through the store. SetWin and SetLose each reset one
 * streak counter to 0 while incrementing the other.
 */
using System;
using System.Collections.Generic;
using UserStats.Configs;
using UserStats.Data;
using UserStats.Gold;

namespace UserStats.Common
{
    public class UserStatsHandler
    {
        private ScoreConfig _scoreConfig;
        private GoldConfig _goldConfig;
        private WinLoseInRow _winLoseInRowConfig;
        private readonly IUserStatsData _userStats;

        public UserStatsHandler(ScoreConfig scoreConfig, 
            GoldConfig goldConfig, WinLoseInRow winLoseInRow, 
            IUserStatsData userStats)
        {
            _scoreConfig = scoreConfig;
            _goldConfig = goldConfig;
            _userStats = userStats;
            _winLoseInRowConfig = winLoseInRow;

            // The store is loaded here, so stats can be read right after construction.
            _userStats.Load();
        }

        public int TotalScore => GetUserStat("TotalScore");

        public int TotalGold => GetUserStat("TotalGold");

        public void IncrementPointsByValue(int value)
        {
            int lastScore = TotalScore;
            int currentScore = lastScore + value;
            _userStats.SetCurrentStat("TotalScore", currentScore);
        }

        public void IncrementGoldByValue(int value)
        {
            int lastGold = TotalGold;
            int currentGold = lastGold + value;
            _userStats.SetCurrentStat("TotalGold", currentGold);
        }

        public void GetLeaderBoard(Action<List<LeaderboardUsers>> callBack, bool forceUpdate)
        {
            _userStats.GetLeaderboardUsers(callBack, forceUpdate);
        }

        public int GetUserStat(string id)
        {
            return _userStats.GetCurrentStat(id);
        }

        /// <summary>
        /// Adds the configured score for an event id to TotalScore. An id missing from ScoreConfig
        /// throws.
        /// </summary>
        public void UpdateStats(string id)
        {
            int reward = GetScoreReward(id);
            IncrementPointsByValue(reward);
        }

        public void SetStatToValue(string id, int value)
        {
            _userStats.SetCurrentStat(id, value);
        }

        public int GetScoreReward(string id)
        {
            return _scoreConfig.GetValue(id);
        }

        public int GetGoldReward(int previous, int next)
        {
            return _goldConfig.GetReward(previous, next);
        }

        /// <summary>
        /// Pays the rows whose Score is exactly the next streak length. With WinInRow at 2, the
        /// range (2, 3] picks rows with Score 3. The reward is only returned, so the caller must
        /// add it itself.
        /// </summary>
        public int SetWin()
        {
            int inRow = GetUserStat("WinInRow");
            int reward = _winLoseInRowConfig.GetReward(inRow, inRow + 1);
            IncrementOnceById("WinInRow");
            _userStats.SetCurrentStat("LoseInRow", 0);

            return reward;
        }

        public void SetLose()
        {
            _userStats.SetCurrentStat("WinInRow", 0);
            IncrementOnceById("LoseInRow");
        }

        public void IncrementOnceById(string id)
        {
            var stat = _userStats.GetCurrentStat(id);
            _userStats.SetCurrentStat(id, stat + 1);
        }
    }
}
