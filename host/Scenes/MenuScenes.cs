// The loading scene, the main menu, the settings and the debug stats scene.
using System.Linq;
using Common;
using Common.ConfigLoader;
using Localisation.UI;
using Spine.Unity;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Events;
using UnityEngine.PostProcessing;
using UnityEngine.UI;
using UserStats.Common;
using Zenject;
using static Host.Build;

namespace Host
{
	public static partial class GameScenes
	{
		static Camera MainCamera()
		{
			// The MainCamera tag lets Unity's Camera.main find this camera; the game scene then
			// moves it to its own starting pose.
			GameObject go = Go("Main Camera").At(0f, 0f, -10f);
			go.tag = "MainCamera";
			return go.Add<Camera>();
		}

		/// <summary>A label whose text comes from the localisation by id.</summary>
		static Text LocalLabel(string name, Transform parent, string id)
		{
			Text t = Label(name, parent);
			// The label gets no text here; LocalitionGuiText fills it from the localisation by
			// _textId.
			t.gameObject.Add<LocalitionGuiText>(("_textId", id));
			return t;
		}

		/// <summary>A button with a localised caption, the hover animation and the click animation that calls the actions after its squash.</summary>
		static Button AnimatedButton(string name, Transform parent, string textId, params UnityAction[] actions)
		{
			// The button's onClick only starts the squash. Every action runs from the callback
			// afterwards, in the order passed, as in the back button's RestoreLanguage before
			// LoadFirstSceme.
			Button b = Build.Button(name, parent);
			var anim = b.gameObject.Add<ButtonAnimation2>(("callBack", new EventTrigger.TriggerEvent()));
			foreach (UnityAction action in actions) UnityEventTools.AddVoidPersistentListener(anim.callBack, action);
			UnityEventTools.AddPersistentListener(b.onClick, anim.OnClickWithAnimationNotFinished);
			b.gameObject.HoverTrigger(anim.OnHover, anim.OnReleaseHover);
			LocalLabel("Text", b.transform, textId);
			return b;
		}

		/// <summary>
		/// The installer is made first with the shared configs and stats assets, then listed on the
		/// SceneContext so its bindings are installed for the scene.
		/// </summary>
		static void StatsContext()
		{
			GameObject go = Go("SceneContext");
			var installer = go.Add<UserStatInstaller>(("_scoreConfig", Assets.Score), ("_goldConfig", Assets.Gold),
				("_winLoseInRowConfig", Assets.InRow), ("_statsSteam", Assets.StatsSteam), ("_statsMOblie", Assets.StatsMobile));
			go.Add<SceneContext>().Installers.Add(installer);
		}

		/// <summary>
		/// The loading scene holds the music manager, a loading canvas with a logo and three hidden
		/// loading icons, the cursor textures and the invitation handler.
		/// </summary>
		static void BuildFirstScene()
		{
			MainCamera();
			Go("MusicManager").Add<MusicManager>(("Config", Assets.Sound));
			GameObject first = Go("FirstScene");
			Transform canvas = Canvas("LoadingCanvas", first.transform).transform;
			var logoBg = Ui("LogoBg", canvas).Add<Image>();
			// The logo starts fully transparent, with alpha 0.
			var logo = Ui("Logo", canvas).Add<Image>(("color", new Color(1f, 1f, 1f, 0f)));
			LocalLabel("LoadingText", canvas, "Loading");
			// The invitation handler is built as an asset through Engine.BuildAsset rather than
			// placed in the scene.
			first.Add<FirstScene>(("_settings", Assets.Settings), ("Logo", logo), ("LogoBg", logoBg),
				("LocalisationConfig", Assets.Localisation), ("OnClickCursor", new Texture2D(32, 32) { name = "cursor click" }),
				("OnIdleCursor", new Texture2D(32, 32) { name = "cursor idle" }), ("_userStatsDataSteam", Assets.StatsSteam),
				("_userStatsDataMobile", Assets.StatsMobile), ("CanvasGroup", canvas.gameObject.Add<CanvasGroup>()),
				("LoadingObjects", Enumerable.Range(1, 3).Select(i => Ui("LoadingIcon" + i, canvas, false)).ToArray()),
				("Profile", Asset<PostProcessingProfile>("PostProcessingProfile")),
				("_invitation", Engine.BuildAsset(() => Go("SteamInvitation").Add<SteamInvitationHandler>(("m_gameSettings", Assets.GameSettings), ("m_lobbyNotifier", Assets.Lobby)))));
		}

