/*
 * Maps score event ids to point values, starting from five ids at -1 and overwriting them from the
 * Score sheet of a Google spreadsheet. Lookups scan the list by id and throw for an unknown id.
 */
using UnityEngine;
using System.Collections.Generic;
using UserStats.Common;
using Google.GData.Spreadsheets;

namespace UserStats
{
    [CreateAssetMenu(fileName = "ScoreConfig", menuName = "UserStats/ScoreConfig")]
    public class ScoreConfig : ScriptableObject, IUpdatableStorage
    {
        public GoogleCredentials Spreadsheet;

        [SerializeField]
        private List<ScoreData> _scoreData = new List<ScoreData>()
        {
            new ScoreData { Id = "HIT", Value = -1 },
            new ScoreData { Id = "KILL_1", Value = -1 },
            new ScoreData { Id = "KILL_2", Value = -1 },
            new ScoreData { Id = "KILL_3", Value = -1 },
            new ScoreData { Id = "KILL_4", Value = -1 }
        };

        [ContextMenu("Download latest Resourse")]
        public void UpdateConfigs()
        {
            GoogleSpreadSheetsGrabber googleSpreadSheets = new GoogleSpreadSheetsGrabber(Spreadsheet);
            // Sheet rows can only update ids already in the list. A row with any other id in
            // column 0 throws from GetData and stops the update, leaving earlier rows applied.
            var listFeed = googleSpreadSheets.GetListFeed(Spreadsheet.SpreadSheet, "Score");

            foreach (var dataRow in listFeed.Entries)
            {
                var item = (ListEntry)dataRow;
                var list = item.Elements;

                SetValue(list[0].Value, int.Parse(list[1].Value));
            }
        }

        public int GetValue(string id)
        {
            return GetData(id).Value;
        }

        /// <summary>
        /// Returns the first entry with a matching id, found by a linear scan.
        /// </summary>
        private ScoreData GetData(string id)
        {
            for (int i = 0; i < _scoreData.Count; i++)
            {
                if (_scoreData[i].Id == id)
                {
                    return _scoreData[i];
                }
            }

            throw new System.Exception("KeyNotFound");
        }

        private void SetValue(string id, int value)
        {
            // ScoreData is a class, so this assignment changes the entry stored in the list.
            GetData(id).Value = value;
        }
    }

    [System.Serializable]
    public class ScoreData
    {
        public string Id;
        public int Value;
    }
}
