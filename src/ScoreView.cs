using UnityEngine;
using UnityEngine.UI;
using UserStats.Common;
using Zenject;

/// <summary>
/// Holds the score and gold texts and the injected stats handler.
/// </summary>
public class ScoreView : MonoBehaviour
{
    [SerializeField]
    private Text _score;

    [SerializeField]
    private Text _gold;

    [Inject]
    private UserStatsHandler _userStats;

    private void Start()
    {
    }
}
