using Common;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// This class is connected to the script which call different Systems Nodifier
/// there we can leave local and nework game
/// </summary>
public class ExitMenu : MonoBehaviour
{
    public BattleSystemNotofier m_battleSystem;
    public LobbySystemNotofier m_LobbySys;
    public GameSettingsSystem m_gameSettings;

    private void OnEnable()
    {
        // Pauses while the menu is shown and resumes when it closes or is destroyed.
        GamePause.Pause = true;
    }

    private void OnDisable()
    {
        GamePause.Pause = false;
    }

    public void Exit()
    { 
        // A local game goes back to the main menu scene; a network game is closed through the
        // lobby system.
        if (m_gameSettings.LocalGame)
        {
            Debug.Log("==== Start");
            SceneManager.LoadSceneAsync(SceneConstsName.MainMenu);
        }
        else
        {
            m_LobbySys.CloseNetGame();
        }
    }      
}
