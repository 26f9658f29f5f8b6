/*
 * Button handlers for scene changes and pausing. LoadFirstSceme finds a LobbyManager by tag when
 * none is assigned, switches to main-menu mode, calls SafeLoadMain and clears its lobby scene
 * name, then loads the main menu asynchronously. LoadSettings loads synchronously, and the pause
 * pair toggles GamePause.Pause.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using Common;

public class ButtonsActions : MonoBehaviour
{
    public GameObject destroyOnChangeScene;
    public LobbyManager Lobby;
    bool _toDestroy = false;

    public void LoadFirstSceme()
    {

        if (Lobby == null)
        {
            var lobbyObject = GameObject.FindGameObjectWithTag("LobbyManager");
            if (lobbyObject != null)
            {
                Lobby = lobbyObject.GetComponent<LobbyManager>();
            }
        }

        if (Lobby != null)
        {
            LobbyManager.MainMenuMode();
            Lobby.SafeLoadMain();
            Lobby.lobbyScene = string.Empty;
        }


        _toDestroy = true;

        SceneManager.LoadSceneAsync(SceneConstsName.MainMenu);
    }

    private void OnDestroy()
    {
        if (_toDestroy)
        {
        }
    }

    public void LoadSettings()
    {
        SceneManager.LoadScene(SceneConstsName.Settings);
    }

    public void PauseTheGame()
    {
        GamePause.Pause = true;
    }
    public void ResumeGame()
    {
        GamePause.Pause = false;
    }

}
