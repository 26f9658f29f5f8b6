/*
 * Collects the player's battle score and shows it on the end-of-battle panel. Start subscribes to
 * the BattleController's notifier. Each hit and each sunk enemy ship before the game finishes adds
 * a reward from the injected UserStatsHandler and spawns a floating "+points" label over the enemy
 * cell. On a win or a loss it updates stats, drops the hidden totals panel into place, counts the
 * numbers up in chained coroutines and saves the points and gold.
 */
using DG.Tweening;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Zenject;
using UserStats.Common;

namespace Systems
{
    public class BoardStatsCollector : MonoBehaviour
    {
        BattleSystemNotofier _notifiere;
        GameSettingsSystem _gameSettings;
        BattleController _battleController;


        [SerializeField]
        Text _hits;
        [SerializeField]
        Text _kills;
        [SerializeField]
        Text _win;
        [SerializeField]
        Text _total;
        [SerializeField]
        Text _gold;

        [SerializeField]
        Text _totalLose;
        [SerializeField]
        Text _goldLose;

        int _currentHits = 0;
        int _currentKills = 0;
        int _currentWin = 0;

        [SerializeField]
        private RectTransform _totalParent;

        [SerializeField]
        BoardAnimationText _prefabToShowAmountOfText;
        [SerializeField]
        Transform _prefabToShowAmountOfTextParent;


        [SerializeField]
        GameObject[] _disableOnShowWin;

        bool _isFirstShoot = true;

        /// <summary>
        /// Filled by Zenject injection; every stats, reward and save call goes through it.
        /// </summary>
        [Inject] public UserStatsHandler _userStatsHandler { get; private set;}

        float _startY;

        
        

        void Start()
        {
            _battleController = GetComponent<BattleController>();
            _notifiere = _battleController.m_battleSystem;
            _gameSettings = _battleController.m_GameSettings;

            _notifiere.OnPlayerShootResult += OnPlayerShootResult;
            _notifiere.OnEnemyShipSinked += OnEnemyShipSinked;
            _notifiere.OnWin += OnWin;
            _notifiere.OnLoose += OnLoose;

            _totalParent.gameObject.SetActive(true);
            // _startY is the panel's world-space y at rest. Shifting the anchored position up 1000
            // hides it above, and the end animations return it to _startY.
            _startY = _totalParent.position.y;

            _totalParent.anchoredPosition+=Vector2.up*1000;
        }

        private void OnLoose()
        {
            _userStatsHandler.IncrementOnceById("TotalLose");
            _userStatsHandler.SetLose();



            TotalAnimationLose();

            ShowViewOfText();
            SaveData();
        }
        private void TotalAnimationLose()
        {
            _totalParent.gameObject.SetActive(true);
            var _sequence = DOTween.Sequence();
            // Drops to 0.1 below rest over 1.5 s, rises to 0.05 above over 0.5 s, then settles
            // over 0.3 s; the first step carries a 10 s delay on a loss.
            _sequence.Append(_totalParent.DOMoveY(_startY - 0.1f, 1.5f).SetDelay(10));
            _sequence.Append(_totalParent.DOMoveY(_startY + 0.05f, 0.5f));
            _sequence.Append(_totalParent.DOMoveY(_startY, 0.3f));
        }

        private void OnWin()
        {
            _userStatsHandler.IncrementOnceById("TotalWin");
            // SetWin's return value becomes the win bonus, shown in its own row and added to gold.
            _currentWin = _userStatsHandler.SetWin();

            TotalAnimationWin();

            ShowViewOfText();
            SaveData();
        }

        private void TotalAnimationWin()
        {
            _totalParent.gameObject.SetActive(true);
            var _sequence = DOTween.Sequence();
            // Same drop as on a loss but with a 3 s delay on the first step. The whole sequence's
            // completion hides the _disableOnShowWin objects.
            _sequence.Append(_totalParent.DOMoveY(_startY - 0.1f, 1.5f).SetDelay(3));
            _sequence.Append(_totalParent.DOMoveY(_startY + 0.05f, 0.5f));
            _sequence.Append(_totalParent.DOMoveY(_startY, 0.3f)).OnComplete(()=>
            {
                if (_disableOnShowWin != null)
                {
                    for (int i = 0; i < _disableOnShowWin.Length; i++)
                    {
                        _disableOnShowWin[i].SetActive(false);
                    }
                }
            });
        }

        void ShowViewOfText()
        {
            var total = _currentHits + _currentKills;
            // Total is hits plus kill points. Gold is GetGoldReward over TotalScore to TotalScore
            // plus total, plus the win bonus, the same formula SaveData uses.
            var gold = _userStatsHandler.GetGoldReward(_userStatsHandler.TotalScore, _userStatsHandler.TotalScore + total) + _currentWin;
            // Rows count up one after another: hits after 3 s, then kills, then wins, then both
            // total rows side by side, each followed by its gold row. At 0.02 s per unit, 50 hit
            // points take about a second, while gold counts at 0.1 s per unit.
            StartCoroutine(AnimationOfText(0, _currentHits, _hits, 3, 0.02f, () =>
            {
                StartCoroutine(AnimationOfText(0, _currentKills, _kills, 0, 0.02f, () =>
                {
                    StartCoroutine(AnimationOfText(0, _currentWin, _win, 0, 0.02f, () =>
                    {

                        StartCoroutine(AnimationOfText(0, total, _totalLose, 0, 0.02f, () =>
                        {
                            StartCoroutine(AnimationOfText(0, gold, _goldLose, 0, 0.1f, () =>
                            {


                            }));
                        }));


                        StartCoroutine(AnimationOfText(0, total, _total, 0, 0.02f, () =>
                        {
                            StartCoroutine(AnimationOfText(0, gold, _gold, 0, 0.1f, () =>
                             {


                             }));
                        }));
                    }));
                }));
            }));
        }



