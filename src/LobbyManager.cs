using Common;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.SceneManagement;

/// <summary>
/// The network lobby, on a root object tagged "LobbyManager" with the lobby panels under it; it lives
/// across scene loads until the way back to the main menu. Quick play joins the lobby at
/// networkAddress:networkPort or, when none answers there, hosts one and waits; a +connect_lobby
/// address (GameSettingsSystem.SteamArgs) is only joined. The two lobby players show each other's
/// name and skin, and after the pre-match countdown every peer goes to the play scene.
/// </summary>
public class LobbyManager : NetworkLobbyManager
{
    public LobbySystemNotofier m_lobbyNotifier;
    public GameSettingsSystem m_gameSettings;

    /// <summary>
    /// Cancel is held back while set: from NetworkMenuMode until LobbyCancelActionAllower releases it.
    /// </summary>
    public static bool NoCancelAction;

    /// <summary>
    /// Set in main menu mode, where the lobby's start panel stays hidden.
    /// </summary>
    public static bool IsStartForbidden;

    private string m_address;
    private int m_port;
    private bool m_cancelPending;
    private bool m_joinOnly;
    private bool m_retried;

    public static void NetworkMenuMode()
    {
        IsStartForbidden = false;
        NoCancelAction = true;
    }

    public static void MainMenuMode()
    {
        IsStartForbidden = true;
    }

    void Start()
    {
        m_address = networkAddress;
        m_port = networkPort;
        m_lobbyNotifier.OnCancelRequest += Cancel;
        m_lobbyNotifier.OnCloseNetGame += CloseNetGame;
        m_lobbyNotifier.OnCloseConnection += StopHost;
        m_lobbyNotifier.OnConnectionTimeOut += OnConnectionTimeOut;
        SceneManager.sceneLoaded += OnSceneLoaded;
        // Invoked, so that the lobby panels have subscribed in their own Start first.
        Invoke("EnterLobby", 0f);
    }

    protected override void OnDestroy()
    {
        m_lobbyNotifier.OnCancelRequest -= Cancel;
        m_lobbyNotifier.OnCloseNetGame -= CloseNetGame;
        m_lobbyNotifier.OnCloseConnection -= StopHost;
        m_lobbyNotifier.OnConnectionTimeOut -= OnConnectionTimeOut;
        SceneManager.sceneLoaded -= OnSceneLoaded;
        base.OnDestroy();
    }

    void Update()
    {
        if (m_cancelPending && !NoCancelAction)
            Cancel();
    }

    void OnSceneLoaded(Scene scene, LoadSceneMode mode)
    {
        if (scene.name == lobbyScene)
            Invoke("EnterLobby", 0f);
        else if (scene.name == playScene && NetworkClient.active && m_lobbyNotifier.OnStartGame != null)
            m_lobbyNotifier.OnStartGame();
    }

    /// <summary>
    /// Another game, or a lobby given by +connect_lobby, is looked for at once; otherwise the start
    /// panel shows.
    /// </summary>
    void EnterLobby()
    {
        if (m_lobbyNotifier.OneMoreGame || !string.IsNullOrEmpty(m_gameSettings.SteamArgs))
            QuickPlay();
        else if (m_lobbyNotifier.OnCancel != null)
            m_lobbyNotifier.OnCancel();
    }

    /// <summary>
    /// The start panel's play button: joins the lobby at the configured address, or hosts one there
    /// when nobody answers. "+connect_lobby address[:port]" stands in for a Steam lobby id: that lobby
    /// is joined once, never hosted.
    /// </summary>
    public void QuickPlay()
    {
        m_lobbyNotifier.OneMoreGame = false;
        m_cancelPending = false;
        m_retried = false;
        networkAddress = m_address;
        networkPort = m_port;
        m_joinOnly = !string.IsNullOrEmpty(m_gameSettings.SteamArgs);
        if (m_joinOnly)
        {
            string[] parts = m_gameSettings.SteamArgs.Split(':');
            networkAddress = parts[0];
            if (parts.Length > 1 && !int.TryParse(parts[1], out networkPort))
                networkPort = m_port;
            m_gameSettings.SteamArgs = string.Empty;
            m_gameSettings.InvitedFromSteam = true;
        }
        if (m_lobbyNotifier.OnJoinMatchWait != null)
            m_lobbyNotifier.OnJoinMatchWait(true);
        StartClient();
    }

    public override void OnClientError(NetworkConnection conn, int errorCode)
    {
        // Nobody answered: host here and wait. Hosting fails when another player has just started
        // hosting at this port: that lobby is joined, once.
        if (!m_joinOnly && StartHost() != null)
            return;
        if (!m_joinOnly && !m_retried)
        {
            m_retried = true;
            StartClient();
            return;
        }
        if (m_lobbyNotifier.OnErrorConnect != null)
            m_lobbyNotifier.OnErrorConnect("Could not connect to " + conn.address);
    }

    public override void OnStartHost()
    {
        if (m_lobbyNotifier.OnCreateMatchWait != null)
            m_lobbyNotifier.OnCreateMatchWait(true);
    }

    public override void OnClientDisconnect(NetworkConnection conn)
    {
        // Closed before any lobby player came: the lobby there is full or its game has begun.
        if (numPlayers == 0)
        {
            StopClient();
            if (m_lobbyNotifier.OnErrorConnect != null)
                m_lobbyNotifier.OnErrorConnect("The lobby at " + conn.address + " is full");
            return;
        }
        ConnectionLost();
    }

    public override void OnServerDisconnect(NetworkConnection conn)
    {
        ConnectionLost();
    }

    void ConnectionLost()
    {
        StopHost();
        if (m_lobbyNotifier.OnConnectionLost != null)
            m_lobbyNotifier.OnConnectionLost();
    }

    void OnConnectionTimeOut()
    {
        StopHost();
        if (m_lobbyNotifier.OnErrorConnect != null)
            m_lobbyNotifier.OnErrorConnect("Connection time out");
    }

    void Cancel()
    {
        if (NoCancelAction)
        {
            m_cancelPending = true;
            return;
        }
        m_cancelPending = false;
        StopHost();
        if (m_lobbyNotifier.OnCancel != null)
            m_lobbyNotifier.OnCancel();
    }

    void CloseNetGame()
    {
        MainMenuMode();
        SafeLoadMain();
        SceneManager.LoadSceneAsync(SceneConstsName.MainMenu);
    }

    /// <summary>
    /// Ends the connection without raising the lost-connection events and removes the lobby with its
    /// panels, so the main menu can load; the next visit to the lobby scene builds a new one.
    /// </summary>
    public void SafeLoadMain()
    {
        m_cancelPending = false;
        CancelInvoke();
        StopHost();
        Destroy(gameObject);
    }
}
