/*
 * Runs one side of a turn-based grid shooting battle as a state machine over
 * BATTLE_CONTROLLER_STATE. Events from m_battleSystem and m_enemyBattleSystem feed it. Movement
 * states wait for CameraReady, then become waiting or animation states, and Update counts down an
 * animation timer that calls FinishAnimation to pick the next step. The player's clicks are
 * raycast onto enemy-board cells and fired through FireTo; answers come back through EnemyAnswer
 * or EnemyShipSinked. Enemy shots are resolved against the player's own board in EnemyShoot. The
 * turn changes hands only once both sides report a finished state, and move timeouts count toward
 * an inactivity loss.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using com.Graphics.Animations;
using Common;

public class BattleController : MonoBehaviour
{

	/// <summary>
	/// Own side's battle system. Its events drive this controller, and every state change is copied
	/// into its PlayerState.
	/// </summary>
	public BattleSystemNotofier m_battleSystem;
	public BoardSystem m_PlayerBoard;
	public BoardSystem m_EnemyBoard;
	public ShipPlaceSystemNotofier m_shipNotifier;
	public ShotFire FireControllerAnimation;
	/// <summary>
	/// Opponent's battle system. Its PlayerState is read to decide when to hand the turn over and
	/// when a deferred shot may be fired. Its move timer drives the countdown shown on
	/// PlayerAvatar.
	/// </summary>
	public BattleSystemNotofier m_enemyBattleSystem;
	public ShipPack m_enemyShipPack;
	public Transform m_enemyshipPos;
	public GameSettingsSystem m_GameSettings;
	public Tutorial Tutorial;
	public SettingsSystem SettingsSystem;
	public GameObject m_explosionPrefab;
	bool m_stopInactiveGame = false;

	public AvatarHandler PlayerAvatar;
	public AvatarHandler EnemyAvatar;

	/// <summary>
	/// Consecutive move timeouts while in PLAYER_SHOOT. It is reset to 0 when the player fires. It
	/// is set to -1 after inactivity, which stops further counting because MoveTimerUpdate only
	/// counts while it is non-negative.
	/// </summary>
	int m_turnsSkipped = 0;

	protected BATTLE_CONTROLLER_STATE m_state;
	/// <summary>
	/// Cell whose shot is pending or being animated. While it is non-null, Hover and Tryshoot
	/// ignore input, so only one shot is in flight at a time.
	/// </summary>
	protected CellKeeper m_CellWaitResultAnimation;
	/// <summary>
	/// Seconds left before FinishAnimation runs. Update counts it down, and only WaitAnimation sets
	/// it.
	/// </summary>
	protected float m_animationPlayTimer;
	/// <summary>
	/// Whether the shot being animated ends the current turn. A miss sets it true; a hit or a sink
	/// sets it false, so the same side shoots again.
	/// </summary>
	bool m_turnFinish;
	/// <summary>
	/// Random value between a third of the move time and the full move time, chosen at battle
	/// start.
	/// </summary>
	float _awatarIdle;

	[SerializeField]
	AvatarHandler _avatarHandlerPlayer;
	[SerializeField]
	AvatarHandler _avatarHandlerEnemy;
	[SerializeField]
	SimpleEyes _simpleEyes;

	public bool m_IgnoreCamera = true;
	bool m_cameraReady = true;

	/// <summary>
	/// Countdown shown while waiting for the opponent to place ships in a network game. The value
	/// -1 means it has not been read from the avatar yet.
	/// </summary>
	float _waitShipPlaceTimer = -1f;
	bool _firshShoot = true;
	/// <summary>
	/// When false, visual results are applied at once and each wait is cut to a 0.3 second floor,
	/// unless the wait is forced.
	/// </summary>
	public bool ShowAnimations = true;

	/// <summary>
	/// The setter writes to m_battleSystem.PlayerState only when the value differs, so repeating
	/// the same state leaves m_battleSystem untouched. Code that reads m_state directly sees the
	/// same value.
	/// </summary>
	public BATTLE_CONTROLLER_STATE State
	{
		get
		{
			return m_state;
		}
		set
		{
			if (m_state != value)
			{
				m_state = value;
				m_battleSystem.PlayerState = m_state;
			}
		}
	}

	// Use this for initialization
	protected virtual void Start()
	{
		if (m_GameSettings != null)
			m_GameSettings.GameFinish = false;

		if (m_GameSettings == null || Tutorial == null)
		{
			SubscribeToGame();
			return;
		}

		if (m_GameSettings.LocalGame)
		{
			if (SettingsSystem.NeedTotorial)
			{
				StartTutorial();
			}
			else
				SubscribeToGame();
		}
		else {
			SubscribeToGame();
		}
	}

	void StartTutorial()
	{
		m_GameSettings.IsRuningTutorial = true;
		// The flag is cleared before the tutorial starts, so a later Start does not run it again.
		SettingsSystem.NeedTotorial = false;
		Tutorial.StartTutorial(ExitFromTutorial, SettingsSystem);
	}

	void ExitFromTutorial()
	{
		m_GameSettings.IsRuningTutorial = false;
		SettingsSystem.TutorialPased();
		SubscribeToGame();
	}

	/// <summary>
	/// Both ready events route to StartBattle, which checks both ready flags itself. This step also
	/// hides the enemy ship models, and in a local game it gives the player the first move.
	/// </summary>
	void SubscribeToGame()
	{

		if (m_GameSettings != null)
			m_GameSettings.IsRuningTutorial = false;

		m_battleSystem.OnEnemyReady += StartBattle;
		m_battleSystem.OnPlayerReady += StartBattle;

		m_battleSystem.OnEnemyShoot += EnemyShoot;
		m_battleSystem.OnEnemyShipSinked += EnemyShipSinked;
		m_battleSystem.OnPlayerShootResult += EnemyAnswer;
		m_battleSystem.OnWin += OnWin;
		m_battleSystem.OnLoose += OnLoose;
		m_battleSystem.OnCameraReady += CameraReady;
		m_battleSystem.OnMoveTimerUpdate += MoveTimerUpdate;

		m_battleSystem.OnSwitchToPlayerMove += SwichMove;

		// Opponent events are optional here, so a null opponent system simply gets no handlers.
		if (m_enemyBattleSystem != null)
		{
			m_enemyBattleSystem.OnMoveTimerUpdate += EnemyTimerUpdate;
			m_enemyBattleSystem.OnPlayerInactive += EnemyInactive;
			m_enemyBattleSystem.OnPlayerStateChange += EnemyStateChange;
			m_enemyBattleSystem.OnEnemyShowShips += OnShowAllEnemyShips;
		}


		CreateEnemyShips();
		m_battleSystem.PlayerLost = false;

		if (m_GameSettings != null && m_GameSettings.LocalGame)
		{
			m_battleSystem.FirstMove = true;
		}
	}

	/// <summary>
	/// Does anything only when ShowAnimations is false. It waits 3 seconds, reveals the remaining
	/// ships, then waits 4 more seconds and reports the loss.
	/// </summary>
	IEnumerator I_RevealShipsAndLose()
	{
		if (!ShowAnimations)
		{
			yield return new WaitForSeconds(3f);
			SendAllShip();

			yield return new WaitForSeconds(4f);
			NoMoreShips();
		}
	}

	/// <summary>
	/// Called when the opponent reveals a ship. After 4 seconds it reuses the enemy-sink display
	/// without sound, and CellId -1 marks the shot result as a sink.
	/// </summary>
	void OnShowAllEnemyShips(int hitCell, List<int> cells, int shipType, int shipVariant, int startCellId)
	{
		StartCoroutine(IShowEnemyShipSinkedAnimation(hitCell, cells, shipType, shipVariant, startCellId));
	}

	IEnumerator IShowEnemyShipSinkedAnimation(int hitCell, List<int> cells, int shipType, int shipVariant, int startCellId)
	{
		yield return new WaitForSeconds(4f);

		m_shootResult.CellId = -1;
		m_enemySinkedShip.cells = cells;
		m_enemySinkedShip.shipType = shipType;
		m_enemySinkedShip.shipVariant = shipVariant;
		m_enemySinkedShip.startCellId = startCellId;
		ShowEnemyShipSinkedAnimation(m_enemySinkedShip, false);
	}

	/// <summary>
	/// Removes the same handlers SubscribeToGame adds. Removing a handler that was never added is
	/// harmless in C#, so this works even if the tutorial never ended.
	/// </summary>
	void OnDestroy()
	{
		m_battleSystem.OnEnemyReady -= StartBattle;
		m_battleSystem.OnPlayerReady -= StartBattle;

		m_battleSystem.OnEnemyShoot -= EnemyShoot;
		m_battleSystem.OnEnemyShipSinked -= EnemyShipSinked;
		m_battleSystem.OnPlayerShootResult -= EnemyAnswer;

		m_battleSystem.OnWin -= OnWin;
		m_battleSystem.OnLoose -= OnLoose;

		m_battleSystem.OnCameraReady -= CameraReady;

		m_battleSystem.OnMoveTimerUpdate -= MoveTimerUpdate;
		m_battleSystem.OnSwitchToPlayerMove -= SwichMove;

		if (m_enemyBattleSystem != null)
		{
			m_enemyBattleSystem.OnMoveTimerUpdate -= EnemyTimerUpdate;
			m_enemyBattleSystem.OnPlayerInactive -= EnemyInactive;
			m_enemyBattleSystem.OnPlayerStateChange -= EnemyStateChange;
			m_enemyBattleSystem.OnEnemyShowShips -= OnShowAllEnemyShips;
		}
	}

	void OnWin()
	{		
		FinishBattle();
	}

	void OnLoose()
	{
		FinishBattle();
	}

	/// <summary>
	/// Reveals the ships still afloat, marks the game finished and stops both move timers. The
	/// timers are stopped only when settings exist.
	/// </summary>
	void FinishBattle()
	{
		SendAllShip();
		if (m_GameSettings != null)
		{
			m_GameSettings.GameFinish = true;
		}

		if (m_GameSettings != null)
		{
			m_battleSystem.PlayerMoveTimerStart(false, 0f);
			m_enemyBattleSystem.PlayerMoveTimerStart(false, 0f);
		}
	}

	/// <summary>
	/// Each board cell holding an unsunk ship triggers a report, so a ship is reported once per
	/// cell it occupies. The start cell id is passed both as the hit cell and as the start cell.
	/// </summary>
	public void SendAllShip()
	{
		for (int idx = 0; idx < m_PlayerBoard.Board.Length; idx++)
		{
			Cell ce = m_PlayerBoard.Board[idx];
			if (ce.ship != null && ce.ship.shipKeeper != null &&
				!ce.ship.shipKeeper.Sunk)
			{
				Ship ship = ce.ship;
				List<int> ids = new List<int>();
				for (int k = 0; k < ship.Cells.Count; k++)
				{
					ids.Add(ship.Cells[k].Id);
				}
				// With animations on, the ship is also reported as sunk on this side. Without
				// them, it is only shown to the other side.
				if (ShowAnimations)
				{
					m_battleSystem.PlayerShipSinked(ship.startCell.cellKeeper.m_cell.Id, ids, ship.shipKeeper.ShipType, ship.shipKeeper.VariantNumber, ship.startCell.cellKeeper.m_cell.Id);
					m_battleSystem.EnenyShowRemainShip(ship.startCell.cellKeeper.m_cell.Id, ids, ship.shipKeeper.ShipType, ship.shipKeeper.VariantNumber, ship.startCell.cellKeeper.m_cell.Id);
				}
				else {
					m_battleSystem.EnenyShowRemainShip(ship.startCell.cellKeeper.m_cell.Id, ids, ship.shipKeeper.ShipType, ship.shipKeeper.VariantNumber, ship.startCell.cellKeeper.m_cell.Id);
				}
			}
		}
	}

	/// <summary>
	/// The animation timer and the ship-placement countdown run before the pause check, so both
	/// keep counting while the game is paused. After that, pause and loss block all input.
	/// </summary>
	protected virtual void Update()
	{
		if (m_animationPlayTimer > 0f)
		{
			// Example: with the timer at 0.5 and deltaTime at 0.02, FinishAnimation runs once
			// after 25 frames. The outer check then fails until WaitAnimation sets a new value.
			m_animationPlayTimer -= Time.deltaTime;
			if (m_animationPlayTimer <= 0f)
			{
				FinishAnimation();
			}
		}

		// In a network game, counts down while this side is ready but the opponent is still
		// placing ships, and clamps the value at 0.
		if (m_battleSystem.PlayerReady && !m_battleSystem.EnemyReady && m_GameSettings != null)
		{

			if (!m_GameSettings.LocalGame && PlayerAvatar != null)
			{
				_waitShipPlaceTimer -= Time.deltaTime;
				if (_waitShipPlaceTimer < 0f)
				{
					_waitShipPlaceTimer = 0f;
				}
				// The cast truncates, so 12.7 seconds is shown as 12.
				PlayerAvatar.UpdateTime((int)_waitShipPlaceTimer);

			}
		}


		if (GamePause.Pause)
			return;

		if (m_battleSystem.PlayerLost)
		{
			return;
		}
		RaycastHit hit;
		Ray ray;

		if (m_state == BATTLE_CONTROLLER_STATE.PLAYER_SHOOT)
		{
			if (Input.GetMouseButtonDown(0))
			{
				Tryshoot();
			}
		}
		else if (m_state == BATTLE_CONTROLLER_STATE.WAIT_ENEMY_SHOOT)
		{
			if (Input.GetMouseButtonDown(0))
			{
				// Raycasts without a layer mask or distance limit. The ShipKeeper is taken from
				// the hit object or one of its parents, and the ship's reaction plays while the
				// opponent is aiming.
				ray = Camera.main.ScreenPointToRay(Input.mousePosition);
				if (Physics.Raycast(ray, out hit))
				{

					ShipKeeper shp = hit.transform.gameObject.GetComponent<ShipKeeper>();
					if (shp == null)
						shp = hit.transform.gameObject.GetComponentInParent<ShipKeeper>();
					

					if (shp != null)
					{
						shp.ship.SpineAnimation.PlayMiss();
						MusicManager.Instance.PlayUnitIdle(shp.ship.Cells.Count.ToString());
					}
				}
			}
		}
	}

	/// <summary>
	/// Highlights the empty target cell under the cursor and releases the one highlighted before
	/// it. Any other result clears every highlight. Nothing happens while a shot is pending.
	/// </summary>
	protected virtual void Hover()
	{

		if (m_CellWaitResultAnimation != null)
			return;

		Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);

		// A layer mask of 1 << 8, so only colliders on layer 8 within 50 units are hit.
		int mask = 256;
		if (GamePause.Pause)
			return;

		RaycastHit hitInfo;

		if (Physics.Raycast(ray, out hitInfo, 50f, mask))
		{
			// Any hit re-arms DisableAllCells, so the next miss clears the board again.
			_wasCleaned = false;
			if (hitInfo.collider.CompareTag("TargetCell"))
			{
				CellKeeper ck = hitInfo.collider.gameObject.GetComponent<CellKeeper>();
				if (ck != null && ck.m_cell.state == Cell.CELL_STATE.EMPTY)
				{
					if (previous != ck)
					{
						if (previous != null)
						{
							previous.OnRelease();
						}
						else {
							// With nothing tracked in previous, every cell is cleared first so no
							// stale highlight stays on.
							DisableAllCells();
						}
						ck.OnHover();
						previous = ck;
					}

				}
				else {
					DisableAllCells();
				}
			}
			else {
				DisableAllCells();
			}
		}
		else {
			DisableAllCells();
		}
	}


	CellKeeper previous = null;

	bool _wasCleaned = false;
	/// <summary>
	/// The _wasCleaned guard makes repeated misses cost one pass over the enemy board until Hover
	/// hits something again.
	/// </summary>
	private void DisableAllCells()
	{
		if (!_wasCleaned)
		{
			_wasCleaned = true;
			Cell[] cells = m_EnemyBoard.Board;
			foreach (Cell c in cells)
			{
				c.cellKeeper.OnRelease();
			}
			previous = null;
		}
	}

	/// <summary>
	/// Runs on either side's ready event. With both sides ready, the side holding FirstMove starts
	/// shooting and the other starts watching. With only this side ready, the countdown is read and
	/// the ready flag is re-sent after 2 seconds.
	/// </summary>
	protected virtual void StartBattle()
	{
		// Cancelling first keeps at most one resend pending.
		CancelInvoke("I_ResendBattleReady");
		
		if (m_battleSystem.PlayerReady && m_battleSystem.EnemyReady)
		{
			if (_avatarHandlerEnemy != null)
				_avatarHandlerEnemy.KillWaitingAnimation(true);


			_firshShoot = true;
			ResttAvatarIdleTime();
			if (m_battleSystem.FirstMove)
			{
				MoveToShootPos(true);
			}
			else
			{
				MoveToWatchEnemyMovePos();
			}
		}
		else if (m_battleSystem.PlayerReady)
		{
			//wait enemy
			if (_waitShipPlaceTimer < 0f && PlayerAvatar != null)
			{
				// This runs only while the value is still -1. A failed parse leaves it 0, and the
				// text "45" gives 45.
				float.TryParse(PlayerAvatar.TimerText, out _waitShipPlaceTimer);
			}

			Invoke("I_ResendBattleReady", 2f);
		}
	}

	void I_ResendBattleReady()
	{
		m_battleSystem.PlayerReady = true;
	}

	/// <summary>
	/// Makes a copy of the ship box from the enemy pack, or from the player's pack if there is
	/// none. It goes at m_enemyshipPos or at (-100, 0, -1). Each ship's children are hidden, and
	/// each ship joins m_enemyShipsLeft.
	/// </summary>
	void CreateEnemyShips()
	{
		Vector3 herePos = new Vector3(-100f, 0f, -1f);
		if (m_enemyshipPos != null)
		{
			herePos = m_enemyshipPos.position;
		}

		GameObject shipBox = m_shipNotifier.m_ShipPack.m_ShipBox;
		if (m_enemyShipPack != null)
		{
			shipBox = m_enemyShipPack.m_ShipBox;
		}


		GameObject box = Instantiate(shipBox, herePos, Quaternion.identity);
		ShipKeeper[] ships = box.GetComponentsInChildren<ShipKeeper>();

		foreach (ShipKeeper sk in ships)
		{
			// Pack must be read before the notifier is cleared on the next line.
			sk.Pack = sk.m_shipNotifier.m_ShipPack;
			sk.m_shipNotifier = null;
			m_enemyShipsLeft.Add(sk);

			for (int idxx = 0; idxx < sk.transform.childCount; idxx++)
			{
				sk.transform.GetChild(idxx).gameObject.SetActive(false);
			}
		}
	}

	/// <summary>
	/// Enemy ship models not yet revealed. A sink removes the first entry whose type matches.
	/// </summary>
	public List<ShipKeeper> m_enemyShipsLeft = new List<ShipKeeper>();

	/// <summary>
	/// On the first move the avatars are left as they are. Reaching the shooting position is
	/// completed by CameraReady, which calls WaitPlayerShoot.
	/// </summary>
	protected virtual void MoveToShootPos(bool firstMove = false)
	{
		if (_avatarHandlerEnemy != null && 
			!firstMove)
		{
			_avatarHandlerPlayer.ShowPlaying();
			_avatarHandlerEnemy.ShowWaiting();
		}

		State = BATTLE_CONTROLLER_STATE.MOVE_TO_SHOOT_POS;
	}

	protected virtual void WaitPlayerShoot()
	{
		State = BATTLE_CONTROLLER_STATE.PLAYER_SHOOT;
		if (m_GameSettings != null)
			m_battleSystem.PlayerMoveTimerStart(true, m_GameSettings.NetworkMoveTime);
	}

	protected virtual void WaitEnemyAnswer()
	{	
		State = BATTLE_CONTROLLER_STATE.WAIT_ENEMY_ANSWER;
	}

	/// <summary>
	/// Stops this side's move timer while the camera moves to show the shot result.
	/// </summary>
	protected virtual void MoveToPlayPlayerShootAnimPos()
	{
		if (m_GameSettings != null)
			m_battleSystem.PlayerMoveTimerStart(false, m_GameSettings.NetworkMoveTime);
		State = BATTLE_CONTROLLER_STATE.MOVE_TO_PLAYER_SHOOT_ANIMATION_POS;
	}

	void I_AvatarHappy()
	{
		// Skipped for the AiBot subclass and when there are no game settings.
		if (m_GameSettings == null ||
			GetType() == typeof(AiBot))
			return;

		MusicManager.Instance.PlayCharacterHappy(_avatarHandlerPlayer.SkinName);
		_avatarHandlerPlayer.PlayMiss();
	}         

	void I_AvatarHappyEnemy()
	{
		if (m_GameSettings == null ||
			GetType() == typeof(AiBot))
			return;

		MusicManager.Instance.PlayCharacterHappy(_avatarHandlerEnemy.SkinName);
		_avatarHandlerEnemy.PlayMiss();
	}

	/// <summary>
	/// CellId -1 means EnemyShipSinked reported a sink. That case is drawn as a hit, and the sunk
	/// ship is revealed one second later. A normal hit also schedules the avatar's happy reaction.
	/// </summary>
	protected virtual void PlayPlayerShootAnimation()
	{
		State = BATTLE_CONTROLLER_STATE.PLAY_SHOOT_ANIMATION;
		if (m_shootResult.CellId != -1)
		{	
			ShowShootAnimation(m_shootResult.Result);
			if (m_shootResult.Result == SHOOT_RESULT.HIT)
			{
				// Cancelling before invoking restarts the 1.8 second delay, so only one reaction
				// is pending.
				if (IsInvoking("I_AvatarHappy"))
					CancelInvoke("I_AvatarHappy");
				Invoke("I_AvatarHappy", 1.8f);
			}
		}
		else
		{
			m_shootResult.Result = SHOOT_RESULT.HIT;
			ShowShootAnimation(m_shootResult.Result, true);
			if (IsInvoking("I_ShowEnemyShipSinkedAnimation"))
				CancelInvoke("I_ShowEnemyShipSinkedAnimation");
			Invoke("I_ShowEnemyShipSinkedAnimation", 1f);
		}
	}

	void I_ShowEnemyShipSinkedAnimation()
	{
		ShowEnemyShipSinkedAnimation(m_enemySinkedShip, true);
	}

	/// <summary>
	/// The opponent's state is read before our own is set. If the opponent has already finished,
	/// the turn passes now; otherwise EnemyStateChange passes it when the opponent reaches
	/// ENEMY_TURN_FINISHED. Whichever side finishes second triggers the switch.
	/// </summary>
	protected virtual void PlayerTurnFinish()
	{
		bool enemyFinished = m_enemyBattleSystem.PlayerState == BATTLE_CONTROLLER_STATE.ENEMY_TURN_FINISHED;

		State = BATTLE_CONTROLLER_STATE.PLAYER_TURN_FINISHED;
		if (enemyFinished)
		{
			MusicManager.Instance.PlaySound(SoundType.CameraToEnemyFly);
			MoveToWatchEnemyMovePos();
		}
	}

	protected virtual void MoveToWatchEnemyMovePos()
	{
		// Both avatars are switched on first so their playing and waiting displays can be shown.
		if (_avatarHandlerEnemy != null)
		{
			if (!_avatarHandlerEnemy.gameObject.activeSelf)
				_avatarHandlerEnemy.gameObject.SetActive(true);
			if (!_avatarHandlerPlayer.gameObject.activeSelf)
				_avatarHandlerPlayer.gameObject.SetActive(true);

			_avatarHandlerEnemy.ShowPlaying();
			_avatarHandlerPlayer.ShowWaiting();
		}
		State = BATTLE_CONTROLLER_STATE.MOVE_TO_WATCH_ENEMY_MOVE_POS;
	}

	/// <summary>
	/// Starts the opponent's move timer and clears m_turnFinish before waiting for the enemy to
	/// fire.
	/// </summary>
	protected virtual void WaitEnemyShoot()
	{
		if (m_GameSettings != null)
		{
			m_enemyBattleSystem.PlayerMoveTimerStart(true, m_GameSettings.NetworkMoveTime);
		}

		m_turnFinish = false;
		State = BATTLE_CONTROLLER_STATE.WAIT_ENEMY_SHOOT;
	}

	protected virtual void MoveToEnemyShootAnimPos()
	{
		if (m_GameSettings != null)
			m_enemyBattleSystem.PlayerMoveTimerStart(false, m_GameSettings.NetworkMoveTime);
		State = BATTLE_CONTROLLER_STATE.MOVE_TO_ENEMY_SHOOT_ANIMATION_POS;
	}

	protected virtual void PlayEnemyShootAnimation()
	{
		State = BATTLE_CONTROLLER_STATE.PLAY_ENEMY_SHOOT_ANIMATION;

		if (GetType() != typeof(AiBot))
			MusicManager.Instance.PlaySound(SoundType.EnemyBulletFly);

		// CellId -1 means MyShipSinked reported one of this side's ships as sunk.
		if (m_shootResult.CellId != -1)
		{
			ShowEnemyShootAnimation();
		}
		else {
			ShowMyShipSinkingAnimation(m_mySinkedShip);
			if (IsInvoking("I_AvatarHappyEnemy"))
				CancelInvoke("I_AvatarHappyEnemy");

			Invoke("I_AvatarHappyEnemy", 1.8f);
		}
	}

	/// <summary>
	/// Mirror of PlayerTurnFinish. If the opponent is already in PLAYER_TURN_FINISHED, the player
	/// gets the next shot.
	/// </summary>
	protected virtual void EnemyTurnFinish() 
	{
		bool enemyFinished = m_enemyBattleSystem.PlayerState == BATTLE_CONTROLLER_STATE.PLAYER_TURN_FINISHED;


		State = BATTLE_CONTROLLER_STATE.ENEMY_TURN_FINISHED;
		if (enemyFinished)
		{
			MusicManager.Instance.PlaySound(SoundType.CameraToPlayerFly);

			MoveToShootPos(false);
		}
	}

	/// <summary>
	/// A click on an empty enemy cell fires at it. A click on a cell with a known ship only plays
	/// an idle sound keyed by the ship's cell count.
	/// </summary>
	void Tryshoot()
	{
		if (m_CellWaitResultAnimation != null)
			return;

		RaycastHit hitInfo;
		Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);

		int mask = 256;

		if (Physics.Raycast(ray, out hitInfo, 50f, mask))
		{
			if (hitInfo.collider.CompareTag("TargetCell"))
			{
				CellKeeper ck = hitInfo.collider.gameObject.GetComponent<CellKeeper>();
				if (ck != null && ck.m_cell.state == Cell.CELL_STATE.EMPTY)
				{
					ck.ShowSelectingAnimation();
					MusicManager.Instance.PlaySound(SoundType.ClickOnEnemyCell);
					
						FireTo(ck);

				}
				else if (ck != null && ck.m_cell.ship != null)
				{
					MusicManager.Instance.PlayUnitIdle(ck.m_cell.ship.Cells.Count.ToString());
				}
			}
		}
	}

	/// <summary>
	/// Fires only while the opponent is in WAIT_ENEMY_SHOOT. Otherwise the cell is only remembered,
	/// which blocks further clicks, and EnemyStateChange fires it once the opponent reaches that
	/// state.
	/// </summary>
	protected void FireTo(CellKeeper ck)
	{
		if (m_enemyBattleSystem.PlayerState == BATTLE_CONTROLLER_STATE.WAIT_ENEMY_SHOOT)
		{
			m_battleSystem.IsPlayerTurn = false;

			m_turnsSkipped = 0;
			m_CellWaitResultAnimation = ck;
			State = BATTLE_CONTROLLER_STATE.WAIT_ENEMY_ANSWER;

			m_battleSystem.PlayerShoot(ck.m_cell.Id);
		}
		else {
			m_CellWaitResultAnimation = ck;
		}
	}

	/// <summary>
	/// Fires the remembered cell again if one is still pending.
	/// </summary>
	void RetryShoot()
	{
		if (m_CellWaitResultAnimation != null)
			FireTo(m_CellWaitResultAnimation);
	}

	/// <summary>
	/// An answer for any cell other than the pending one is ignored. Once the camera arrives,
	/// PlayPlayerShootAnimation shows the result.
	/// </summary>
	protected virtual void EnemyAnswer(int cellId, SHOOT_RESULT result)
	{
		if (IsInvoking("RetryShoot"))
			CancelInvoke("RetryShoot");

		if (m_CellWaitResultAnimation != null && m_CellWaitResultAnimation.m_cell.Id == cellId)
		{
			m_shootResult.CellId = cellId;
			m_shootResult.Result = result;

			MoveToPlayPlayerShootAnimPos();
		}
	}

	/// <summary>
	/// One buffer reused for every enemy sink. The cells list is stored by reference, not copied.
	/// </summary>
	SinkedShip m_enemySinkedShip = new SinkedShip();
	protected virtual void EnemyShipSinked(int hitCell, List<int> cells, int shipType, int shipVariant, int startCellId)
	{
		// The -1 tells PlayPlayerShootAnimation to take the sink path instead of the single-hit
		// path.
		m_shootResult.CellId = -1;

		m_enemySinkedShip.cells = cells;
		m_enemySinkedShip.shipType = shipType;
		m_enemySinkedShip.shipVariant = shipVariant;
		m_enemySinkedShip.startCellId = startCellId;
		MoveToPlayPlayerShootAnimPos();
	}


	IEnumerator ReplaceWithEnemyShip(float delay)
	{
		yield return new WaitForSeconds(delay);
	}

	/// <summary>
	/// Shared by the player's shots and the enemy's shots. CellId -1 marks a sink.
	/// </summary>
	CellHitResult m_shootResult = new CellHitResult(-1, SHOOT_RESULT.MISS);

	/// <summary>
	/// A hit keeps the turn and waits OnHitAnimationTime. A miss ends the turn and waits
	/// OnMissAnimationTime. Either way the pending cell is cleared, so clicks work again.
	/// </summary>
	void ShowShootAnimation(SHOOT_RESULT result, bool isSink = false)
	{
		m_shootResult.CellId = -1;

		if (result == SHOOT_RESULT.HIT)
		{
			if (m_CellWaitResultAnimation != null)
			{
				if (GetType() != typeof(AiBot))
					MusicManager.Instance.PlaySound(SoundType.BulletFly);

				m_CellWaitResultAnimation.m_cell.state = Cell.CELL_STATE.HIT;

				m_CellWaitResultAnimation.SetVisualEffect(CellKeeper.VISUAL_EFFECT.HIT);
				ExplodeCell(m_CellWaitResultAnimation, result, true, true, isSink);
				
				m_turnFinish = false;
				m_CellWaitResultAnimation = null;

				WaitAnimation(AnimationConsts.OnHitAnimationTime);
			}
		}
		else {
			if (GetType() != typeof(AiBot))
				MusicManager.Instance.PlaySound(SoundType.BulletFly);

			m_CellWaitResultAnimation.m_cell.state = Cell.CELL_STATE.MISS;
			m_CellWaitResultAnimation.SetVisualEffect(CellKeeper.VISUAL_EFFECT.MISS);
			ExplodeCell(m_CellWaitResultAnimation, result, true);
			m_turnFinish = true;
			m_CellWaitResultAnimation = null;

			WaitAnimation(AnimationConsts.OnMissAnimationTime);
		}
	}     

	/// <summary>
	/// Example: with ShowAnimations off and 0 seconds left, the timer becomes 0.3; with 0.5 left it
	/// stays 0.5. forceWait always sets the given time.
	/// </summary>
	void WaitAnimation(float time, bool forceWait = false)
	{
		if (ShowAnimations)
			m_animationPlayTimer = time;
		else
		if (m_animationPlayTimer < 0.3f)
			m_animationPlayTimer = 0.3f;

		if (forceWait)
			m_animationPlayTimer = time;	
	}

	/// <summary>
	/// Takes the first unrevealed enemy ship of the sunk type, sets its variant and places it from
	/// the start cell. Its cells are marked HIT and empty neighbours become MISS, with a delayed
	/// visual. Only the first placed cell starts the reveal and the sound.
	/// </summary>
	void ShowEnemyShipSinkedAnimation(SinkedShip ship, bool withSound = true)
	{
		if (IsInvoking("I_AvatarHappy"))
			CancelInvoke("I_AvatarHappy");
		
		Invoke("I_AvatarHappy", 1.8f);
		m_turnFinish = false;
		m_CellWaitResultAnimation = null;
		
		int shipType = ship.shipType;
		int shipVariant = ship.shipVariant;
		int startCellId = ship.startCellId;
		for (int k = 0; k < m_enemyShipsLeft.Count; k++)
		{
			ShipKeeper keeper = m_enemyShipsLeft[k];
			if (keeper.ShipType == shipType)
			{
				// The list is changed during an index loop, so the break that follows is needed to
				// avoid skipping entries.
				m_enemyShipsLeft.Remove(keeper);
				keeper.VariantNumber = shipVariant;
				foreach(Cell c in m_EnemyBoard.Board)
				{
					if (c.Id == startCellId)
					{
						List<CellKeeper> list = new List<CellKeeper>();
						if (ShipPlacer.TryPlace(c.cellKeeper, keeper, ref list, false))
						{
							ShipPlacer.ShipTakePlace(keeper, true);
						}
						float del = 1f;
						bool soundAlready = false;
						foreach(CellKeeper ck in list)
						{
							ck.m_cell.state = Cell.CELL_STATE.HIT;

							foreach(Cell bordedCell in ck.m_cell.BorderCell)
							{
								if (bordedCell != null && bordedCell.state == Cell.CELL_STATE.EMPTY)
								{
									StartCoroutine(IShowArround(bordedCell, del));
								}
							}

							Vector3 pos = ck.m_cell.ship.transform.position;
							// The ship is pushed to z 1000 to keep it out of view. IShowEnemyShip
							// brings it back to z -3 after 0.3 seconds.
							ck.m_cell.ship.transform.position = new Vector3(pos.x, pos.y, 1000f);

							if (ShowAnimations && !soundAlready)
							{
								soundAlready = true;
								StartCoroutine(IShowEnemyShip(ck));
								if (withSound)
									MusicManager.Instance.PlaySound(SoundType.EnemyShipSink);
							}
						}
						break;
					}
				}

				break;
			}
		}

		// The wait is forced so the sink's duration replaces any timer left from the hit.
		if (ShowAnimations)
			WaitAnimation(AnimationConsts.EnemySinkShowAnimation, true);
		else
			WaitAnimation(AnimationConsts.EnemySink, true);
	}

	IEnumerator IShowEnemyShip(CellKeeper ck)
	{			
		ck.m_cell.ship.shipKeeper.BlowConfitie();
		yield return new WaitForSeconds(0.3f);

		Vector3 pos = ck.m_cell.ship.transform.position;
		ck.m_cell.ship.transform.position = new Vector3(pos.x, pos.y, -3f);

		ck.m_cell.ship.SpineAnimation.PlayMiss();
	}

	/// <summary>
	/// For a hit, the cell is marked HIT. A ship that is already sunk gets no effect, and without
	/// animations only the visual is set. Otherwise a bullet is fired, and its callback drives the
	/// ship's reaction and the sound. For a miss, the cell breaks and nearby ships react.
	/// </summary>
	void ExplodeCell(CellKeeper ck, SHOOT_RESULT result, bool isOnEnemyBoard, bool withPartcile = false, bool isSink = false)
	{
		if (result == SHOOT_RESULT.HIT)
		{	
			ck.m_cell.state = Cell.CELL_STATE.HIT;
			if (ck.m_cell.ship != null && ck.m_cell.ship.shipKeeper.Sunk)
				return;

			if (!ShowAnimations)
			{
				ck.SetVisualEffect(CellKeeper.VISUAL_EFFECT.HIT);
				return;
			}

			FireControllerAnimation.Fire(ck.transform.position + Vector3.back * 2f, true, 
				State != BATTLE_CONTROLLER_STATE.PLAY_SHOOT_ANIMATION, isOnEnemyBoard,
				delegate(GameObject bullet)
				{
					// When the bullet lands on a ship, it is tied to that ship so it is turned off
					// when the ship sinks. It then follows the ship's moving bone at its landing
					// offset.
					Ship ship = ck.m_cell.ship;
					if (bullet != null && ship != null)
					{	
						ship.SpineAnimation.PlayHit();
						_avatarHandlerPlayer.PlayHit();
						ship.shipKeeper.AddObejctsOnSinkDisable(bullet);	

						MusicManager.Instance.PlaySound(SoundType.StarsAroundHead);

						MoveEyes(ship, bullet);

							if (GetType() != typeof(AiBot))
							{
								if (State == BATTLE_CONTROLLER_STATE.PLAY_SHOOT_ANIMATION)
								{
									MusicManager.Instance.PlaySound(SoundType.HitPancake);
								}
								else if (isSink)
									MusicManager.Instance.PlayUnitDead(ship.Cells.Count.ToString());
								else
									MusicManager.Instance.PlayUnitHit(ship.Cells.Count.ToString());
							}

						Vector3 offset = bullet.transform.position - ship.SpineAnimation.GetSpineBody().position;
						// For ship variants other than 0 the vertical offset is dropped, so the
						// bullet keeps the body's height.
						if (ship.shipKeeper.VariantNumber != 0)
							offset.y = 0;

						SpriteAnimation bulletAnimation = bullet.GetComponent<SpriteAnimation>();
						if (bulletAnimation != null)
						{
							bulletAnimation.MoveAlongTheBone(ship.SpineAnimation.GetMovingBone(),
								ship.SpineAnimation.GetSpineBody(), offset);
								
							bulletAnimation.SetFromRandomSprites();
						}
						else {
							MeshAnimation ma = bullet.GetComponent<MeshAnimation>();
							ma.MoveAlongTheBone(ship.SpineAnimation.GetMovingBone(),
								ship.SpineAnimation.GetSpineBody(), offset);
							ma.SetFromRandomSprites();
						}
					}
					else if (State == BATTLE_CONTROLLER_STATE.PLAY_SHOOT_ANIMATION && !isSink && withPartcile) {
							if(GetType() != typeof(AiBot))
							{
								if (State == BATTLE_CONTROLLER_STATE.PLAY_SHOOT_ANIMATION)
								{
									MusicManager.Instance.PlaySound(SoundType.HitPancake);
								}
								else
								MusicManager.Instance.PlayUnitHit(ship.Cells.Count.ToString());
							}
						
							_simpleEyes.Play(ck.transform.position - Vector3.forward * 2f, bullet.transform, 0.5f);
						AnimationUtils.AnimateCell(ck, 0.3f, 0.6f, 2);

						ck.m_cell.cellKeeper.BlowConfitieOnHit();
					}

				});
		}
		else {
			if (!ShowAnimations)
			{
				ck.Break();
				ck.m_cell.state = Cell.CELL_STATE.MISS;
				ck.SetVisualEffect(CellKeeper.VISUAL_EFFECT.MISS);
				return;
			}

			FireControllerAnimation.Fire(ck.transform.position + Vector3.back * 2f, false, 
				State != BATTLE_CONTROLLER_STATE.PLAY_SHOOT_ANIMATION, isOnEnemyBoard,
				delegate(GameObject bullet)
				{
					// The cell animates even when no bullet is returned. The miss state itself is
					// applied only when a bullet arrives.
					AnimationUtils.AnimateCell(ck, 0.3f, 0.3f, 1);
					if (bullet != null)
					{
						Ship ship = ck.m_cell.ship;

						ck.Break();
						ck.m_cell.state = Cell.CELL_STATE.MISS;
						ck.SetVisualEffect(CellKeeper.VISUAL_EFFECT.MISS);

						List<Ship> ships = new List<Ship>();

						// A ship bordering several broken cells is counted once.
						foreach (Cell bordedCell in ck.m_cell.BorderCell)
						{
							if (bordedCell == null)
								continue;

							Ship bordedShip = bordedCell.ship;
							if (bordedShip != null && !ships.Contains(bordedShip))
							{
								bordedShip.SpineAnimation.PlayMiss();
								ships.Add(bordedShip);
							}
						}


						// With no bordering ship, the shake sound depends on whose shot this is.
						// With one, the unit-miss sound is keyed by that ship's cell count. With
						// several, one of two sounds is picked.
						if (ships.Count == 0 && GetType() != typeof(AiBot))
						{
							if (State == BATTLE_CONTROLLER_STATE.PLAY_SHOOT_ANIMATION)
							{
								MusicManager.Instance.PlaySound(SoundType.ShakeCookies);
							}
							else
							{
								MusicManager.Instance.PlaySound(SoundType.EnemyShakeCookies);
							}
						}

						if (ships.Count == 1)
						{
							_avatarHandlerPlayer.PlayMiss();
							MusicManager.Instance.PlayUnitMiss(ships[0].Cells.Count.ToString());
						}

						if (ships.Count > 1)
						{
							// Random.Range with integers returns 0 to 99, so each sound has a 50%
							// chance.
							if (UnityEngine.Random.Range(0, 100) < 50)
							{
								MusicManager.Instance.PlaySound(SoundType.EnemyClose2);
							}
							else
								MusicManager.Instance.PlaySound(SoundType.EnemyClose2_2);
							
							_avatarHandlerPlayer.PlayMiss();
						}
					}
				});
		}
	}

	
	/// <summary>
	/// Acts only when the bullet lands within 0.8 units of the eyes, measured in 2D so z is
	/// ignored. The eyes move to the best free spot, raised by 0.3. If there is no free spot, the
	/// bullet's renderer is hidden.
	/// </summary>
	void MoveEyes(Ship ship, GameObject bullet)
	{
		float dist = Vector2.Distance(bullet.transform.position, ship.SpineAnimation.EyesPostion);
		if (dist < 0.8f)
		{
			bool noFreeCell = false;
			Vector3 best = ShipPlacementUtils.GetBestPostionForEyes(ship, out noFreeCell);
			if (!noFreeCell)
			{
				best += Vector3.up * 0.3f;
			
				SpriteRenderer sp = bullet.GetComponent<SpriteRenderer>();
				if (sp != null)
					ship.SpineAnimation.MoveEyesToPos(best, sp);
				else
					ship.SpineAnimation.MoveEyesToPos(best, bullet.GetComponentInChildren<MeshRenderer>());
			}
			else {
				SpriteRenderer sp = bullet.GetComponent<SpriteRenderer>();
				if (sp != null)
					bullet.GetComponent<SpriteRenderer>().enabled = false;
				else
					bullet.GetComponentInChildren<MeshRenderer>().enabled = false;
			}
		}
	}

	/// <summary>
	/// Called only from Update when the animation timer runs out. A miss starts the turn-finish
	/// handshake and a hit returns to aiming; other states are ignored.
	/// </summary>
	protected void FinishAnimation()
	{
		switch (State)
		{
			case BATTLE_CONTROLLER_STATE.PLAY_SHOOT_ANIMATION: 
			if (m_turnFinish)
			{	
				PlayerTurnFinish();
			}
			else
			{	
				MoveToShootPos(false);
			}
			break;
			case BATTLE_CONTROLLER_STATE.PLAY_ENEMY_SHOOT_ANIMATION:
			if (m_turnFinish)
			{
				EnemyTurnFinish();
			}
			else
			{
				MoveToWatchEnemyMovePos();
			}
			break;
		}
	}

	/// <summary>
	/// Each MOVE_TO state is moved on to its follow-up when the camera arrives. Events in any other
	/// state are ignored.
	/// </summary>
	protected void CameraReady()
	{
		switch (State)
		{
			case BATTLE_CONTROLLER_STATE.MOVE_TO_SHOOT_POS:
			WaitPlayerShoot();
			break;
			case BATTLE_CONTROLLER_STATE.MOVE_TO_PLAYER_SHOOT_ANIMATION_POS:
			PlayPlayerShootAnimation();
			break;

			case BATTLE_CONTROLLER_STATE.MOVE_TO_WATCH_ENEMY_MOVE_POS:
			WaitEnemyShoot(); 
			break;
			case BATTLE_CONTROLLER_STATE.MOVE_TO_ENEMY_SHOOT_ANIMATION_POS:
			PlayEnemyShootAnimation();
			break;
		}
	}

	/// <summary>
	/// Completes the turn handshake when the opponent finishes second. The WAIT_ENEMY_SHOOT case
	/// fires a cell that FireTo could not fire earlier.
	/// </summary>
	void EnemyStateChange(BATTLE_CONTROLLER_STATE state)
	{
		switch (state)
		{
			case BATTLE_CONTROLLER_STATE.ENEMY_TURN_FINISHED: 
			if (State == BATTLE_CONTROLLER_STATE.PLAYER_TURN_FINISHED)
			{
				MoveToWatchEnemyMovePos();
			}
			break;

			case BATTLE_CONTROLLER_STATE.PLAYER_TURN_FINISHED: 
			if (State == BATTLE_CONTROLLER_STATE.ENEMY_TURN_FINISHED)
			{
				MoveToShootPos(false);
			}
			break;

			case BATTLE_CONTROLLER_STATE.WAIT_ENEMY_SHOOT:
			if (State == BATTLE_CONTROLLER_STATE.PLAYER_SHOOT)
			{
				if (m_CellWaitResultAnimation != null)
				{
					FireTo(m_CellWaitResultAnimation);
				}
			}
			break;
		}
	}


	/// <summary>
	/// Id of the last enemy shot handled. The same id twice in a row is dropped, camera move
	/// included.
	/// </summary>
	int _lastEnemyShoot = -1;
	/// <summary>
	/// Finds the cell, marks it HIT if it holds a ship, and checks whether every cell of that ship
	/// is now HIT, which means it is sunk. The camera moves even if no cell matches the id.
	/// </summary>
	void EnemyShoot(int cellId)
	{
		if (_lastEnemyShoot == cellId)
			return;

		_lastEnemyShoot = cellId;

		foreach(Cell cell in m_PlayerBoard.Board)
		{
			if (cell.Id == cellId)
			{
				if (cell.ship != null)
				{
					cell.state = Cell.CELL_STATE.HIT;
					bool sunked = true;
					foreach(Cell c in cell.ship.Cells)
					{
						if(c.cellKeeper.m_cell.state != Cell.CELL_STATE.HIT)
						{
							sunked = false;
							break;
						}
					}

					if (sunked)
						MyShipSinked(cellId, cell.ship.shipKeeper);
					else
						MyShipHit(cell.cellKeeper);
				}
				else {
					EnemyMiss(cell.cellKeeper);
				}

				break;
			}
		}

		MoveToEnemyShootAnimPos();
	}


	/// <summary>
	/// A hit on an own ship keeps the enemy's turn and reports the result back.
	/// </summary>
	void MyShipHit(CellKeeper cell)
	{
		m_shootResult.CellId = cell.m_cell.Id;
		m_shootResult.Result = SHOOT_RESULT.HIT;

		m_CellWaitResultAnimation = cell;

		m_battleSystem.EnemyShootResult(cell.m_cell.Id, SHOOT_RESULT.HIT);
		m_turnFinish = false;
	}

	/// <summary>
	/// A miss ends the enemy's turn once the animation finishes.
	/// </summary>
	void EnemyMiss(CellKeeper cell)
	{
		m_shootResult.CellId = cell.m_cell.Id;
		m_shootResult.Result = SHOOT_RESULT.MISS;        

		m_CellWaitResultAnimation = cell;

		m_battleSystem.EnemyShootResult(cell.m_cell.Id, SHOOT_RESULT.MISS);
		m_turnFinish = true;
	}

	ShipKeeper m_mySinkedShip = null;
	/// <summary>
	/// CellId -1 sends PlayEnemyShootAnimation down the sink path. The keeper is saved for
	/// ShowMyShipSinkingAnimation.
	/// </summary>
	void MyShipSinked(int hitCell, ShipKeeper ship)
	{
		m_mySinkedShip = ship;
		m_shootResult.CellId = -1;

		List<int> cells = new List<int>();
		foreach(Cell c in ship.ship.Cells)
			cells.Add(c.Id);

		m_battleSystem.PlayerShipSinked(hitCell, cells, ship.ShipType, ship.VariantNumber, ship.ship.startCell.cellKeeper.m_cell.Id);
		m_turnFinish = false;
	}

	/// <summary>
	/// Draws the enemy's shot result and waits EnemtShootAnimation. A hit also schedules the enemy
	/// avatar's happy reaction.
	/// </summary>
	void ShowEnemyShootAnimation()
	{
		ExplodeCell(m_CellWaitResultAnimation, m_shootResult.Result, true);

		m_CellWaitResultAnimation = null;

		WaitAnimation(AnimationConsts.EnemtShootAnimation);               
		if (m_shootResult.Result == SHOOT_RESULT.HIT)
		{
			if (IsInvoking("I_AvatarHappyEnemy"))
				CancelInvoke("I_AvatarHappyEnemy");
			
			Invoke("I_AvatarHappyEnemy", 1.8f);
		}
	}

	/// <summary>
	/// Runs the callback after the given delay in seconds.
	/// </summary>
	IEnumerator Wait(float wait, System.Action callback)
	{
		yield return new WaitForSeconds(wait);
		callback();
	}

	void ShowMyShipSinkingAnimation(ShipKeeper ship)
	{
		m_mySinkedShip = null;
		// Only cells still EMPTY get the sink explosion; cells already hit were animated by earlier
		// shots.
		foreach (Cell c in ship.ship.Cells)
		{
			if (c.state == Cell.CELL_STATE.EMPTY)
			{
				ExplodeCell(c.cellKeeper, SHOOT_RESULT.HIT, true, false, true);
				
				// Neighbours of this side's sunk ship show their marks after 3.5 seconds.
				float del = 3.5f;
				foreach (Cell bordedCell in c.cellKeeper.m_cell.BorderCell)
				{
					if (bordedCell != null && bordedCell.state == Cell.CELL_STATE.EMPTY)
					{
						StartCoroutine(IShowArround(bordedCell, del));
					}
				}

				if (ShowAnimations)
				MusicManager.Instance.PlaySound(SoundType.WrongPosition, AnimationConsts.ShipSinkAnimation);
			}
		}

		// The ship is marked sunk before all ships are checked, so sinking the last one counts.
		// The loss is reported after OnNoShipsDelay, and a 4 second wait is always forced.
		ship.Sunk = true;
		ship.SinkAnimation(AnimationConsts.ShipSinkAnimation);

		ShipKeeper[] keepers = m_shipNotifier.GetAllShips();
		bool allSunked = true;
		foreach(ShipKeeper k in keepers)
		{
			if (!k.Sunk)
			{
				allSunked = false;
				break;
			}
		}

		if (allSunked)
		{
			Invoke("NoMoreShips", AnimationConsts.OnNoShipsDelay);
		}

		WaitAnimation(4f, true);
	}

	void NoMoreShips()
	{
		m_battleSystem.PlayerLoose();
	}

	/// <summary>
	/// The state changes at once, so the cell can no longer be targeted. Only the visual waits for
	/// the delay.
	/// </summary>
	IEnumerator IShowArround(Cell bordedCell, float del)
	{
		bordedCell.state = Cell.CELL_STATE.MISS;
		yield return new WaitForSeconds(del);
		bordedCell.cellKeeper.SetVisualEffect(CellKeeper.VISUAL_EFFECT.AROUND_SINKED);
	}

	/// <summary>
	/// Ticks of this side's move timer. Whole seconds are shown, clamped at 0. At 0.05 seconds or
	/// less the move passes to the opponent, unless repeated timeouts make the player inactive.
	/// </summary>
	void MoveTimerUpdate(float time)
	{
		if (m_battleSystem.PlayerLost || m_GameSettings.GameFinish)
			return;

		int secondsLeft = Mathf.FloorToInt(time);
		if (secondsLeft < 0)
			secondsLeft = 0;

		if (EnemyAvatar != null)
		{
			EnemyAvatar.UpdateTime(secondsLeft);
		}

		if (time <= 0.05f)
		{
			//false if player inactive
			if (m_state == BATTLE_CONTROLLER_STATE.PLAYER_SHOOT && m_turnsSkipped >= 0)
			{
				m_turnsSkipped++;
				// Example: with MaxTurnsSkip at 3, the third timeout in a row without a shot marks
				// the player inactive.
				if (m_turnsSkipped >= m_GameSettings.MaxTurnsSkip)
				{
					PlayerInactive();
					return;
				}
			}

			SwichMove(false);


		}
	}

	/// <summary>
	/// While in WAIT_SHIPS this only records who moves first. After that it moves the camera to the
	/// new mover.
	/// </summary>
	void SwichMove(bool playerMove)
	{
		if (State == BATTLE_CONTROLLER_STATE.WAIT_SHIPS)
		{
			m_battleSystem.FirstMove = playerMove;
		}
		else
		{
			// A cell that was selected but never shot is reset to FREE and dropped, so it does not
			// stay highlighted or get fired on the next turn after the move is lost.
			if (m_CellWaitResultAnimation != null)
				m_CellWaitResultAnimation.SetVisualEffect(CellKeeper.VISUAL_EFFECT.FREE);
			m_CellWaitResultAnimation = null;

			if (playerMove)
			{
				MoveToShootPos(false);
			}
			else
			{
				MoveToWatchEnemyMovePos();
			}
		}
	}

	/// <summary>
	/// Setting the counter to -1 stops further skip counting. PlayerLost then blocks input in
	/// Update and the timer handlers.
	/// </summary>
	void PlayerInactive()
	{
		m_turnsSkipped = -1;
		m_stopInactiveGame = true;
		m_battleSystem.PlayerInactive();
		m_battleSystem.PlayerLost = true;
	}

	/// <summary>
	/// Opponent's timer, shown on PlayerAvatar. At 0.01 seconds or less the move comes back to the
	/// player.
	/// </summary>
	void EnemyTimerUpdate(float time)
	{
		if (m_battleSystem.PlayerLost || m_GameSettings.GameFinish)
			return;

		int secondsLeft = Mathf.FloorToInt(time);
		if (secondsLeft < 0)
			secondsLeft = 0;

		if (PlayerAvatar != null)
		{
			PlayerAvatar.UpdateTime(secondsLeft);
		}

		if (time <= 0.01f)
		{
			SwichMove(true);
		}
	}

	/// <summary>
	/// The opponent's inactivity also goes through PlayerInactive, which sets PlayerLost on this
	/// side.
	/// </summary>
	void EnemyInactive()
	{
		PlayerInactive();
	}

	void ResttAvatarIdleTime()
	{
		if (m_GameSettings == null)
			return;
		// Example: with NetworkMoveTime at 30, the value falls between 10 and 30.
		_awatarIdle = UnityEngine.Random.Range(m_GameSettings.NetworkMoveTime / 3f, m_GameSettings.NetworkMoveTime);
	}

	public void PlayerAvatarClick()
	{
	}

	public void EnemyAvatarClick()
	{
	}
}
