/*
 * Boots the game from the first scene. Awake loads user stats, settings and language, sets frame
 * and physics timing, creates a persistent cursor handler, and keeps this object alive across
 * loads. The Start coroutine waits for user data and shows the logo. It then loads the main menu
 * additively while cycling loading icons, fades the vignette and canvas out, and starts the music.
 * Finally it makes the main menu active and unloads the first scene.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UserStats.Data;
using DG.Tweening;
using Localisation;
using UnityEngine;
using UnityEngine.PostProcessing;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Random = UnityEngine.Random;

namespace Common
{
    public class FirstScene : MonoBehaviour
    {
        public SettingsSystem _settings;
        public SteamInvitationHandler _invitation;
        public Image Logo;
        public Image LogoBg;
        public LocalisationConfig LocalisationConfig;
        public Texture2D OnClickCursor;
        public Texture2D OnIdleCursor;

        [SerializeField] private UserStatsDataSteam _userStatsDataSteam;
        [SerializeField] private UserStatsDataMobile _userStatsDataMobile;

        private IUserStatsData _userData;

        public GameObject[] LoadingObjects;

        public CanvasGroup CanvasGroup;

        public PostProcessingProfile Profile;

        void Awake()
        {
            // The vignette settings are copied to a local, changed and assigned back; the fade
            // tween in Start uses the same pattern.
            var settings = Profile.vignette.settings;
            settings.intensity = 0.572f;
            Profile.vignette.settings = settings;

            Application.targetFrameRate = 60;
            _userData = _userStatsDataMobile;
            _userData.Load();

            DontDestroyOnLoad(gameObject);

            _settings.LoadSettings();

            Application.targetFrameRate = 60;
            UserInfo.LoadAllDataFromPlayerPrefs();

            SetMobileLanguage();

            // With vSync off, the last targetFrameRate assignment, 30, is the one in effect.
            QualitySettings.vSyncCount = 0;
            Application.targetFrameRate = 30;

            // 50 physics steps per second, and a single frame's deltaTime is capped at 0.033.
            Time.fixedDeltaTime = 1f / 50f;
            Time.maximumDeltaTime = 0.033f;

            UserInfo.LoadAllDataFromPlayerPrefs();
            CreateCursorSkin();
        }

        void SetSteamLanguage()
        {
            LocalisationConfig.Instance = LocalisationConfig;

            if (_settings.Language != string.Empty)
                LocalisationConfig.SetLanguage(_settings.Language);
            else
                SetDefalutLanguage();

            
        }

        void SetMobileLanguage()
        {
            SetDefalutLanguage();
        }


        /// <summary>
        /// Reloads settings and uses the saved language, or "english" when none is saved, then
        /// publishes this config as the shared Instance.
        /// </summary>
        void SetDefalutLanguage()
        {
            _settings.LoadSettings();
            string lang = "english";
            if (_settings.Language != string.Empty)
                lang = _settings.Language;
            LocalisationConfig.SetLanguage(lang);
            LocalisationConfig.Instance = LocalisationConfig;
        }

        IEnumerator Start()
        {
            yield return null;

            // A load error ends the wait, so the intro goes on without loaded data.
            while (!_userData.IsDataLoaded())
            {
                if (_userData.IsError())
                {
                    Debug.Log("cant load");
                    break;
                }
                yield return null;
            }

            Logo.DOFade(1f, 1f);
            Logo.gameObject.transform.DOScale(0.9f, 2f);

            yield return new WaitForSeconds(2f);

            var time = 0f;

            var asyncLoad =
                SceneManager.LoadSceneAsync(SceneConstsName.MainMenu, LoadSceneMode.Additive);
            // step starts above 0.8, so the first loading frame already shows icon 0. After that,
            // one more icon appears every 0.8 s. After the last icon, index becomes -1 and all
            // icons are hidden before the cycle restarts.
            var step = 1f;
            var index = -1;

            while (!asyncLoad.isDone)
            {
                yield return null;

                step += Time.deltaTime;
                if (step > 0.8f)
                {
                    step = 0f;
                    index++;
                    if (index >= LoadingObjects.Length)
                        index = -1;
                    ShowLoadingIndex(index);
                }

                time += Time.deltaTime;
            }

            yield return new WaitForSeconds(0.1f);

            var seq = DOTween.Sequence();
            seq.Append(DOTween.To(() => Profile.vignette.settings.intensity,
                (value) =>
                {
                    var settings = Profile.vignette.settings;
                    settings.intensity = value;
                    Profile.vignette.settings = settings;
                }, 0f, 0.5f));

            seq.Join(CanvasGroup.DOFade(0, 0.5f));

            ShowLoadingIndex(-1);

            yield return new WaitForSeconds(0.5f);

            MusicManager.Instance.PlaySound(SoundType.BackgoundMusic, 0f);

            var mainMenuScene = SceneManager.GetSceneByName(SceneConstsName.MainMenu);

            while (!mainMenuScene.IsValid())
            {
                yield return null;
            }

            // Destroy is delayed by 0.2 s, so the remaining lines still run, and the main menu
            // becomes active before the first scene is unloaded.
            Destroy(gameObject, 0.2f);
            SceneManager.SetActiveScene(mainMenuScene);

            SceneManager.UnloadSceneAsync(SceneManager.GetSceneByName(SceneConstsName.FirstScene));
            
        }

        /// <summary>
        /// Shows icons 0..index, with the newest popping from zero scale to 0.6 and settling at
        /// 0.5; a negative index hides them all. DOKill first stops any earlier tween on that icon.
        /// </summary>
        private void ShowLoadingIndex(int index)
        {
            for (int i = 0; i < LoadingObjects.Length; i++)
            {
                LoadingObjects[i].SetActive(false);
            }

            if (index < 0)
                return;

            LoadingObjects[index].transform.DOKill();
            LoadingObjects[index].transform.localScale = Vector3.zero;

            var seq = DOTween.Sequence();
            seq.Append(LoadingObjects[index].transform.DOScale(Vector3.one * 0.6f, 0.5f).SetEase(Ease.InOutSine));
            seq.Append(LoadingObjects[index].transform.DOScale(Vector3.one * 0.5f, 0.5f).SetEase(Ease.InOutSine));

            for (int i = 0; i < index + 1; i++)
            {
                LoadingObjects[i].SetActive(true);
            }
        }

        private void CreateInvitation()
        {
            _invitation = Instantiate(_invitation);
            DontDestroyOnLoad(_invitation.gameObject);
        }

        private void CreateCursorSkin()
        {
            var objCursorHandler = new GameObject("CursorHandler");

            var cursorHandler = objCursorHandler.AddComponent<CursorSkinHandler>();
            cursorHandler.SetCursors(OnIdleCursor, OnClickCursor);

            DontDestroyOnLoad(objCursorHandler);
        }
    }
}
