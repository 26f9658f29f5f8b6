/*
 * Runs the main menu. On Start it plays background music, cancels the lobby and hides the canvases
 * of any LobbyGui, LobbyPlayer or LobbyManager it finds, and sets DOTween capacity. It then looks
 * for a "+connect_lobby <value>" command-line pair to go straight to the network lobby. The static
 * _wasLoadedFromArgs lets that pair trigger only once per process. StartGame and StartNetGame wait
 * 0.2 s, then set GameSettingsSystem flags and load the game or network lobby scene.
 */
using UnityEngine;
using Common;
using UnityEngine.UI;
using Localisation;
using UnityEngine.SceneManagement;

public class StartMenu : MonoBehaviour
{
    public GameSettingsSystem m_gameSettings;

    [SerializeField]
    private Animations.Spine.SpineAnimationConfig _animationConfig;

    /// <summary>
    /// Static, so it survives scene reloads. After one launch from arguments, later visits to this
    /// menu skip the argument check.
    /// </summary>
    private static bool _wasLoadedFromArgs = false;

    void Start()
    {        
        MusicManager.Instance.PlaySound(SoundType.BackgoundMusic, 0f);

        DisableNet();        

        DG.Tweening.DOTween.SetTweensCapacity(500, 50);

        m_gameSettings.SteamArgs = string.Empty;        
        string[] arguments = System.Environment.GetCommandLineArgs();

        if (arguments == null || _wasLoadedFromArgs)
        {
            UnityEngine.Network.Disconnect();
            return;
        }

        for (int i = 0; i < arguments.Length; i++)
        {
            // The length test makes sure a value follows the flag before it is read into
            // SteamArgs.
            if (arguments[i] == "+connect_lobby" && arguments.Length > i + 1)
            {
                _wasLoadedFromArgs = true;
                m_gameSettings.SteamArgs = arguments[i + 1];
                Debug.LogError(m_gameSettings.SteamArgs);
                StartNetGame();
            }
        }


    }

    void DisableNet()
    {
        LobbyGui lobbyGui = FindObjectOfType<LobbyGui>();
        if (lobbyGui != null)
        {
            // Lobby objects found here come from an earlier scene. LobbyGui.Cancel runs before its
            // canvas is hidden.
            lobbyGui.Cancel();
            DisableObjectCavas(lobbyGui.gameObject);
        }

        LobbyPlayer lobbyPlayer = FindObjectOfType<LobbyPlayer>();
        if (lobbyPlayer != null)
        {
            DisableObjectCavas(lobbyPlayer.gameObject);
        }

        LobbyManager lobbyManager = FindObjectOfType<LobbyManager>();
        if (lobbyManager != null)
        {
            DisableObjectCavas(lobbyManager.gameObject);
        }
    }

    public static void DisableObjectCavas(GameObject g)
    {
        // Takes the first Canvas on the object or its children and deactivates that canvas's
        // GameObject. An object without a canvas is left as it is.
        Canvas c = g.GetComponentInChildren<Canvas>();

        if (c == null)
            return;

        c.gameObject.SetActive(false);
    }

    public void StartGame()
    {
        Invoke("I_StartGame", 0.2f);
    }

    private void I_StartGame()
    {
        // Sets a random enemy skin through RandomUtils.GetRadomExpect over the skin count, passing
        // the player's SkinID.
        UserInfo.EnemySkinID = RandomUtils.GetRadomExpect(0, _animationConfig.SpineAnimationSettings.Count, UserInfo.SkinID) ;
        m_gameSettings.LocalGame = true;
        m_gameSettings.GameFinish = false;
        // LoadSceneAsync runs only when the Game scene isn't already active. The local-game flags
        // are set either way.
        if (SceneManager.GetActiveScene().name != SceneConstsName.Game)
        {
            Debug.Log("Start Game");
            SceneManager.LoadSceneAsync(SceneConstsName.Game);
        }
    }

    public void StartNetGame()
    {
        Invoke("I_StartNetGame", 0.2f);
    }

    private void I_StartNetGame()
    {
        m_gameSettings.LocalGame = false;
        LobbyManager.NetworkMenuMode();

        SceneManager.LoadSceneAsync(SceneConstsName.NetworkLobby);
    }

    void Update()
    {

    }

    public void Exit()
    {
        Application.Quit();
    }
    
}
