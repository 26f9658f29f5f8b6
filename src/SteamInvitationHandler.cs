/*
 * Handles an accepted invite by storing its arguments in the shared game settings, switching to
 * network play, calling Cancel on the lobby notifier and loading the network transition scene.
 */
using Localisation;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Common;

public class SteamInvitationHandler : MonoBehaviour {
    public GameSettingsSystem m_gameSettings;
    public LobbySystemNotofier m_lobbyNotifier;

    private void OnEnable() {
    }

    private void OnAcceptInvite(string steamArgs) {
        m_gameSettings.SteamArgs = steamArgs;
        m_gameSettings.LocalGame = false;
        Debug.LogError("SteamInvite " + steamArgs);
        m_lobbyNotifier.Cancel();
        SceneManager.LoadScene(SceneConstsName.GoToNetworkScene);
    }
}
