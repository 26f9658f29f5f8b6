/*
 * Defines the leaderboard entry type and two IUserStatsData stores. The mobile store does nothing:
 * it is always loaded, reports no error, reads every stat as 0, ignores writes and never calls the
 * leaderboard callback. The Steam store keeps stats in a dictionary seeded with seven ids at 0 and
 * builds a one-entry leaderboard from its own TotalScore.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace UserStats.Data
{
    /// <summary>
    /// One row of a leaderboard. IsMe marks the current player's entry, and Icon can be null
    /// because the Steam store never sets it.
    /// </summary>
    public class LeaderboardUsers
    {
        public int Rank;
        public string Name;
        public int Score;
        public bool IsMe;
        public Texture2D Icon;
    }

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
        /// The callback is never invoked, so a caller waiting on it receives nothing.
        /// </summary>
        public void GetLeaderboardUsers(Action<List<LeaderboardUsers>> callBack, bool forceGet)
        {
        }

        /// <summary>
        /// Returns null rather than an empty list.
        /// </summary>
        public List<LeaderboardUsers> GetLeaderboardUsers()
        {
            return null;
        }
    }

    [CreateAssetMenu(fileName = "UserStatsData", menuName = "Data/UserStatsData")]
    public class UserStatsDataSteam : ScriptableObject, IUserStatsData
    {
        /// <summary>
        /// Keyed by stat id. The constructor fills the seven ids the handler uses, and
        /// SetCurrentStat adds any other id on its first write.
        /// </summary>
        [SerializeField]
        private Dictionary<string, int> _stats;

        private bool _isLoaded;
        private bool _isError;

        private bool _isLoadedLeaderBoard;

        private List<LeaderboardUsers> _leaderboard;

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

        /// <summary>
        /// The stats live in _stats, so loading only marks the data as ready.
        /// </summary>
        public void Load()
        {
            _isLoaded = true;
        }

        public void Save()
        {
        }

        public bool IsDataLoaded()
        {
            return _isLoaded;
        }

        public bool IsError()
        {
            return _isError;
        }

        public int GetCurrentStat(string id)
        {
            // An id that was never set reads 0.
            int value;
            return _stats.TryGetValue(id, out value) ? value : 0;
        }

        /// <summary>
        /// Overwrites an existing id or adds a new one. Nothing is saved by this call.
        /// </summary>
        public void SetCurrentStat(string id, int value)
        {
            _stats[id] = value;
        }

        /// <summary>
        /// Steam's leaderboard service is not had, so the board holds only this player's own entry, rebuilt
        /// from the current TotalScore on every call (forceGet changes nothing); the callback is called at once.
        /// </summary>
        public void GetLeaderboardUsers(Action<List<LeaderboardUsers>> callBack, bool forceGet = false)
        {
            _leaderboard.Clear();
            _leaderboard.Add(new LeaderboardUsers { Rank = 1, Name = UserInfo.UserName, Score = GetCurrentStat("TotalScore"), IsMe = true });
            _isLoadedLeaderBoard = true;

            callBack(_leaderboard);
        }

        /// <summary>
        /// Sets every held stat to 0.
        /// </summary>
        public void ResetData()
        {
            // Keys are copied into a list first, so the values can be assigned without writing to
            // the dictionary while enumerating its key collection.
            foreach (string id in new List<string>(_stats.Keys))
            {
                _stats[id] = 0;
            }
        }
    }
}
