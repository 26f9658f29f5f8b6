using System;
using System.Collections.Generic;
using UnityEngine;

namespace UserStats.Data
{
    public class LeaderboardUsers
    {
        public int Rank;
        public string Name;
        public int Score;
        public bool IsMe;
        public Texture2D Icon;
    }

    /// <summary>
    /// Placeholder source for mobile: every stat reads 0, writes are dropped and the list form of
    /// the leaderboard is null.
    /// </summary>
    [CreateAssetMenu(fileName = "UserStatsDataMobile", menuName = "Data/UserStatsDataMobile")]
    public class UserStatsDataMobile : ScriptableObject, IUserStatsData
    {
        public void Load()
        {
        }

        public void Save()
        {
        }

        public bool IsDataLoaded()
        {
            return true;
        }

        public bool IsError()
        {
            return false;
        }

        public int GetCurrentStat(string id)
        {
            return 0;
        }

        public void SetCurrentStat(string id, int value)
        {
        }

        /// <summary>
        /// Never invokes the callback, so a caller waiting on the leaderboard gets nothing.
        /// </summary>
        public void GetLeaderboardUsers(Action<List<LeaderboardUsers>> callBack, bool forceGet)
        {
        }

        public List<LeaderboardUsers> GetLeaderboardUsers()
        {
            return null;
        }
    }

    [CreateAssetMenu(fileName = "UserStatsData", menuName = "Data/UserStatsData")]
    public class UserStatsDataSteam : ScriptableObject, IUserStatsData
    {
        [SerializeField]
        private Dictionary<string, int> _stats;

        private bool _isLoaded;
        private bool _isError;

        private bool _isLoadedLeaderBoard;

        private List<LeaderboardUsers> _leaderboard;

        /// <summary>
        /// Unity serializes no Dictionary, so these defaults come from the constructor rather than
        /// the asset.
        /// </summary>
        public UserStatsDataSteam()
        {
            _stats = new Dictionary<string, int>
            {
                { "TotalGold" , 0 },
                { "TotalScore" , 0 },
                { "TotalWin" , 0 },
                { "TotalLose" , 0 },
                { "TotalKill" , 0 },
                { "WinInRow" , 0 },
                { "LoseInRow" , 0 }
            };

            _leaderboard = new List<LeaderboardUsers>();
        }

        public void Load()
        {
        }

        public void Save()
        {
        }

        public bool IsDataLoaded()
        {
            return false;
        }

        public bool IsError()
        {
            return false;
        }

        public int GetCurrentStat(string id)
        {
            // Every stat reads 1 whatever is set, so totals shown in the debug panel stay fixed.
            return 1;
        }

        public void SetCurrentStat(string id, int value)
        {
        }

        /// <summary>
        /// The callback is never invoked here, so DebugUserStats keeps a null leaderboard.
        /// </summary>
        public void GetLeaderboardUsers(Action<List<LeaderboardUsers>> callBack, bool forceGet = false)
        {
        }

        public void ResetData()
        {
        }
    }
}
