/*
 * Drives the lobby screen's panels and a wait timer from events raised by m_lobbyNotifier. Start
 * subscribes the handlers and OnDestroy removes the same set. The create, join and player-join
 * wait events show the wait panel and start the timer counting up. The enemy name, enemy skin and
 * start-game-wait events switch it to counting down. Update advances the timer every frame, shows
 * whole seconds, and ends an upward wait that passes MaxTimerConnectionWait by invoking
 * OnConnectionTimeOut. Error, cancel, connection-lost and game-start events switch to the error,
 * start or disconnect panel, or hide them all.
 */
using UnityEngine;
using UnityEngine.UI;

public class LobbyCancelActionAllower : MonoBehaviour
{
    void Start()
    {
        // Invoke looks the method up by name, so the string must match CancelActionRelease
        // exactly. LobbyManager.NoCancelAction is cleared 0.5 s after this component starts.
        Invoke("CancelActionRelease", 0.5f);
    }

    private void CancelActionRelease()
    {
        LobbyManager.NoCancelAction = false;
    }
}


public class LobbyGui : MonoBehaviour
{
    public LobbySystemNotofier m_lobbyNotifier;
    public GameSettingsSystem m_gameSettings;

    public GameObject m_startPanel;
    public GameObject m_waitPanel;
    public GameObject m_ErrorPanel;
    public GameObject m_DisconnectPanel;
    public Text m_infoText;
    public Text m_errorText;

    public Text _PlayerNameText;
    public Text _EnemyNameText;
    public Text _WaitTimerText;

    public AvatarHandler _enemyAvatar;
    public GameObject _enemyNone;

    /// <summary>
    /// Set by OnCloseConnectionCmd and never cleared here. While it is true, OnConnectionLost shows
    /// the error panel instead of the disconnect panel.
    /// </summary>
    private bool m_connectionClosed = false;
    private float _Timer = 0f;
    /// <summary>
    /// The timer's direction: 1 counts elapsed wait time up, -1 counts a countdown down, 0 stops
    /// it. Update does nothing while it is 0.
    /// </summary>
    private int _timerScale = 0;

    void Start()
    {
        m_lobbyNotifier.OnCreateMatchWait += OnCreateMatchWait;
        m_lobbyNotifier.OnJoinMatchWait += OnJoinMatchWait;
        m_lobbyNotifier.OnPlayerJoitWait += OnPlayerJoitWait;
        m_lobbyNotifier.OnStartGameWait += OnStartGameWait;

        m_lobbyNotifier.OnErrorConnect += OnErrorDisconnect;
        m_lobbyNotifier.OnCancel += ShowStartPanel;

        m_lobbyNotifier.OnStartGame += OnStartGame;
        m_lobbyNotifier.OnConnectionLost += OnConnectionLost;
        m_lobbyNotifier.OnCloseConnectionCmd += OnCloseConnectionCmd;

        m_lobbyNotifier.OnPlayerNameSet += OnPlayerNameSet;
        m_lobbyNotifier.OnEnemyNameSet += OnEnemyNameSet;
        m_lobbyNotifier.OnEnemySkin += OnEnemySkin;
    }

    void OnDestroy()
    {
        m_lobbyNotifier.OnCreateMatchWait -= OnCreateMatchWait;
        m_lobbyNotifier.OnJoinMatchWait -= OnJoinMatchWait;
        m_lobbyNotifier.OnPlayerJoitWait -= OnPlayerJoitWait;
        m_lobbyNotifier.OnStartGameWait -= OnStartGameWait;


        m_lobbyNotifier.OnErrorConnect -= OnErrorDisconnect;
        m_lobbyNotifier.OnCancel -= ShowStartPanel;

        m_lobbyNotifier.OnStartGame -= OnStartGame;
        m_lobbyNotifier.OnConnectionLost -= OnConnectionLost;
        m_lobbyNotifier.OnCloseConnectionCmd -= OnCloseConnectionCmd;


        m_lobbyNotifier.OnPlayerNameSet -= OnPlayerNameSet;
        m_lobbyNotifier.OnEnemyNameSet -= OnEnemyNameSet;
        m_lobbyNotifier.OnEnemySkin -= OnEnemySkin;
    }

