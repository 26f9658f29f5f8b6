/*
 * Holds win-streak reward rows loaded from the InRow sheet of a Google spreadsheet; each row pairs
 * a streak score with an amount. GetReward sums the amounts of all rows whose score lies above the
 * previous value and at or below the current one.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using Google.GData.Spreadsheets;
using UserStats.Common;

namespace UserStats.Configs
{
    [CreateAssetMenu(fileName = "WinLoseInRow", menuName = "UserStats/WinLoseInRow")]
    public class WinLoseInRow : ScriptableObject, IUpdatableStorage
    {
        public GoogleCredentials Spreadsheet;

        [SerializeField]
        private List<Row> _stats = new List<Row>();

        [ContextMenu("Download latest Resourse")]
        public void UpdateConfigs()
        {
            GoogleSpreadSheetsGrabber googleSpreadSheets = new GoogleSpreadSheetsGrabber(Spreadsheet);
            var listFeed = googleSpreadSheets.GetListFeed(Spreadsheet.SpreadSheet, "InRow");
            // Column 0 of each sheet row is the score and column 1 the amount. A value that
            // int.Parse rejects throws after the list was cleared, leaving only the rows parsed so
            // far.
            _stats.Clear();

            foreach (var dataRow in listFeed.Entries)
            {
                var item = (ListEntry)dataRow;
                var list = item.Elements;

                _stats.Add(new Row(int.Parse(list[1].Value), int.Parse(list[0].Value)));
            }

            _stats = _stats.OrderBy(stat => stat.Score).ToList();
        }

        /// <summary>
        /// Uses the half-open range (previous, current], so a row at exactly previous is excluded.
        /// The scan does not depend on sort order.
        /// </summary>
        public List<Row> GetRewardForPoints(int previousPoints, int currentPoints)
        {
            List<Row> result = new List<Row>();

            for (int i = 0; i < _stats.Count; i++)
            {
                if (_stats[i].Score > previousPoints)
                {
                    if (_stats[i].Score <= currentPoints)
                    {
                        result.Add(_stats[i]);
                    }
                }
            }

            return result;
        }

        public Row[] GetCopyOfConfig()
        {
            return _stats.ToArray();
        }

        /// <summary>
        /// With rows (Score 3, Amount 50) and (Score 5, Amount 100), GetReward(2, 5) returns 150
        /// and GetReward(3, 4) returns 0.
        /// </summary>
        public int GetReward(int previous, int current)
        {
            List<Row> list = GetRewardForPoints(previous, current);

            int amount = 0;
            for (int i = 0; i < list.Count; i++)
            {
                amount += list[i].Amount;
            }

            return amount;
        }
    }

    [System.Serializable]
    public struct Row
    {
        public int Amount;
        public int Score;

        public Row(int amount, int points)
        {
            Amount = amount;
            Score = points;
        }
    }
}
