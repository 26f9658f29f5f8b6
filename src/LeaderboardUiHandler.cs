using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UserStats.Common;
using UserStats.Data;
using Zenject;

public class LeaderboardUiHandler : MonoBehaviour
{
    /// <summary>
    /// Есть необходимость обновления надписей, так как пришел новый ответ с серверва
    /// </summary>
    private bool _needUpdateLeaderBoard = false;
    /// <summary>
    /// Лист всех отображаемых ячеек
    /// </summary>
    public List<LeaderboardCell> ListOfLeaderboardCells;

    [Inject]
    public UserStatsHandler _userStatsHandler { get; private set; }

    /// <summary>
    /// Cells start hidden so that no placeholder rows show before data arrives.
    /// </summary>
    private void Awake()
    {
        ResetUI();
    }

    /// <summary>
    /// Asks the handler for the leaderboard; the answer fills the cells.
    /// </summary>
    private void Start()
    {
        _userStatsHandler.GetLeaderBoard(ShowLeaderBoard, _needUpdateLeaderBoard);
    }

    /// <summary>
    /// Shows one cell per entry, in list order; entries beyond the cells are not shown.
    /// </summary>
    private void ShowLeaderBoard(List<LeaderboardUsers> users)
    {
        ResetUI();
        for (int i = 0; i < users.Count && i < ListOfLeaderboardCells.Count; i++)
        {
            // The cell is activated first, so its Awake has fetched its Image before SetPlayer uses it.
            ListOfLeaderboardCells[i].gameObject.SetActive(true);
            ListOfLeaderboardCells[i].SetPlayer(users[i].Rank, users[i].Icon, users[i].Name, users[i].Score, users[i].IsMe);
        }
    }

    /// <summary>
    /// Скрывает все ячейки
    /// </summary>
    private void ResetUI()
    {
        // An empty list simply leaves nothing to hide.
        for (int i = 0; i < ListOfLeaderboardCells.Count; i++)
        {
            ListOfLeaderboardCells[i].gameObject.SetActive(false);
        }
    }
}
