using UnityEngine;
using UnityEngine.UI;
using UserStats.Common;
using Zenject;

/// <summary>
/// Shows the injected stats handler's total score and gold in its two texts on start.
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
        _score.text = _userStats.TotalScore.ToString();
        _gold.text = _userStats.TotalGold.ToString();
    }
}