		/// <summary>
		/// The main menu: four animated buttons, the score and gold panel, a five-row leaderboard
		/// and clickable background decorations.
		/// </summary>
		static void BuildMainMenu()
		{
			Camera camera = MainCamera();
			StatsContext();
			var menu = Go("StartMenu").Add<StartMenu>(("m_gameSettings", Assets.GameSettings), ("_animationConfig", Assets.AnimationConfig));
			var actions = menu.gameObject.Add<ButtonsActions>();
			Transform canvas = Canvas("MainMenu").transform;
			LocalLabel("Title", canvas, "Menu_Title");
			AnimatedButton("PlayButton", canvas, "Menu_Play", menu.StartGame);
			AnimatedButton("NetworkButton", canvas, "Menu_Network", menu.StartNetGame);
			AnimatedButton("SettingsButton", canvas, "Menu_Settings", actions.LoadSettings);
			AnimatedButton("ExitButton", canvas, "Menu_Exit", menu.Exit).gameObject.Add<AppearFromButtonInUI>();

			Transform score = Ui("ScorePanel", canvas).Add<UiAnimationFromSide>().transform;
			LocalLabel("ScoreCaption", score, "Menu_Score");
			LocalLabel("GoldCaption", score, "Menu_Gold");
			score.gameObject.Add<ScoreView>(("_score", Label("Score", score)), ("_gold", Label("Gold", score)));

			Transform board = Ui("Leaderboard", canvas).transform;
			LocalLabel("LeaderboardCaption", board, "Menu_Leaderboard");
			// Five cells, each with rank, icon, name, points and two row sprites, one for the
			// player's own row and one for others; the name has only the font component, no text
			// id.
			board.gameObject.Add<LeaderboardUiHandler>(("ListOfLeaderboardCells", Enumerable.Range(1, 5).Select(i =>
			{
				GameObject cell = Ui("LeaderboardCell" + i, board);
				cell.Add<Image>();
				return cell.Add<LeaderboardCell>(("PlayerRank", Label("Rank", cell.transform)), ("PlayerIcon", Ui("Icon", cell.transform).Add<RawImage>()),
					("PlayerName", Label("Name", cell.transform).gameObject.Add<LocalisationGuiOnlyFont>().GetComponent<Text>()), ("PlayerScore", Label("Points", cell.transform)),
					("MyPlayer", Sprite("my row")), ("NotMyPlayer", Sprite("other row")));
			}).ToList()));

			// The clickable decorations of the menu's background.
			GameObject sun = Go("Sun").At(-4f, 3f, 0f);
			sun.Add<BoxCollider>(("size", new Vector3(2f, 2f, 1f)));
			// The face starts inactive with a mesh renderer, to be shown by SunAnimation.
			GameObject sunFace = Go("SunFace", sun.transform, false);
			sunFace.Add<MeshRenderer>();
			sun.Add<SunAnimation>(("SkeletonAnimation", sunFace.Add<SkeletonAnimation>(("skeletonDataAsset", Assets.EyesData))), ("_config", Assets.AnimationConfig));
			GameObject cookie = Go("Cookie").At(4f, -3f, 0f);
			cookie.Add<BoxCollider>(("size", new Vector3(2f, 2f, 1f)));
			GameObject crumbs = Go("Crumbs", cookie.transform, false);
			// Clicking the cookie squashes it, and AppearChar shows its hidden crumbs.
			cookie.Add<SquashAnimation>(("AppearChar", cookie.Add<AppearChar>(("Character", crumbs))));
			Go("Wheel").At(0f, -4f, 0f).Add<RotationAnimation>(("_rotationSpeed", 30f));
			var clouds = Go("Clouds").At(0f, 4f, 5f);
			// The clouds move with parallax power 0.3.
			Go("Background").Add<ParalaxHandler>(("_pralaxElements", new System.Collections.Generic.List<ParalaxElement> { new ParalaxElement { name = "clouds", Object = clouds, paralaxPower = 0.3f } }));
		}

