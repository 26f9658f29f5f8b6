// The start, the main menu and the settings, played from the host's scenes.
using Host;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	/// <summary>
	/// Each fact drives the game through the Harness helpers (Load, Seconds, Type, Screen, Errors,
	/// Restart) and asserts either on the printed screen text or on live scene objects.
	/// </summary>
	public class MenuTests : Harness
	{
		/// <summary>
		/// Loads GameScenes.First and checks that an Image named LogoBg exists, by joining the
		/// names of all Images into one comma-separated string. It then lets five seconds pass,
		/// after which every caller expects the main menu.
		/// </summary>
		void StartToMenu()
		{
			Load(GameScenes.First);
			Assert.Contains("LogoBg", string.Join(",", System.Array.ConvertAll(Object.FindObjectsOfType<UnityEngine.UI.Image>(), i => i.name)));
			Seconds(5f);
		}

		[Fact]
		public void LoadingScreenLeadsToTheMainMenu()
		{
			StartToMenu();
			string screen = Screen();
			Assert.Contains("== scenes: Start (active: Start)", screen);
			Assert.Contains("[PlayButton] Play", screen);
			Assert.Contains("Score: 0", screen);
			Assert.NotNull(MusicManager.Instance);
			Type("mouse PlayButton");
			Seconds(0.1f);
			// A tenth of a second after the click, the PlayButton is expected to be off its unit
			// scale.
			Assert.NotEqual(Vector3.one, GameObject.Find("PlayButton").transform.localScale);
			// shown again while its slide-in runs, a button still comes to rest in its place
			RectTransform exit = GameObject.Find("ExitButton").GetComponent<RectTransform>();
			// The rest position is read before any toggling. The button is then hidden and shown
			// twice, half a second apart, so the second showing lands inside a running slide-in.
			// After 1.5 s more it must sit at exactly this position.
			Vector2 rest = exit.anchoredPosition;
			exit.gameObject.SetActive(false);
			exit.gameObject.SetActive(true);
			Seconds(0.5f);
			exit.gameObject.SetActive(false);
			exit.gameObject.SetActive(true);
			Seconds(1.5f);
			Assert.Equal(rest, exit.anchoredPosition);
			Assert.Empty(Errors());
		}

		[Fact]
		public void ClickingTheSunSquashesAndSpinsIt()
		{
			StartToMenu();
			Transform sun = GameObject.Find("Sun").transform;
			Type("press Sun");
			Seconds(0.1f);
			// The 0.99 bound leaves room for float noise; the squash must already show 0.1 s after
			// the press.
			Assert.True(sun.localScale.x < 0.99f, "scale " + sun.localScale.x);
			Seconds(0.5f);
			// eulerAngles.z wraps into [0, 360), so an unrotated sun reads near 0 or near 360; the
			// check therefore demands an angle clear of both ends after 0.6 s in all.
			float angle = sun.rotation.eulerAngles.z;
			Assert.True(angle > 1f && angle < 359f, "rotation " + angle);
		}

		[Fact]
		public void SettingsAreKeptAfterARestart()
		{
			StartToMenu();
			Type("press SettingsButton");
			Seconds(1f);
			Type("dropdown LanguageDropdown russian");
			Type("press EasyToggle");
			Type("press BackButton");
			Seconds(2f);
			// Only the language dropdown was changed, with no ApplyLanguageButton press, so the
			// label still reads Settings in English.
			Assert.Contains("[SettingsButton] Settings", Screen());
			// the preview is not kept by a save made while it was shown
			PlayerPrefs.Save();
			// After the restart the label must again read Settings, so the save made above held no
			// language change.
			Restart();
			StartToMenu();
			Assert.Contains("[SettingsButton] Settings", Screen());
			Type("press SettingsButton");
			Seconds(1f);
			// The second round sets every option and presses each apply button; all of these
			// values are checked after the next restart.
			Type("press HardToggle");
			Type("press TutorialButton");
			Type("dropdown LanguageDropdown russian");
			Type("press ApplyLanguageButton");
			Type("press NextSkinButton");
			Type("slider MusicSlider -80");
			Type("dropdown ResolutionDropdown 1280 * 720");
			Type("press FullScreenToggle");
			Type("press ApplyResolutionButton");
			Type("press BackButton");
			Seconds(2f);
			Assert.Contains("[SettingsButton] Настройки", Screen());
			PlayerPrefs.Save();

			Restart();
			StartToMenu();
			Assert.Contains("[SettingsButton] Настройки", Screen());
			Type("press SettingsButton");
			Seconds(1f);
			string screen = Screen();
			// FullScreenToggle, pressed once, must now show unchecked; the other lines echo the
			// choices made before the restart.
			Assert.Contains("[x] HardToggle", screen);
			Assert.Contains("[ ] NormalToggle", screen);
			Assert.Contains("Text: Выкл", screen);
			Assert.Contains("AvatarEyes: skin cookie", screen);
			Assert.Contains("MusicSlider = -80", screen);
			Assert.Contains("ResolutionDropdown = 1280 * 720", screen);
			Assert.Contains("[ ] FullScreenToggle", screen);
			// The Hard choice is expected to be stored as BotAILevel 3, and the TutorialButton
			// press to leave NeedTotorial false.
			Assert.Equal(3, Assets.Settings.BotAILevel);
			Assert.False(Assets.Settings.NeedTotorial);
			Assert.Empty(Errors());
		}

		[Fact]
		public void StoredSettingsAreClampedOnLoad()
		{
			// Out-of-range stored values: BotAILevel 7 is clamped to 3 and NeedTotorial 5 reads as
			// false. Then BotAILevel 0 is raised to 1 and NeedTotorial 0 reads as true.
			PlayerPrefs.SetInt("BotAILevel", 7);
			PlayerPrefs.SetInt("NeedTotorial", 5);
			Assets.Settings.LoadSettings();
			Assert.Equal(3, Assets.Settings.BotAILevel);
			Assert.False(Assets.Settings.NeedTotorial);
			PlayerPrefs.SetInt("BotAILevel", 0);
			PlayerPrefs.SetInt("NeedTotorial", 0);
			Assets.Settings.LoadSettings();
			Assert.Equal(1, Assets.Settings.BotAILevel);
			Assert.True(Assets.Settings.NeedTotorial);
			Assert.True(Assets.Settings.FullScreen);
		}
	}
}