        void SaveData()
        {
            // Called right after the counting coroutines start. It recomputes gold with the
            // display's formula and adds points and gold to the stored stats.
            int total = _currentHits + _currentKills;
            
            int gold = _userStatsHandler.GetGoldReward(_userStatsHandler.TotalScore, _userStatsHandler.TotalScore + total) + _currentWin;

            _userStatsHandler.IncrementPointsByValue(total);
            _userStatsHandler.IncrementGoldByValue(gold);
        }

        IEnumerator AnimationOfText(int start, int end, Text text, float delay, float speed, System.Action callBack)
        {
            yield return new WaitForSeconds(delay);

            // Shows start up to end minus one, waiting speed seconds after each, then shows end
            // and invokes the callback. If end is not above start, end appears right after the
            // delay.
            for (int i = start; i < end; i++)
            {
                text.text = i.ToString();
                yield return new WaitForSeconds(speed);
            }

            text.text = end.ToString();

            callBack();
        }

        private void OnDestroy()
        {
            _notifiere.OnPlayerShootResult -= OnPlayerShootResult;
            _notifiere.OnEnemyShipSinked -= OnEnemyShipSinked;
            _notifiere.OnWin -= OnWin;
             _notifiere.OnLoose -= OnLoose;
        }

        /// <summary>
        /// After the delay, spawns a floating label under the configured parent and starts it at
        /// the given world position.
        /// </summary>
        IEnumerator IShowTextAnimationOfPoints(string text, Vector3 pos, float delay)
        {
            yield return new WaitForSeconds(delay);
            var anim = Instantiate(_prefabToShowAmountOfText);
            anim.transform.SetParent(_prefabToShowAmountOfTextParent);
            anim.StartAnimation(text, pos);
        }

        #region Button events



        void OnPlayerShootResult(int cellid, SHOOT_RESULT result)
        {
            // Only hits score, and nothing is scored once the game is marked finished.
            if (!_gameSettings.GameFinish && result == SHOOT_RESULT.HIT)
            {

                if (_isFirstShoot)
                {
                    _userStatsHandler.SetStatToValue("FirstShootHit", 1);
                }

                int score = _userStatsHandler.GetScoreReward("HIT");

                _currentHits += score;

                Vector3 pos = GetCellPos(cellid);

                // The label appears after 2 s, offset 10 units along negative z from the cell.
                StartCoroutine(IShowTextAnimationOfPoints("+" + score, pos + Vector3.back * 10, 2f));
            }

            // Cleared after the first result of any kind, so FirstShootHit is set here only when
            // the first reported result is a hit.
            _isFirstShoot = false;
        }

        Vector3 GetCellPos(int cellid)
        {
            foreach (var item in _battleController.m_EnemyBoard.Board)
            {
                if (item.Id == cellid) return item.cellKeeper.transform.position;
            }

            // A cell id missing from the enemy board yields Vector3.forward as the label position.
            return Vector3.forward;
        }

        void OnEnemyShipSinked(int cellId, List<int> cells, int shiptype, int shipvariant, int startcellid)
        {
            Vector3 pos = GetCellPos(cellId);
            if (!_gameSettings.GameFinish)
            {

                if (_isFirstShoot)
                {
                    _userStatsHandler.SetStatToValue("FirstShootHit", 1);
                }
                _isFirstShoot = false;
                // Ship types 1 to 4 map to reward keys KILL_1 to KILL_4, and any other type adds
                // no points and shows no label. Sink labels wait 4 s.
                switch (shiptype)
                {
                    case 1:

                        int score = _userStatsHandler.GetScoreReward("KILL_1");

                        _currentKills += score;
   
                        StartCoroutine(IShowTextAnimationOfPoints("+" + score, pos + Vector3.back * 10, 4f));

                        break;

                    case 2:

                        int score2 = _userStatsHandler.GetScoreReward("KILL_2");
                        _currentKills += score2;                       
                        StartCoroutine(IShowTextAnimationOfPoints("+" + score2, pos + Vector3.back * 10, 4f));
                        break;
                    case 3:

                        int score3 = _userStatsHandler.GetScoreReward("KILL_3");
                        _currentKills += score3;                    
                        StartCoroutine(IShowTextAnimationOfPoints("+" + score3, pos + Vector3.back * 10, 4f));
                        break;
                    case 4:

                        int score4 = _userStatsHandler.GetScoreReward("KILL_4");
                        _currentKills += score4;                        
                        StartCoroutine(IShowTextAnimationOfPoints("+" + score4, pos + Vector3.back * 10, 4f));
                        break;
                }
            }
        }
        #endregion
    }
}