		static void BuildSettings()
		{
			MainCamera();
			var actions = Go("Actions").Add<ButtonsActions>();
			Transform canvas = Canvas("Settings").transform;
			LocalLabel("Title", canvas, "Settings_Title");
			var menu = canvas.gameObject.AddComponent<SettingsMenu>();
			// Each time the canvas is enabled, OnEnableDo plays the press sound.
			var onOpen = new UnityEvent();
			UnityEventTools.AddPersistentListener(onOpen, menu.PlayPressButtonSound);
			canvas.gameObject.Add<Actions.OnEnableDo>(("_event", onOpen));

			Transform bot = Ui("BotLevel", canvas).transform;
			LocalLabel("BotCaption", bot, "Settings_Bot");
			// All three toggles start off. Void listeners ignore the bool, so each setter runs on
			// every change of its toggle, on or off.
			Toggle easy = Toggle("EasyToggle", bot, false), normal = Toggle("NormalToggle", bot, false), hard = Toggle("HardToggle", bot, false);
			UnityEventTools.AddVoidPersistentListener(easy.onValueChanged, menu.SetEasyBot);
			UnityEventTools.AddVoidPersistentListener(normal.onValueChanged, menu.SetNormalBot);
			UnityEventTools.AddVoidPersistentListener(hard.onValueChanged, menu.SetHardBot);

			Transform tutorial = Ui("Tutorial", canvas).transform;
			LocalLabel("TutorialCaption", tutorial, "Settings_Tutorial");
			// The tutorial button calls SetTutorial and then plays the press sound; the On and Off
			// images are handed to the menu.
			Button("TutorialButton", tutorial, menu.SetTutorial, menu.PlayPressButtonSound);
			Image on = Ui("TutorialOn", tutorial).Add<Image>(), off = Ui("TutorialOff", tutorial).Add<Image>();
			LocalLabel("Text", on.transform, "Settings_On");
			LocalLabel("Text", off.transform, "Settings_Off");

			// the slider's release plays a sound at the new volume and saves it
			Slider SoundSlider(string name, string caption, float value, UnityAction save)
			{
				// The slider ranges from -80 to 0 and starts at the sound config's current volume.
				Slider s = Slider(name, canvas, -80f, 0f, value);
				LocalLabel("Caption", s.transform, caption);
				GameObject mute = Ui("Muted", s.transform);
				LocalLabel("Text", mute.transform, "Settings_Muted");
				// Shows the Muted label depending on how low the slider's value is.
				s.gameObject.Add<DisableObjectOnLowerNumber>(("ToDisableGameObject", mute));
				// On release the slider first plays a sample at the new value, then calls the save
				// action: SetSound or SetMusic.
				s.gameObject.Trigger(EventTriggerType.PointerUp, s.gameObject.Add<PlayMusciOnReleaseSlider>().PlayMusic, save);
				return s;
			}
			Slider sound = SoundSlider("SoundSlider", "Settings_Sound", Assets.Sound.SfxVolumeOn, menu.SetSound);
			Slider music = SoundSlider("MusicSlider", "Settings_Music", Assets.Sound.MusicVolumeOn, menu.SetMusic);

			Transform avatar = Ui("Avatar", canvas).transform;
			var eyes = Ui("AvatarEyes", avatar).Add<SkeletonGraphic>(("skeletonDataAsset", Assets.EyesData));
			Button("PreviousSkinButton", avatar, menu.PreviousAvatarSkin);
			Button("NextSkinButton", avatar, menu.NextAvatarSkin);
			AnimatedButton("AchievementsButton", canvas, "Settings_Achievements", menu.LoadAchievementScene);
			// A plain button with no listener here; the menu gets it as ExitButton.
			GameObject exit = Build.Button("ExitButton", canvas).gameObject;

			menu.Set("m_settings", Assets.Settings).Set("m_soundMixer", Assets.SoundMixerGroup).Set("m_musicMixer", Assets.MusicMixerGroup)
				.Set("_botToggleEasy", easy).Set("_botToggleNormal", normal).Set("_botToggleHard", hard)
				.Set("TutorialOn", on).Set("TutorialOff", off).Set("ExitButton", exit).Set("_eyes", eyes)
				.Set("_animationConfig", Assets.AnimationConfig).Set("_soundConfig", Assets.Sound).Set("_soundSlider", sound).Set("_musicSlider", music);

			Transform screen = Ui("Screen", canvas).transform;
			var resolution = screen.gameObject.AddComponent<ResolutionMenu>();
			Dropdown resolutions = Dropdown("ResolutionDropdown", screen);
			// Changing either the resolution or full screen only enables the apply button; nothing
			// changes until ApplyResolutions runs.
			UnityEventTools.AddVoidPersistentListener(resolutions.onValueChanged, resolution.EnableApplyBtn);
			Toggle full = Toggle("FullScreenToggle", screen, true);
			UnityEventTools.AddVoidPersistentListener(full.onValueChanged, resolution.EnableApplyBtn);
			LocalLabel("Caption", full.transform, "Settings_FullScreen");
			Button apply = AnimatedButton("ApplyResolutionButton", screen, "Settings_Apply", resolution.ApplyResolutions);
			resolution.Set("_settings", Assets.Settings).Set("_resDropdown", resolutions).Set("_fullScreen", full).Set("ApplyBtn", apply).Set("Canvas", canvas.GetComponent<Canvas>());

			Transform language = Ui("Language", canvas).transform;
			var languages = language.gameObject.AddComponent<LanguageMenu>();
			Dropdown langs = Dropdown("LanguageDropdown", language);
			// Choosing a language in the dropdown calls OnLangChange, a preview kept until
			// ApplyLanguage or undone by the back button.
			UnityEventTools.AddVoidPersistentListener(langs.onValueChanged, languages.OnLangChange);
			AnimatedButton("ApplyLanguageButton", language, "Settings_Apply", languages.ApplyLanguage);
			languages.Set("_langDropdown", langs).Set("_localizationConf", Assets.Localisation).Set("_languageLbl", LocalLabel("Caption", language, "Settings_Language"))
				.Set("SettingsSystem", Assets.Settings).Set("Canvas", canvas.GetComponent<Canvas>());

			// leaving the settings undoes a language preview that was not applied
			AnimatedButton("BackButton", canvas, "Settings_Back", languages.RestoreLanguage, actions.LoadFirstSceme);
		}

		static void BuildTestAchv()
		{
			// A debug scene for user stats with only the stats tester and the config loader,
			// sharing the same configs and credentials as the other scenes.
			MainCamera();
			Go("DebugUserStats").Add<DebugUserStats>(("_userStatsDataSteam", Assets.StatsSteam), ("_scoreConfig", Assets.Score),
				("_goldConfig", Assets.Gold), ("_winLoseInRowConfig", Assets.InRow));
			Go("GoogleConfigLoader").Add<GoogleConfigLoader>(("Spreadsheet", Assets.Credentials));
		}
	}
}
