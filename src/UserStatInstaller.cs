using UnityEngine;
using UserStats;
using UserStats.Common;
using UserStats.Configs;
using UserStats.Data;
using UserStats.Gold;
using Zenject;

/// <summary>
/// Builds one stats handler from the configs and shares it as a singleton to everything that
/// injects it.
/// </summary>
public class UserStatInstaller : MonoInstaller<UserStatInstaller>
{
    [SerializeField]
    private ScoreConfig _scoreConfig;

    [SerializeField]
    private GoldConfig _goldConfig;

    [SerializeField]
    private WinLoseInRow _winLoseInRowConfig;

    [SerializeField]
    private UserStatsDataSteam _statsSteam;
    
    [SerializeField]
    private UserStatsDataMobile _statsMOblie;

    public override void InstallBindings()
    {
        // Mobile builds use the mobile stats data, the PC build the Steam data.
#if UNITY_ANDROID || UNITY_IOS
        IUserStatsData statsData = _statsMOblie;
#else
        IUserStatsData statsData = _statsSteam;
#endif
        UserStatsHandler userStatsHandler = new UserStatsHandler(_scoreConfig, _goldConfig, _winLoseInRowConfig, statsData);
        Container.Bind<UserStatsHandler>().FromInstance(userStatsHandler).AsSingle();
    }
}
