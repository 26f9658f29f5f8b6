/*
 * Draws an on-screen debug panel for the user stats system. Start builds a UserStatsHandler over
 * the serialized configs and the Steam stats asset and asks once for the leaderboard, which
 * SetLeaderBoard stores when the callback fires. OnGUI then draws three fixed columns each frame.
 * The first holds buttons that feed score events and wins through the handler. The second shows
 * totals and has buttons to reload the score and gold configs, reset stats or go back to the main
 * menu. The third lists the stored leaderboard entries.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UserStats.Configs;
using UserStats.Data;
using UserStats.Gold;

namespace UserStats.Common
{
    public class DebugUserStats : MonoBehaviour
    {
        [SerializeField]
        private UserStatsDataSteam _userStatsDataSteam;

        [SerializeField]
        private ScoreConfig _scoreConfig;

        [SerializeField]
        private GoldConfig _goldConfig;

        [SerializeField]
        private WinLoseInRow _winLoseInRowConfig;

        private UserStatsHandler _userStatsHandler;
        /// <summary>
        /// Stays null until the leaderboard callback runs, and the third column is empty while it
        /// is null.
        /// </summary>
        private List<LeaderboardUsers> _leaderBoard;

        private void Start()
        {
            _userStatsHandler = new UserStatsHandler(_scoreConfig, _goldConfig, _winLoseInRowConfig, _userStatsDataSteam);
            _userStatsHandler.GetLeaderBoard(SetLeaderBoard, false);
        }

        private void SetLeaderBoard(List<LeaderboardUsers> list)
        {
            _leaderBoard = list;
        }

        private void OnGUI()
        {
            GUILayout.BeginArea(new Rect(10, 50, 100, 400));

            // Each button passes an id that ScoreConfig must contain, or GetValue throws.
            if (GUILayout.Button("Hit"))
            {
                _userStatsHandler.UpdateStats("HIT");
            }
            if (GUILayout.Button("Kill1"))
            {
                _userStatsHandler.UpdateStats("KILL_1");
            }
            if (GUILayout.Button("Kill2"))
            {
                _userStatsHandler.UpdateStats("KILL_2");
            }
            if (GUILayout.Button("Kill3"))
            {
                _userStatsHandler.UpdateStats("KILL_3");
            }
            if (GUILayout.Button("Kill4"))
            {
                _userStatsHandler.UpdateStats("KILL_4");
            }
            // A win increments TotalWin, advances the win streak through SetWin and adds the
            // streak reward to the score, not to gold.
            if (GUILayout.Button("Win"))
            {
                _userStatsHandler.IncrementOnceById("TotalWin");
                int reward = _userStatsHandler.SetWin();
                _userStatsHandler.IncrementPointsByValue(reward);
            }

            GUILayout.EndArea();

            GUILayout.BeginArea(new Rect(200, 50, 100, 400));

            GUILayout.Label("TotalScore: " + _userStatsHandler.TotalScore);
            GUILayout.Label("TotalGold: " + _userStatsHandler.TotalGold);
            GUILayout.Label("Total win: " + _userStatsHandler.GetUserStat("TotalWin"));

            // Only the score and gold configs are reloaded here; the win-streak config keeps its
            // current rows.
            if (GUILayout.Button("Update Config"))
            {
                _scoreConfig.UpdateConfigs();
                _goldConfig.UpdateConfigs();
            }
            if (GUILayout.Button("Reset data"))
            {
                _userStatsDataSteam.ResetData();
            }
            if (GUILayout.Button("Back To Menu"))
            {
                SceneManager.LoadScene(global::Common.SceneConstsName.MainMenu);
            }
            GUILayout.EndArea();

            GUILayout.BeginArea(new Rect(400, 50, 100, 400));

            // EndArea is still called before returning, so the BeginArea above stays balanced as
            // GUILayout requires.
            if (_leaderBoard == null)
            {
                GUILayout.EndArea();
                return;
            }

            for (int i = 0; i < _leaderBoard.Count; i++)
            {
                LeaderboardUsers data = _leaderBoard[i];
                GUILayout.Label("Name: " + data.Name);
                GUILayout.Label("Score: " + data.Score);
                GUILayout.Label("Rank: " + data.Rank);

                GUILayout.Box(new GUIContent(data.Icon));
                GUILayout.Label("===========");
            }
            GUILayout.EndArea();
        }
    }
}
