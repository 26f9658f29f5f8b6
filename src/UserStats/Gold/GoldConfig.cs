/*
 * Holds gold thresholds loaded from the Gold sheet of a Google spreadsheet and kept sorted by
 * score. GetReward pays the amount of the first threshold above the previous score, and only when
 * the current score has reached it.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using UserStats.Common;

namespace UserStats.Gold
{
    [CreateAssetMenu(fileName = "GoldConfig", menuName = "UserStats/GoldConfig")]
    public class GoldConfig : ScriptableObject, IUpdatableStorage
    {
        public GoogleCredentials Spreadsheet;

        [SerializeField]
        private List<GoldStat> _stats = new List<GoldStat>();

        [ContextMenu("Download latest Resourse")]
        public void UpdateConfigs()
        {
            GoogleSpreadSheetsGrabber googleSpreadSheets = new GoogleSpreadSheetsGrabber(Spreadsheet);
            var listFeed = googleSpreadSheets.GetListFeed(Spreadsheet.SpreadSheet, "Gold");
            _stats.Clear();

            foreach (var dataRow in listFeed.Entries)
            {
                var item = (Google.GData.Spreadsheets.ListEntry)dataRow;
                var list = item.Elements;

                // Column 0 is the score and column 1 the amount.
                _stats.Add(new GoldStat(int.Parse(list[1].Value), int.Parse(list[0].Value)));
            }

            // The ascending sort is required, because GetRewardForPoints returns the first row
            // above the given points.
            _stats = _stats.OrderBy(stat => stat.Score).ToList();
        }

        public GoldStat GetRewardForPoints(int points)
        {
            for (int i = 0; i < _stats.Count; i++)
            {
                if(_stats[i].Score > points)
                {
                    return _stats[i];
                }
            }

            // With no higher threshold the result has Amount 0, so GetReward yields 0.
            return new GoldStat(0, points);
        }

        public GoldStat[] GetCopyOfConfig()
        {
            return _stats.ToArray();
        }

        /// <summary>
        /// Only one threshold pays per call. With rows (100, 10 gold) and (200, 20 gold),
        /// GetReward(90, 250) gives 10 and GetReward(90, 95) gives 0.
        /// </summary>
        public int GetReward(int previous, int current)
        {
            GoldStat reward = GetRewardForPoints(previous);
            return reward.Score <= current ? reward.Amount : 0;
        }
    }

    [System.Serializable]
    public struct GoldStat
    {
        public int Amount;
        public int Score;

        public GoldStat(int amount, int points)
        {
            Amount = amount;
            Score = points;
        }
    }
}
