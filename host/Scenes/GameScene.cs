// The Game scene: the player's board and the enemy board the player shoots at, the computer's two boards,
// the player's and the computer's battle controllers joined by the connector, the camera and its poses, and
// the placement, hint, result, win, pause and tutorial UI.
using System.Collections.Generic;
using System.Linq;
using com.Graphics.Animations;
using Localisation.UI;
using Spine.Unity;
using Systems;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Events;
using UnityEngine.UI;
using static Host.Build;

namespace Host
{
	public static partial class GameScenes
	{
		/// <summary>A button with a localised caption, calling the given methods when clicked.</summary>
		static Button GameButton(string name, Transform parent, string textId, params UnityAction[] onClick)
		{
			// The caption is a child named "Text", localised by id through LocalLabel.
			Button b = Button(name, parent, onClick);
			LocalLabel("Text", b.transform, textId);
			return b;
		}

		/// <summary>A button that shows or hides a panel, as the inspector's GameObject.SetActive(bool) call.</summary>
		static Button ShowButton(string name, Transform parent, string textId, GameObject panel, bool show)
		{
			Button b = GameButton(name, parent, textId);
			// The listener is stored with a constant argument, so the click always sets the panel
			// to show; PauseButton passes true and ResumeButton passes false to the same panel.
			UnityEventTools.AddBoolPersistentListener(b.onClick, panel.SetActive, show);
			return b;
		}

		/// <summary>
		/// The sprite is looked up by the object's own name; the z values set the layers' depth:
		/// sky 10, hills 6, clouds and sun 2.
		/// </summary>
		static GameObject Sprite2D(string name, Transform parent, float x, float y, float z)
		{
			GameObject go = Go(name, parent).At(x, y, z);
			go.Add<SpriteRenderer>(("sprite", Build.Sprite(name)));
			return go;
		}

		/// <summary>
		/// Three waves and a hand sit under a holder made with false; the ui flag picks canvas
		/// objects over scene objects, for the UI and 3D cursors alike.
		/// </summary>
		static TutorialCursor TutorialHand(string name, Transform parent, bool ui)
		{
			GameObject go = Go(name, parent, false, ui);
			GameObject[] waves = Enumerable.Range(1, 3).Select(i => { GameObject w = Go("Wave" + i, go.transform, true, ui); w.Add<Image>(); return w; }).ToArray();
			GameObject hand = Go("Hand", go.transform, true, ui);
			hand.Add<Image>();
			return go.Add<TutorialCursor>(("Wave", waves), ("Hand", hand));
		}

		/// <summary>
		/// The avatar stands at height 450 and at the given x. Only the enemy's avatar gets a
		/// Waiting image; the player's _waitingExtra is null. _RandomAvatar is off, so the skin
		/// comes from the settings as the comment below says.
		/// </summary>
		static AvatarHandler Avatar(string name, Transform parent, float x, bool mine)
		{
			GameObject go = Ui(name, parent).At(x, 450f);
			go.Add<Image>();
			var eyes = Ui("Eyes", go.transform).Add<SkeletonGraphic>(("skeletonDataAsset", Assets.EyesData));
			TextMesh timer = Go("Timer", Go("TimerHolder", go.transform).transform).Add<TextMesh>();
			Transform waiting = mine ? null : Ui(name + "Waiting", go.transform).Add<Image>().transform;
			// the enemy shows UserInfo.EnemySkinID: the skin the lobby got from the other player, or StartMenu's pick against the computer
			return go.Add<AvatarHandler>(("_gameSettings", Assets.GameSettings), ("_gameSettingsSystem", Assets.GameSettings), ("_eyes", eyes),
				("_text", timer), ("_animationConfig", Assets.AnimationConfig), ("_isMyAvatar", mine), ("_RandomAvatar", false), ("_waitingExtra", waiting));
		}

		static GameBoard Board(string name, float x, float y, BoardSystem system, GameObject cell)
		{
			// The cell object is handed over as the board's cell prefab, and the board system is
			// the asset the controllers also read.
			return Go(name).At(x, y).Add<GameBoard>(("m_BoardSystem", system), ("m_cellPrefab", cell));
		}

