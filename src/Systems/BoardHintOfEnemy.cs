/*
 * Shows a panel counting the enemy's remaining ships by size, driven by a BattleController on the
 * same GameObject. Each frame it watches the controller's state. Entering the shoot-position state
 * recounts the ships and slides the panel in. Entering the watch-enemy state, or a win, loss or
 * inactivity event, slides it off to the right. When the enemy's remaining-ship list shrinks, the
 * counts are rebuilt and any changed number pulses.
 */
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

namespace Systems
{
    [System.Serializable]
    public class Hint
    {
        public string name;
        public Text Text;
        public int Size;
        public int Amount;
        public int PreviousAmount;

        public void Increase()
        {
            Amount++;
            Text.text = Amount.ToString();
        }
    }

    public class BoardHintOfEnemy : MonoBehaviour
    {

        BattleController _battleController;



        int _amountOfPreviousLeftShips;

        [SerializeField]
        private List<Hint> _hints;

        [SerializeField]
        private RectTransform _hintsTr;

        private BATTLE_CONTROLLER_STATE _previousState;

        private float _startX;

        private void Awake()
        {

            _battleController = GetComponent<BattleController>();

            _amountOfPreviousLeftShips = _battleController.m_enemyShipsLeft.Count;

            for (int i = 0; i < _hints.Count; i++)
            {
                _hints[i].Text.text = _hints[i].Amount.ToString();
            }

            _startX = _hintsTr.anchoredPosition.x;

            // Parks the panel 100 units past the screen width, off the right edge; _startX is
            // where it slides back to.
            _hintsTr.anchoredPosition = new Vector2(Screen.width + 100, _hintsTr.anchoredPosition.y);

            _battleController.m_battleSystem.OnWin += OnMyMoveEnd;
            _battleController.m_battleSystem.OnLoose += OnMyMoveEnd;
            _battleController.m_battleSystem.OnPlayerInactive += OnMyMoveEnd;
        }

        private void OnDestroy()
        {
            _battleController.m_battleSystem.OnWin -= OnMyMoveEnd;
            _battleController.m_battleSystem.OnLoose -= OnMyMoveEnd;
            _battleController.m_battleSystem.OnPlayerInactive -= OnMyMoveEnd;
        }

        private void OnMyMove()
        {
            UpdateNumOfShips();
            _hintsTr.DOAnchorPosX(_startX, 3);

        }

        private void OnMyMoveEnd()
        {
            _hintsTr.DOAnchorPosX(Screen.width + 100, 3);
        }

        void Update()
        {
            UpdateView();
            UpdateNumbers();

        }

        private void UpdateView()
        {
            // _previousState is written only in these two branches, so each state triggers once
            // until the other one occurs. For example, shoot-pos, then some other state, then
            // shoot-pos again does not slide the panel in a second time.
            if (_battleController.State == BATTLE_CONTROLLER_STATE.MOVE_TO_SHOOT_POS && _previousState != _battleController.State)
            {
                _previousState = _battleController.State;
                OnMyMove();
            }

            if (_battleController.State == BATTLE_CONTROLLER_STATE.MOVE_TO_WATCH_ENEMY_MOVE_POS && _previousState != _battleController.State)
            {
                _previousState = _battleController.State;
                OnMyMoveEnd();
            }
        }

        private void UpdateNumbers()
        {
            // Growth only moves the baseline without a recount. A shrink, such as 10 ships
            // dropping to 9, rebuilds the counts.
            if (_battleController.m_enemyShipsLeft.Count > _amountOfPreviousLeftShips)
            {
                _amountOfPreviousLeftShips = _battleController.m_enemyShipsLeft.Count;
            }

            if (_amountOfPreviousLeftShips > _battleController.m_enemyShipsLeft.Count)
            {
                _amountOfPreviousLeftShips = _battleController.m_enemyShipsLeft.Count;
                UpdateNumOfShips();
            }
        }

        private void UpdateNumOfShips()
        {
            // Counts restart from zero on every rebuild. A ship matching no hint's Size is not
            // counted, and one matching several hints is counted in each.
            for (int i = 0; i < _hints.Count; i++)
            {
                _hints[i].Amount = 0;
                _hints[i].Text.text = "0";
            }


            foreach (var ship in _battleController.m_enemyShipsLeft)
            {
                for (int i = 0; i < _hints.Count; i++)
                {
                    if (_hints[i].Size == ship.ShipType)
                    {
                        _hints[i].Increase();
                    }
                }
            }


            // Only rows whose count differs from the last rebuild pulse, e.g. size 3 dropping from
            // 2 to 1 animates that row alone.
            for (int i = 0; i < _hints.Count; i++)
            {
                if (_hints[i].PreviousAmount != _hints[i].Amount)
                {
                    ScoreAnimation(_hints[i].Text);
                }
                _hints[i].PreviousAmount = _hints[i].Amount;
            }
        }

        private void ScoreAnimation(Text txt)
        {
            // Finishing and then killing any running tween on the text makes a new pulse start
            // from its final scale. The pulse runs four 0.2 s steps through scales 1.2, 0.9, 1.1
            // and 1.0.
            txt.transform.DOComplete();
            txt.transform.DOKill();

            var _sequence = DOTween.Sequence();
            _sequence.Append(txt.transform.DOScale(Vector3.one * 1.2f, 0.2f));
            _sequence.Append(txt.transform.DOScale(Vector3.one * 0.9f, 0.2f));
            _sequence.Append(txt.transform.DOScale(Vector3.one * 1.1f, 0.2f));
            _sequence.Append(txt.transform.DOScale(Vector3.one * 1.0f, 0.2f));
        }
    }
}
