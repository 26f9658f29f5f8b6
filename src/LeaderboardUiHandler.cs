using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UserStats.Common;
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