		/// <summary>
		/// Order matters in several places: the network relay before the camera, the placer object
		/// before the boards, and each component before the fields that reference it are set.
		/// </summary>
		static void BuildGame()
		{
			GameSettingsSystem settings = Assets.GameSettings;
			BattleSystemNotofier me = Assets.PlayerBattle, bot = Assets.EnemyBattle;
			ShipPlaceSystemNotofier ships = Assets.PlayerShips;
			// Adds the scene's stats context before any component that may need its bindings.
			StatsContext();
			// the network relay first: it hears each state change before the camera, whose arrival can change the state again within that change
			Go("NetworkGameManager").Add<NetworkGameManager>(("m_localPlayer", me), ("m_enemyPlayer", bot), ("m_gameSettings", settings), ("m_lobbyNotifier", Assets.Lobby));

			// ---- the camera: it starts on the player's board and the ship box, then flies between poses that keep both boards in view ----
			Camera cam = MainCamera();
			// The starting pose, framing the player's board and the ship box at x -7.
			cam.transform.position = new Vector3(-1.5f, 4.5f, -16f);
			Transform poses = Go("CameraPoses").transform;
			// Each pose is an inactive object under CameraPoses carrying its own BattleCamera,
			// used only as a position the camera flies to.
			BattleCamera Pose(string name, float x) => Go(name, poses, false).At(x, 4.5f, -15f).Add<BattleCamera>();
			Transform loserPos = Go("CameraLoser", poses, false).At(11.5f, 4.5f, -16f).transform;
			// The player's-turn pose is at x 13 and the shoot poses at 14 and 9. The shoot poses
			// are passed as one-element arrays because the fields take lists of poses.
			cam.gameObject.Add<BattleCamera>(("m_battleSystem", me), ("m_gameSettings", settings), ("m_playerTurnPos", Pose("CameraPlayerTurn", 13f)),
				("m_playerShootCam", new[] { Pose("CameraPlayerShoot", 14f) }), ("m_EnemyShootCam", new[] { Pose("CameraEnemyShoot", 9f) }));

			// ---- background: parallax layers, clickable clouds and sun ----
			Transform background = Go("Background").transform;
			GameObject sky = Sprite2D("Sky", background, 10f, 5f, 10f), hills = Sprite2D("Hills", background, 10f, -2f, 6f);
			// The sky moves with power 0.9 and the hills with 0.3, so the two layers shift by
			// different amounts.
			background.gameObject.Add<ParalaxHandler>(("_pralaxElements", new List<ParalaxElement>
			{
				new ParalaxElement { name = "Sky", Object = sky, paralaxPower = 0.9f }, new ParalaxElement { name = "Hills", Object = hills, paralaxPower = 0.3f }
			}));
			// Two clouds: i = 0 at x -8 and i = 1 at x 2. Only the second squashes vertically.
			// Each hides a bird, shown through AppearChar, and has a box collider so it can be
			// clicked.
			for (int i = 0; i < 2; i++)
			{
				GameObject cloud = Sprite2D("Cloud" + (i + 1), background, -8f + 10f * i, 11.5f, 2f);
				cloud.Add<BoxCollider>(("size", new Vector3(3f, 1.5f, 0.2f)));
				GameObject bird = Sprite2D("Bird" + (i + 1), cloud.transform, 0f, 1f, 0f);
				bird.SetActive(false);
				cloud.Add<SquashAnimation>(("isVerticale", i == 1), ("AppearChar", cloud.Add<AppearChar>(("Character", bird))));
			}
			// The rays rotate as a child of the sun, and the sun face skeleton starts hidden until
			// SunAnimation shows it.
			GameObject sun = Sprite2D("Sun", background, 22f, 12f, 2f);
			sun.Add<BoxCollider>(("size", new Vector3(2f, 2f, 0.2f)));
			Sprite2D("SunRays", sun.transform, 0f, 0f, 0.1f).Add<RotationAnimation>();
			SkeletonAnimation sunFace = Assets.Skeleton("SunFace", sun.transform, Assets.EyesData);
			sunFace.gameObject.SetActive(false);
			sun.Add<SunAnimation>(("SkeletonAnimation", sunFace), ("_config", Assets.AnimationConfig));

			// ---- the ship placer (before the boards: the board intro moves the ship box it makes) ----
			GameObject placerGo = Go("ShipPlacer");
			// The ship start position is where the placer lays out the ship box. The two
			// enemy-ship positions lie far off the boards, one for each side's controller.
			Transform shipStart = Go("ShipStartPos").At(-7f, 0f).transform;
			Transform enemyShipsPos = Go("EnemyShipsPos").At(40f, -40f, -1f).transform, botEnemyShipsPos = Go("BotEnemyShipsPos").At(70f, -40f, -1f).transform;

			// ---- the four boards: the player's, the enemy cells the player shoots at, and the computer's two, far below ----
			GameBoard playerBoard = Board("PlayerBoard", 0f, 0f, Assets.PlayerBoard, Assets.Cell);
			Board("EnemyBoard", 14f, 0f, Assets.TargetBoard, Assets.TargetCell);
			Board("BotBoard", 0f, -100f, Assets.BotBoard, Assets.Cell);
			Board("BotEnemyBoard", 14f, -100f, Assets.BotTargetBoard, Assets.TargetCell);
			GameObject cookies = Sprite2D("CookieBackground", null, 4.5f, 4.5f, 1f);

			// ---- the battle: the player (turned on by the support-bot selector), the computer, the connector ----
			GameObject player = Go("Player", null, false), supportBot = Go("SupportBot", null, false);
			Go("SupportBotSelector").Add<SupportBotSelector>(("Player", player), ("SupportBot", supportBot));
			GameObject botGo = Go("AiBot");
			// The connector joins the player's battle system as player1 and the computer's as
			// player2, the same pair the controllers take as own and enemy.
			var connector = Go("BattleConnector").Add<BattleConnector>(("player1", me), ("player2", bot));
			ShotFire shotFire = Go("ShotFire").Add<ShotFire>(("_hitEffectConfig", Assets.HitEffects));
			GameObject eyesGo = Go("SimpleEyes");
			// SimpleEyes gets its own eyes skeleton, separate from the sun's.
			SimpleEyes simpleEyes = eyesGo.Add<SimpleEyes>(("_eyes", Assets.Skeleton("Eyes", eyesGo.transform, Assets.EyesData)), ("_animationConfig", Assets.AnimationConfig));
			GameObject tutorialGo = Go("Tutorial");
			TutorialCursor cursor3d = TutorialHand("TutorialHand3D", tutorialGo.transform, false);

			// ---- UI ----
			Transform canvas = Canvas("Canvas").transform;
			Transform avatars = Ui("Avatars", canvas).transform;
			// The player's avatar stands at x -800 and the enemy's at 800.
			AvatarHandler playerAvatar = Avatar("PlayerAvatar", avatars, -800f, true), enemyAvatar = Avatar("EnemyAvatar", avatars, 800f, false);

			GameObject placement = Ui("PlacementPanel", canvas);
			LocalLabel("PlaceShipsLabel", placement.transform, "Game_PlaceShips").gameObject.Add<UiAnimationFromSide>();
			// The placer is added bare because the buttons below call its methods; its fields are
			// set once the start button and timer exist.
			var placer = placerGo.AddComponent<ShipPlacer>();
			// the start button calls the placer after its squash, so the tutorial's last step sees the click first
			Button PlaceButton(string name, string textId, float x, UnityAction action, bool afterSquash = false)
			{
				// All three placement buttons sit at y -450, spaced 300 apart.
				Button b = GameButton(name, placement.transform, textId);
				b.gameObject.At(x, -450f);
				var anim = b.gameObject.Add<ButtonAnimation>(("Light", Ui("Light", b.transform, false).GetComponent<RectTransform>()),
					("ClickSound", SoundType.ButtonClickMain), ("callBack", new EventTrigger.TriggerEvent()));
				// Persistent listeners run in the order added, so the animation always starts
				// before any action attached directly.
				UnityEventTools.AddPersistentListener(b.onClick, afterSquash ? anim.OnClickWithAnimationNotFinished : (UnityAction)anim.OnClick);
				// With afterSquash the action hangs on the animation's callBack and so runs only
				// when the squash ends; otherwise it runs on the click itself.
				if (afterSquash) UnityEventTools.AddVoidPersistentListener(anim.callBack, action);
				else UnityEventTools.AddPersistentListener(b.onClick, action);
				b.gameObject.HoverTrigger(anim.OnHover, anim.OnReleaseHover);
				return b;
			}
			Button autoPlace = PlaceButton("AutoPlaceButton", "Game_AutoPlace", -300f, placer.AutoPlace);
			Button rotate = PlaceButton("RotateButton", "Game_Rotate", 0f, placer.RotateShipCmd);
			Button start = PlaceButton("StartButton", "Game_Start", 300f, placer.FinishWork, true);
			// Added straight to onClick, this runs on the click, before FinishWork, which waits
			// for the squash.
			UnityEventTools.AddPersistentListener(start.onClick, placer.ExitIfDisconnected);
			TextMesh placeTimer = Go("Timer", Ui("PlaceTimer", placement.transform).transform).Add<TextMesh>();
			// DisablePanel is the placement panel itself, and ExitButton is a ButtonsActions on
			// the placer's own object.
			placer.Set("m_shipNotifier", ships).Set("_lobbySystemNotifier", Assets.Lobby).Set("m_boardSystem", Assets.PlayerBoard).Set("m_battleSystem", me)
				.Set("m_gameSettings", settings).Set("m_finishButton", start).Set("m_ShipStartPos", shipStart).Set("m_timer", placeTimer)
				.Set("ExitButton", placerGo.Add<ButtonsActions>()).Set("DisablePanel", placement).Set("RotateButton", rotate.gameObject);
			// The board intro gets the placer to move its ship box, plus the avatar's rect and the
			// cookie background.
			playerBoard.gameObject.Add<BoardAnimation>(("_placer", placer), ("_avatar", playerAvatar.GetComponent<RectTransform>()), ("BackgroundForCookies", cookies));

			// pause: the exit menu pauses while shown
			GameObject pause = Ui("PausePanel", canvas, false);
			ExitMenu exitMenu = pause.Add<ExitMenu>(("m_battleSystem", me), ("m_LobbySys", Assets.Lobby), ("m_gameSettings", settings));
			pause.Add<PopupAppereanceAnimation>();
			// The pause sign sits at y 150, and its rope animation's ServerPos matches that
			// height.
			LocalLabel("PauseSign", pause.transform, "Game_Pause").gameObject.At(0f, 150f).Add<RopeAnimation>(("ServerPos", 150f));
			ShowButton("ResumeButton", pause.transform, "Game_Resume", pause, false);
			Button pauseExit = GameButton("PauseExitButton", pause.transform, "Game_Exit");
			// The click only starts the squash; ExitMenu.Exit runs from the callback once it ends.
			var exitAnim = pauseExit.gameObject.Add<ButtonAnimation2>(("callBack", new EventTrigger.TriggerEvent()));
			UnityEventTools.AddPersistentListener(pauseExit.onClick, exitAnim.OnClickWithAnimationNotFinished);
			UnityEventTools.AddVoidPersistentListener(exitAnim.callBack, exitMenu.Exit);
			pauseExit.gameObject.HoverTrigger(exitAnim.OnHover, exitAnim.OnReleaseHover);
			ShowButton("PauseButton", canvas, "Game_Pause", pause, true).gameObject.At(900f, 500f);

			// the enemy ships left, by size, and the hint after inactivity
			GameObject shipsLeft = Ui("ShipsLeftPanel", canvas).At(850f, 0f);
			LocalLabel("ShipsLeftLabel", shipsLeft.transform, "Game_ShipsLeft");
			// Sizes 1 to 4 with Amount = 5 - size: four ships of one cell, three of two, two of
			// three, one of four, ten in all. Each count label starts empty.
			var hints = Enumerable.Range(1, 4).Select(size => new Hint { name = "size " + size, Size = size, Amount = 5 - size,
				Text = Label("ShipsLeft" + size, shipsLeft.transform, "") }).ToList();
			GameObject hintPanel = Ui("HintPanel", canvas, false);
			LocalLabel("HintText", hintPanel.transform, "Game_Hint");
			GameObject hintCursor = Ui("HintCursor", hintPanel.transform);
			HindHandler hint = hintPanel.Add<HindHandler>(("Cursor", hintCursor), ("CursorRender", hintCursor.Add<Image>()));

			// the points: counted during the match and shown at its end
			GameObject stats = Ui("StatsPanel", canvas);
			// Makes a localised caption and beside it a number label starting at "0". The number
			// has no text id, only the font component, so its text is left to whoever writes the
			// points.
			Text Points(string name, Transform parent, string labelId)
			{
				LocalLabel(name + "Label", parent, labelId);
				Text t = Label(name, parent, "0");
				t.gameObject.Add<LocalisationGuiOnlyFont>();
				return t;
			}
			Text hits = Points("HitsPoints", stats.transform, "Game_Hits"), kills = Points("KillsPoints", stats.transform, "Game_Kills");
			Text winBonus = Points("WinPoints", stats.transform, "Game_WinBonus"), total = Points("TotalPoints", stats.transform, "Game_Total");
			Text gold = Points("GoldPoints", stats.transform, "Game_Gold");
			// Parent layer for the floating point texts the stats collector spawns.
			Transform pointsLayer = Ui("PointsLayer", canvas).transform;

			// results: the win panel with its buttons, the lose panel with its own, the inactive-player panel
			ResultMenu result = Ui("ResultMenu", canvas).AddComponent<ResultMenu>();
			GameObject win = Ui("WinPanel", canvas, false);
			GameObject light1 = Ui("WinLight1", win.transform), light2 = Ui("WinLight2", win.transform);
			light1.Add<Image>();
			light2.Add<Image>();
			GameObject winBack = Ui("WinBack", win.transform), badge = Ui("WinBadge", win.transform), particles = Ui("WinParticles", win.transform);
			winBack.Add<Image>();
			badge.Add<Image>();
			Text winText = LocalLabel("WinText", badge.transform, "Game_Win");
			GameObject stars = Ui("WinStars", win.transform);
			// The three stars are switched on in turn by EnabelInRowAnimation.
			stars.Add<EnabelInRowAnimation>(("_listOfObjects", Enumerable.Range(1, 3).Select(i => { GameObject s = Ui("Star" + i, stars.transform); s.Add<Image>(); return s; }).ToList()));
			// The win panel's buttons sit on the canvas, not inside the win panel, and ResultMenu
			// gets them separately.
			GameObject buttons = Ui("ResultButtons", canvas, false);
			buttons.Add<AppearFromButtonInUI>();
			// Rematch and WantRevenge both send RevengeRequest; only the rematch button's rect
			// goes to WinPopup's animation.
			Button rematch = GameButton("RematchButton", buttons.transform, "Game_Rematch", result.RevengeRequest);
			GameButton("ExitButton", buttons.transform, "Game_Exit", result.Exit);
			Button wantRevenge = GameButton("WantRevengeButton", buttons.transform, "Game_Rematch", result.RevengeRequest);
			win.Add<WinPopup>(("_particleOnWin", particles), ("_light1", light1), ("_light2", light2), ("_backImage", winBack.GetComponent<RectTransform>()),
				("_buttonRevenge", rematch.GetComponent<RectTransform>()), ("_badget", badge.GetComponent<RectTransform>()), ("_textBaget", winText.GetComponent<RectTransform>()));
			// The lose panel carries its own totals, rematch, exit and second want-revenge button,
			// apart from the win panel's.
			GameObject lose = Ui("LosePanel", canvas, false);
			lose.Add<PopupAppereanceAnimation>();
			LocalLabel("LoseText", lose.transform, "Game_Lose");
			Text totalLose = Points("TotalLosePoints", lose.transform, "Game_Total"), goldLose = Points("GoldLosePoints", lose.transform, "Game_Gold");
			GameButton("LoseRematchButton", lose.transform, "Game_Rematch", result.RevengeRequest);
			GameButton("LoseExitButton", lose.transform, "Game_Exit", result.Exit);
			Button wantRevenge2 = GameButton("WantRevengeButton2", lose.transform, "Game_Rematch", result.RevengeRequest);
			// A player who went inactive can only leave.
			GameObject inactive = Ui("InactivePanel", canvas, false);
			inactive.Add<PopupAppereanceAnimation>();
			LocalLabel("InactiveText", inactive.transform, "Game_Inactive");
			GameButton("InactiveExitButton", inactive.transform, "Game_Exit", result.Exit);
			// the network game's rematch requests (idle here)
			GameObject revengePanel = Ui("RevengePanel", canvas, false), enemyExit = Ui("EnemyExitPanel", canvas, false);
			Text enemyExitText = Label("EnemyExitText", enemyExit.transform);
			GameObject playerRevenge = Ui("PlayerRevengeMark", canvas, false), enemyRevenge = Ui("EnemyRevengeMark", canvas, false);
			GameObject revengeProgress = Ui("RevengeProgress", canvas, false);
			result.Set("m_battleSystemNotifier", me).Set("m_enemySystemNotifier", bot).Set("m_gameSettings", settings).Set("m_LobbySystem", Assets.Lobby)
				.Set("m_panelWin", win).Set("m_panelLoose", lose).Set("m_buttonsWinLoosePnl", buttons).Set("m_panelInactive", inactive)
				.Set("m_wantRevenge", wantRevenge).Set("m_wantRevengeSecond", wantRevenge2).Set("_RevengePanel", revengePanel).Set("m_enemyExit", enemyExit)
				.Set("m_enemyExitText", enemyExitText).Set("m_playerRevenge", playerRevenge).Set("m_enemyRevenge", enemyRevenge).Set("_revengeProgress", revengeProgress)
				.Set("_shipPlacemntHolder", placement).Set("_mainCamera", cam.gameObject).Set("_onLoserPosition", loserPos);

			// The UI hand is a child of the placement panel, so it goes away when that panel is
			// turned off.
			TutorialCursor cursorUi = TutorialHand("TutorialHand", placement.transform, true);
			tutorialGo.Add<Tutorial>(("_cursorIn3d", cursor3d), ("_cursorInUI", cursorUi), ("_shipPlacer", placer), ("_rotateBtn", rotate.GetComponent<RectTransform>()),
				("_autoBtn", autoPlace.GetComponent<RectTransform>()), ("_start", start.GetComponent<RectTransform>()), ("_board", Assets.PlayerBoard));
			// The connector's debug panel starts hidden.
			connector.Set("_debugUI", Ui("DebugPanel", canvas, false));

			// ---- the two sides' controllers ----
			var controller = player.Add<BattleController>(("m_battleSystem", me), ("m_PlayerBoard", Assets.PlayerBoard), ("m_EnemyBoard", Assets.TargetBoard),
				("m_shipNotifier", ships), ("FireControllerAnimation", shotFire), ("m_enemyBattleSystem", bot), ("m_enemyshipPos", enemyShipsPos),
				("m_GameSettings", settings), ("Tutorial", tutorialGo.GetComponent<Tutorial>()), ("SettingsSystem", Assets.Settings),
				("m_explosionPrefab", Assets.ShipPack.ConfitieEffect), ("PlayerAvatar", playerAvatar), ("EnemyAvatar", enemyAvatar),
				("_avatarHandlerPlayer", playerAvatar), ("_avatarHandlerEnemy", enemyAvatar), ("_simpleEyes", simpleEyes));
			player.Add<HindController>(("Hint", hint));
			// Everything else on the canvas stays put, but the avatars are turned off when the win
			// is shown.
			player.Add<BoardStatsCollector>(("_hits", hits), ("_kills", kills), ("_win", winBonus), ("_total", total), ("_gold", gold), ("_totalLose", totalLose),
				("_goldLose", goldLose), ("_totalParent", stats.GetComponent<RectTransform>()), ("_prefabToShowAmountOfText", Assets.PointsText),
				("_prefabToShowAmountOfTextParent", pointsLayer), ("_disableOnShowWin", new[] { avatars.gameObject }));
			player.Add<BoardHintOfEnemy>(("_hints", hints), ("_hintsTr", shipsLeft.GetComponent<RectTransform>()));
			// The computer mirrors the player's controller with its own boards and ships, the
			// player's battle system as its enemy, its own distant enemy-ship position and its
			// animations off.
			botGo.Add<AiBot>(("m_battleSystem", bot), ("m_PlayerBoard", Assets.BotBoard), ("m_EnemyBoard", Assets.BotTargetBoard), ("m_shipNotifier", Assets.BotShips),
				("m_enemyBattleSystem", me), ("m_enemyshipPos", botEnemyShipsPos), ("m_GameSettings", settings), ("SettingsSystem", Assets.Settings),
				("m_playerShipNotifier", ships), ("ShowAnimations", false));
		}
	}
}
