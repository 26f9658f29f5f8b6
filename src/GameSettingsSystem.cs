/*
 * ScriptableObject asset holding match-wide flags and timing values that several components share.
 * ResultMenu branches on LocalGame, and the invite handler writes SteamArgs and LocalGame.
 */
using UnityEngine;

[CreateAssetMenu (fileName = "GameSettingsSystem", menuName = "System/GameSettingsSystem")]
public class GameSettingsSystem : ScriptableObject
{
    public bool GameFinish;
    public string SteamArgs;
    public bool InvitedFromSteam;

    public bool RevengeRestart;

    public bool IsRuningTutorial;

    public float NetworkMoveTime = 15;

    public float ShipPlaceTime = 45;

    public bool LocalGame = true;

    public int MaxTurnsSkip = 3;

    public float shortKlickTime = 0.1f;

    public float MaxTimerConnectionWait = 120;


    public float FlyTimeToAnimationPos = 1.5f;

}
