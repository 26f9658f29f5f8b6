/*
 * Drives the end-of-match screens and the rematch flow. Awake subscribes to win, loss, inactivity
 * and revenge events on two battle notifiers, and to a connection-lost event on the lobby
 * notifier. Win and loss pause the game, then show their panels after delays set up through
 * string-named Invoke calls; the loss path moves the camera first. The button handlers branch on
 * LocalGame: local play reloads scenes, while network play goes through the lobby notifier.
 * _connectionLost, set by OnConnectionLost, decides what the revenge button does.
 */
using DG.Tweening;
using Localisation;
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

using Common;

public class ResultMenu : MonoBehaviour
{
    public BattleSystemNotofier m_battleSystemNotifier;          //=> AllRefInInspector
    public BattleSystemNotofier m_enemySystemNotifier;           //=> AllRefInInspector
    public GameSettingsSystem m_gameSettings;                    //=> AllRefInInspector
    public LobbySystemNotofier m_LobbySystem;                    //=> AllRefInInspector
    public GameObject m_panelWin;                                //=> AllRefInInspector
    public GameObject m_panelLoose;                              //=> AllRefInInspector
    public GameObject m_buttonsWinLoosePnl;                      //=> AllRefInInspector
    public GameObject m_panelInactive;                           //=> AllRefInInspector

    public Button m_wantRevenge;                                 //=> AllRefInInspector
    public Button m_wantRevengeSecond;                           //=> AllRefInInspector
    public GameObject _RevengePanel;                             //=> AllRefInInspector
    public GameObject m_enemyExit;                               //=> AllRefInInspector
    public Text m_enemyExitText;                                 //=> AllRefInInspector
    public GameObject m_playerRevenge;                           //=> AllRefInInspector
    public GameObject m_enemyRevenge;                            //=> AllRefInInspector
    public GameObject _revengeProgress;                          //=> AllRefInInspector

    [SerializeField]
    private GameObject _shipPlacemntHolder;

    [SerializeField]
    private GameObject _mainCamera;

    [SerializeField]
    private Transform _onLoserPosition;

    [SerializeField]
    private BattleController _battleController;

    private bool _connectionLost = false;

    /// <summary>
    /// Clears the pause flag on load, because Win and Loose set it and Restart or RevengeRequest
    /// can reload this same scene.
    /// </summary>
    private void Awake()
    {
        GamePause.Pause = false;
        m_battleSystemNotifier.OnWin += Win;
        m_battleSystemNotifier.OnLoose += Loose;
        m_battleSystemNotifier.OnPlayerInactive += InactivePlayer;

        m_battleSystemNotifier.OnPlayerRevengeRequest += OnPlayerRevenge;
        m_enemySystemNotifier.OnPlayerRevengeRequest += OnEnemyRevenge;

        m_LobbySystem.OnConnectionLost += OnConnectionLost;
    }

    /// <summary>
    /// Removes each of the six handlers added in Awake, so a later event cannot reach this
    /// destroyed component.
    /// </summary>
    private void OnDestroy()
    {
        m_battleSystemNotifier.OnWin -= Win;
        m_battleSystemNotifier.OnLoose -= Loose;
        m_battleSystemNotifier.OnPlayerInactive -= InactivePlayer;

        m_battleSystemNotifier.OnPlayerRevengeRequest -= OnPlayerRevenge;
        m_enemySystemNotifier.OnPlayerRevengeRequest -= OnEnemyRevenge;

        m_LobbySystem.OnConnectionLost -= OnConnectionLost;
    }

    void Win()
    {
        GamePause.Pause = true;
        // I_Win is looked up by name, so renaming that method silently breaks this delayed call.
        Invoke("I_Win", 2f);
    }

    private void I_Win()
    {
        m_wantRevenge.gameObject.SetActive(false);
        m_wantRevengeSecond.gameObject.SetActive(false);
        m_panelWin.SetActive(true);
        m_buttonsWinLoosePnl.SetActive(true);

        // The placement holder is optional on this path and is hidden only when assigned.
        if (_shipPlacemntHolder != null)
        {
            _shipPlacemntHolder.SetActive(false);
        }
    }

    void Loose()
    {
        GamePause.Pause = true;
        // On a loss the revenge buttons are hidden at once, whereas on a win they are hidden only
        // when the panel appears after 2 seconds.
        m_wantRevenge.gameObject.SetActive(false);
        m_wantRevengeSecond.gameObject.SetActive(false);
        Invoke("I_Lose", 2f);
    }

    private void I_Lose()
    {
        // Timeline: Loose waits 2 s, the camera then glides to _onLoserPosition over 2 s, and
        // LosePopup runs 4 s after that, so the loss panel shows about 8 s after the event.
        _mainCamera.transform.DOMove(_onLoserPosition.position, 2).OnComplete(() =>
        {
            Invoke("LosePopup", 4f);            
        });
    }

    /// <summary>
    /// Coroutine that sinks the remaining enemy ships one batch every 0.2 s. Each pass removes at
    /// least the first ship, since its type matches itself, so the loop ends once the list is
    /// empty.
    /// </summary>
    private IEnumerator IRemoveAllShip()
    {
        while (_battleController.m_enemyShipsLeft.Count > 0)
        {
            ShowEnemyShipSinkedAnimation(_battleController.m_enemyShipsLeft[0]);
            yield return new WaitForSeconds(0.2f);
        }
    }

