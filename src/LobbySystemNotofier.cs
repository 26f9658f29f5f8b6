using UnityEngine;

/// <summary>
/// ScriptableObject hub for the network lobby's events: LobbyManager raises them for the lobby panels
/// and the game scene, and the requests (Cancel, CloseNetGame, CloseConnection) reach LobbyManager
/// through it.
/// </summary>
[CreateAssetMenu(fileName = "LobbySystemNotofier", menuName = "System/LobbySystemNotofier")]
public class LobbySystemNotofier : ScriptableObject
{
    public BooleanEvent OnCreateMatchWait;
    public BooleanEvent OnJoinMatchWait;
    public BooleanEvent OnPlayerJoitWait;
    public BooleanEvent OnStartGameWait;
    public StringEvent OnErrorConnect;
    public SimpeEvent OnCancel;
    public SimpeEvent OnStartGame;
    public SimpeEvent OnConnectionLost;
    public SimpeEvent OnCloseConnectionCmd;
    public StringEvent OnPlayerNameSet;
    public StringEvent OnEnemyNameSet;
    public IntEvent OnEnemySkin;
    public SimpeEvent OnConnectionTimeOut;

    public SimpeEvent OnCancelRequest;
    public SimpeEvent OnCloseNetGame;
    public SimpeEvent OnCloseConnection;

    /// <summary>
    /// Set before the lobby scene loads again, so the lobby starts looking for the next game at once.
    /// </summary>
    public bool OneMoreGame;

    public void Cancel()
    {
        if (OnCancelRequest != null)
            OnCancelRequest();
    }

    /// <summary>
    /// Leaves the network game for the main menu.
    /// </summary>
    public void CloseNetGame()
    {
        if (OnCloseNetGame != null)
            OnCloseNetGame();
    }

    /// <summary>
    /// This side closes the connection on purpose; the lobby panels learn it first.
    /// </summary>
    public void CloseConnection()
    {
        if (OnCloseConnectionCmd != null)
            OnCloseConnectionCmd();
        if (OnCloseConnection != null)
            OnCloseConnection();
    }
}