    void Update()
    {
        if (_timerScale != 0)
        {
            _Timer += Time.deltaTime * _timerScale;

            if (_Timer < float.NaN)
                _Timer = 0f;

            // Counting up truncates, so 4.9 s elapsed shows 4.
            int shownSeconds = (int)_Timer;

            if (_timerScale < 0)
            {
                // Counting down rounds up, so 2.3 s left shows 3. The timer is not stopped at zero
                // and keeps going negative.
                shownSeconds = Mathf.CeilToInt(_Timer);
            }
            else if (m_gameSettings.MaxTimerConnectionWait < _Timer)
            {
                // Counting up: with MaxTimerConnectionWait at 30, the first frame past 30 s stops
                // and resets the timer and raises the timeout. That frame still shows the
                // truncated value, here 30.
                _timerScale = 0;
                _Timer = 0f;
                m_lobbyNotifier.OnConnectionTimeOut.Invoke();
            }

            // Clamps a countdown that has run past zero so the text stays at 0.
            if (shownSeconds < 0)
                shownSeconds = 0;

            _WaitTimerText.text = shownSeconds.ToString();
        }
    }

    private void OnCreateMatchWait(bool show)
    {
        // During a revenge restart the event is ignored, so the panels and timer keep their
        // current state.
        if (m_gameSettings.RevengeRestart)
            return;

        // Restarts from 0 only if the timer isn't already counting up. A repeated show keeps the
        // elapsed time, while a running countdown is replaced.
        if (show && _timerScale <= 0)
        {
            _timerScale = 1;
            _Timer = 0f;
        }

        _PlayerNameText.text = UserInfo.UserName;
        _EnemyNameText.text = string.Empty;
        _enemyAvatar.gameObject.SetActive(false);
        _enemyNone.SetActive(true);
        LocalisationTool.UpdateTextGUI("Network_Lobby_6", m_infoText);
        ShowWaitPanel(show);
    }

    private void OnJoinMatchWait(bool show)
    {
        if (m_gameSettings.RevengeRestart)
            return;

        if (show && _timerScale <= 0)
        {
            _timerScale = 1;
            _Timer = 0f;
        }

        _PlayerNameText.text = UserInfo.UserName;
        _EnemyNameText.text = string.Empty;
        _enemyAvatar.gameObject.SetActive(false);
        _enemyNone.SetActive(true);
        LocalisationTool.UpdateTextGUI("Network_Lobby_7", m_infoText);
        ShowWaitPanel(show);
    }

    private void OnPlayerJoitWait(bool show)
    {
        if (m_gameSettings.RevengeRestart)
            return;

        if (show && _timerScale <= 0)
        {
            _timerScale = 1;
            _Timer = 0f;
        }

        LocalisationTool.UpdateTextGUI("Network_Lobby_1", m_infoText);
        ShowWaitPanel(show);
    }

    private void OnStartGameWait(bool show)
    {
        if (m_gameSettings.RevengeRestart)
            return;

        // Starts a 3-second countdown unless one is already running, so repeated calls don't reset
        // it.
        if (show && _timerScale >= 0)
        {
            _timerScale = -1;
            _Timer = 3f;
        }

        LocalisationTool.UpdateTextGUI("Network_Lobby_8", m_infoText);
        ShowWaitPanel(show);
    }

    private void OnErrorDisconnect(string message)
    {
        _timerScale = 0;
        _Timer = 0f;

        Font font;
        // Both GetText calls write the out font, so the font returned for "Game_3" is applied to
        // the whole combined text.
        string text = Localisation.LocalisationConfig.Instance.GetText("Network_Lobby_5", out font);
        text += ". \n" + Localisation.LocalisationConfig.Instance.GetText("Game_3", out font);

        m_errorText.font = font;
        m_errorText.text = text;
        ShowErrorPanel();
    }

    void ShowErrorPanel()
    {
        HideAll();
        m_ErrorPanel.SetActive(true);
    }

