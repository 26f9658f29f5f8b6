/*
 * Loads the network lobby scene as soon as this component is enabled.
 */
using Common;
using UnityEngine;
using UnityEngine.SceneManagement;

public class GoToNetworkScene : MonoBehaviour
{
    private void OnEnable()
    {
        SceneManager.LoadScene(SceneConstsName.NetworkLobby);
    }
}