    /// <summary>
    /// Copies the given ship's variant and start cell Id to every ship of the same type in
    /// m_enemyShipsLeft, then removes each one from the list and places it on the enemy board at
    /// the cell with that Id. When called from IRemoveAllShip, the given ship is index 0 of the
    /// list, so it is removed and placed as well.
    /// </summary>
    private void ShowEnemyShipSinkedAnimation(ShipKeeper ship)
    {
        var cells = ship.ship.Cells;
        var type = ship.ShipType;
        var variant = ship.VariantNumber;
        var cellId = ship.ship.startCell.Id;

        // Removing inside this forward loop shifts the next item into index i, so i steps back to
        // look at it too.
        for (int i = 0; i < _battleController.m_enemyShipsLeft.Count; i++)
        {
            ShipKeeper enemyShip = _battleController.m_enemyShipsLeft[i];
            if (enemyShip.ShipType == type)
            {
                _battleController.m_enemyShipsLeft.Remove(enemyShip);
                i--;
                enemyShip.VariantNumber = variant;

                foreach (var cell in _battleController.m_EnemyBoard.Board)
                {
                    if (cell.Id == cellId)
                    {
                        var updatedCells = new System.Collections.Generic.List<CellKeeper>();
                        // ShipTakePlace runs only when TryPlace succeeds; otherwise the ship is
                        // already off the list and stays unplaced.
                        if (ShipPlacer.TryPlace(cell.cellKeeper, enemyShip, ref updatedCells,false))
                        {
                            ShipPlacer.ShipTakePlace(enemyShip, true);
                        }
                    }
                }
            }
        }
    }

    void LosePopup()
    {
        MusicManager.Instance.PlaySound(SoundType.Lose, 0);
        m_panelLoose.SetActive(true);
        _shipPlacemntHolder.SetActive(false);
    }

    void InactivePlayer()
    {
        m_panelInactive.SetActive(true);
    }

    /// <summary>
    /// Local play reloads the current scene by build index; network play leaves closing the match
    /// to the lobby notifier.
    /// </summary>
    public void Restart()
    {
        if (m_gameSettings.LocalGame)
        {
            SceneManager.LoadSceneAsync(SceneManager.GetActiveScene().buildIndex);
        }
        else
        {
            m_LobbySystem.CloseNetGame();
        }
    }

    /// <summary>
    /// Local play returns to the main menu; network play closes the match through the lobby
    /// notifier, the same as Restart.
    /// </summary>
    public void Exit()
    {
        if (m_gameSettings.LocalGame)
        {
            Debug.Log("==== Start");
            SceneManager.LoadSceneAsync(SceneConstsName.MainMenu);
        }
        else
        {
            m_LobbySystem.CloseNetGame();
        }
    }

    /// <summary>
    /// Records the loss for RevengeRequest and clears every revenge indicator before anything else
    /// is shown.
    /// </summary>
    private void OnConnectionLost()
    {
        _connectionLost = true;
        ////если в этот момент заказали реверанс, то просто закрываем игру
        m_playerRevenge.SetActive(false);
        m_enemyRevenge.SetActive(false);
        _revengeProgress.SetActive(false);

        // The exit message appears only if the player had already asked for a rematch.
        if (m_battleSystemNotifier.PlayerWantRevenge)
        {
            Font font;
            string text = LocalisationConfig.Instance.GetText("Network_Lobby_11", out font);
            // The two localized strings are joined with ". ", and the font returned by this second
            // lookup replaces the first one and is the font applied.
            text += ". " + LocalisationConfig.Instance.GetText("Game_3", out font);
            m_enemyExitText.text = text;
            m_enemyExitText.font = font;
            m_enemyExit.SetActive(true);
        }
        m_wantRevenge.gameObject.SetActive(false);
        m_wantRevengeSecond.gameObject.SetActive(false);
    }

    /// <summary>
    /// Fired by the player's own notifier. The progress indicator shows even when the enemy-exit
    /// message keeps the player marker hidden.
    /// </summary>
    private void OnPlayerRevenge()
    {
        //Если в этот момент ворог сказал, что не будет иггратт то больше айтему не увидит реверанс
        if (!m_enemyExit.activeSelf)
        {
            m_playerRevenge.SetActive(true);
        }

        _revengeProgress.SetActive(true);
        //если написалм то убираем менюшку
        _RevengePanel.SetActive(false);
    }

    /// <summary>
    /// Fired by the enemy's notifier. Unlike the player case, it leaves the progress indicator and
    /// the revenge panel alone.
    /// </summary>
    private void OnEnemyRevenge()
    {
        //Если в этот момент ворог сказал, что не будет иггратт то больше айтему не увидит реверанс
        if (!m_enemyExit.activeSelf)
        {
            m_enemyRevenge.SetActive(true);
        }
    }

    /// <summary>
    /// Local play reloads the scene by name. In network play a lost connection sends the player to
    /// the lobby with OneMoreGame set; otherwise the call only sets PlayerWantRevenge, which
    /// OnConnectionLost checks later.
    /// </summary>
    public void RevengeRequest()
    {
        if (m_gameSettings.LocalGame)
        {
            //Start new game
            SceneManager.LoadSceneAsync(SceneManager.GetActiveScene().name);
        }
        else
        {
            //Если соеденение потеряно, то уходим в лобби            
            if (_connectionLost == true)
            {

                m_LobbySystem.OneMoreGame = true;
                m_enemyExit.SetActive(false);
                SceneManager.LoadSceneAsync(SceneConstsName.NetworkLobby);
            }
            else
            {
                //показывыаем что хочим видиграт
                m_battleSystemNotifier.PlayerWantRevenge = true;
            }
        }
    }
}