    public void ShowStartPanel()
    {
        HideAll();
        _timerScale = 0;
        _Timer = 0;

        // The other panels are hidden even when LobbyManager.IsStartForbidden leaves the start
        // panel off, so nothing shows at all in that case.
        m_startPanel.SetActive(!LobbyManager.IsStartForbidden);
    }

    void ShowWaitPanel(bool show)
    {
        HideAllExceptWait();
        // The wait panel is only toggled when its state differs, so repeated show events leave an
        // already active panel alone. Hiding it also stops the timer.
        if (m_waitPanel.activeSelf != show)
            m_waitPanel.SetActive(show);

        if(show == false)
        {
            _timerScale = 0;
            _Timer = 0f;
        }
    }

    public void Cancel()
    {
        // Both flags are cleared before the notifier's Cancel runs.
        m_lobbyNotifier.OneMoreGame = false;
        m_gameSettings.InvitedFromSteam = false;
        m_lobbyNotifier.Cancel();
    }

    void OnStartGame()
    {
        _timerScale = 0;
        _Timer = 0f;

        m_gameSettings.InvitedFromSteam = false;
        HideAll();
    }

    public void HideAll()
    {
        m_startPanel.SetActive(false);
        m_waitPanel.SetActive(false);
        m_ErrorPanel.SetActive(false);
        m_DisconnectPanel.SetActive(false);
    }

    void HideAllExceptWait()
    {
        m_startPanel.SetActive(false);
        m_ErrorPanel.SetActive(false);
        m_DisconnectPanel.SetActive(false);
    }

    void OnConnectionLost()
    {
        // A drop shows the disconnect panel only if no close command has arrived and the game
        // isn't finished. After a close command, an unfinished game goes to the error panel
        // instead. A finished game changes nothing.
        if (!m_connectionClosed && !m_gameSettings.GameFinish)
        {
            m_startPanel.SetActive(false);
            m_waitPanel.SetActive(false);
            m_ErrorPanel.SetActive(false);
            m_DisconnectPanel.SetActive(true);
        }
        else
        {
            Font font;
            string text = Localisation.LocalisationConfig.Instance.GetText("Network_Lobby_5", out font);
            if(!m_gameSettings.GameFinish)
                OnErrorDisconnect(text);
        }
    }

    public void CloseAfterDisconnect()
    {
        m_lobbyNotifier.CloseNetGame();
    }

    void OnCloseConnectionCmd()
    {
        m_connectionClosed = true;
    }

    void OnPlayerNameSet(string name)
    {
        _PlayerNameText.text = name;
    }

    void OnEnemyNameSet(string name)
    {
        // Starts the prematch countdown from UserInfo.PrematchCountdown unless one is already
        // running. Whichever of the name or skin events arrives first starts it, and the second
        // does not restart it.
        if (_timerScale != -1)
        {
            _timerScale = -1;
            _Timer = UserInfo.PrematchCountdown;
        }
        _EnemyNameText.text = name;
    }
    void OnEnemySkin(int skin)
    {
        // Only the first skin applies. Later skin events are ignored while the avatar is shown,
        // until a create or join wait hides it again.
        if(_enemyAvatar.gameObject.activeSelf == false)
        {
            if (_timerScale != -1)
            {
                _timerScale = -1;
                _Timer = UserInfo.PrematchCountdown;
            }
            UserInfo.EnemySkinID = skin;
            _enemyAvatar.gameObject.SetActive(true);
            _enemyAvatar.FadeEyes();
            _enemyNone.SetActive(false);
        }
    }

    public void PlayAgain()
    {
        // Without an invite, sets OneMoreGame and reloads the network lobby scene. With an invite,
        // it behaves like Cancel.
        if (!m_gameSettings.InvitedFromSteam)
        {
            m_lobbyNotifier.OneMoreGame = true;
            UnityEngine.SceneManagement.SceneManager.LoadSceneAsync(Common.SceneConstsName.NetworkLobby);
        }
        else
        {
            Cancel();
        }
    }

  

   
}
