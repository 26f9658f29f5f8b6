/*
 * Starts a hint countdown after an enemy miss, a player hit, an enemy ship sinking, or the first
 * camera-ready event when the notifier reports a first move. Any player shot, and the move to
 * watch the enemy, stops it. About 21 seconds in, Hint.ShowHint is called after the countdown is
 * stopped, and a win or loss disables hints for good. Subscriptions made in OnEnable are removed
 * in OnDisable.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class HindController : MonoBehaviour
{
	public HindHandler Hint;
	public BattleSystemNotofier _notifiere;
	Coroutine _coroutine;
	bool _isHintValid = true;
	bool _wasFirstMove = false;

	void OnEnable()
	{
		var battle = GetComponent<BattleController>();
		_notifiere = battle.m_battleSystem;
		_notifiere.OnPlayerShootResult += OnPlayerShootResult;
		_notifiere.OnEnemyShipSinked += EnemyPlayerSink;
		_notifiere.OnEnemyShootResult += OnEnemyShootResult;
		_notifiere.OnCameraReady += OnPlayerMove;
		_notifiere.OnPlayerStateChange += OnPlayerStateChange;
		_notifiere.OnLoose += DontShowHintEver;
		_notifiere.OnWin += DontShowHintEver;
	}


	void DontShowHintEver()
	{
		_isHintValid = false;
		StopAll();
	}

	void OnPlayerStateChange(BATTLE_CONTROLLER_STATE value)
	{
		if (value == BATTLE_CONTROLLER_STATE.MOVE_TO_WATCH_ENEMY_MOVE_POS)
		{
			StopAll();
		}
	}

	void EnemyPlayerSink(int hitcell, List<int> cells, int shiptype, int shipvariant, int startcellid)
	{
		StartToCalculateToShowHint();
	}


	/// <summary>
	/// Only the first camera-ready event counts; later ones return at once.
	/// </summary>
	void OnPlayerMove()
	{
		if (_wasFirstMove)
		{
			return;
		}
		_wasFirstMove = true;
		if (_notifiere.FirstMove)
		{
			StartToCalculateToShowHint();
		}
	}


	void OnEnemyShootResult(int cellid, SHOOT_RESULT result)
	{
		if (result == SHOOT_RESULT.MISS)
		{
			StartToCalculateToShowHint();
		}
	}

	void OnPlayerShootResult(int cellid, SHOOT_RESULT result)
	{
		StopAll();
		if (result == SHOOT_RESULT.HIT)
		{
			StartToCalculateToShowHint();
		}
	}

	void OnDisable()
	{
		_notifiere.OnPlayerShootResult -= OnPlayerShootResult;
		_notifiere.OnEnemyShipSinked -= EnemyPlayerSink;
		_notifiere.OnEnemyShootResult -= OnEnemyShootResult;
		_notifiere.OnCameraReady -= OnPlayerMove;
		_notifiere.OnPlayerStateChange -= OnPlayerStateChange;
		_notifiere.OnLoose -= DontShowHintEver;
		_notifiere.OnWin -= DontShowHintEver;
	}

	IEnumerator IShowHintDetecter()
	{
		Debug.Log("Start to show hint");

		float time = 0;
		// Ticks once a second; on the 21st tick time exceeds 20, and ShowHint calls StopAll, which
		// ends this coroutine, so the hint shows once per countdown.
		while (time < 40)
		{
			yield return new WaitForSeconds(1);
			time++;
			if (time > 20)
			{
				ShowHint();
			}
		}
	}

	void ShowHint()
	{

		StopAll();
		if (!_isHintValid)
		{
			return;
		}
		Hint.ShowHint();
	}

	void StopAll()
	{
		// Does nothing while the object is inactive, and Hint.StopHint is then not called either.
		if (gameObject == null || gameObject.activeInHierarchy == false)
		{
			return;
		}

		if (!(_coroutine is null))
		{
			StopCoroutine(_coroutine);
		}
		Hint.StopHint();
		Debug.Log("Stop to show hint");
	}

	void StartToCalculateToShowHint()
	{
		if (!_isHintValid)
		{
			return;
		}
		StopAll();
		_coroutine = StartCoroutine(IShowHintDetecter());
	}
}
