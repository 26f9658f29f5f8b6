/*
 * Runs a settings screen for bot difficulty, the tutorial flag, sound and music volume, and the
 * avatar skin. Awake loads SettingsSystem and places the sliders from SoundConfig. Start hooks the
 * slider listeners, pushes stored volumes into the mixers, shows the current skin, hides
 * ExitButton and syncs the difficulty toggles. Slider moves write straight to the mixer and
 * SoundConfig. The skin buttons step UserInfo.SkinID through _animationConfig's entries with
 * wrap-around and save it to PlayerPrefs.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityEngine.Audio;
using Animations.Spine;
using Spine.Unity;

public class SettingsMenu : MonoBehaviour
{
    public SettingsSystem m_settings;

    public AudioMixerGroup m_soundMixer;
    public AudioMixerGroup m_musicMixer;

    public Toggle m_soundToggle;
    public Toggle m_MusicToggle;

    public Toggle _botToggleEasy;
    public Toggle _botToggleNormal;
    public Toggle _botToggleHard;

    public Image TutorialOn;
    public Image TutorialOff;

    public GameObject ExitButton;

    #region UiDeb
    /// <summary>
    /// Forwards to the static UiDebug.IS_DEBUG, so every instance reads and writes one shared flag.
    /// </summary>
    public bool IsDebug
    {
        set { UiDebug.IS_DEBUG = value; }
        get { return UiDebug.IS_DEBUG; }
    }
    #endregion

    [Header("Avatar")]
    [SerializeField]
    SkeletonGraphic _eyes;

    [SerializeField]
    Animations.Spine.SpineAnimationConfig _animationConfig;

    [SerializeField]
    SoundConfig _soundConfig;
   
    [SerializeField]
    Slider _soundSlider;
    [SerializeField]
    Slider _musicSlider;

    void Awake()
    {
        m_settings.LoadSettings();

        if(_soundSlider != null)
        {
            _soundSlider.value = _soundConfig.SfxVolumeOn;
        }
        // Unity's object-to-bool test, which is false for a missing or destroyed slider, like the
        // null check above.
        if(_musicSlider)
        {
            _musicSlider.value = _soundConfig.MusicVolumeOn;
        }
    }

    void Start()
    {
        // Each call also adds a slider listener, removing it first, so SetMusic and SetSound calling
        // these again leave one listener each.
        ApplayMusic();
        ApplaySound();

        if (_eyes != null)
            SetCurrentSkin();

        if(ExitButton != null)
        {
            ExitButton.SetActive(false);
        }

        // Levels are 1 easy, 2 normal, 3 hard; any other stored value falls back to normal. The
        // level's toggle is switched on first, since each handler returns while its toggle is off.
        switch (m_settings.BotAILevel)
        {
            case 1:
                _botToggleEasy.isOn = true;
                SetEasyBot();
                break;
            case 3:
                _botToggleHard.isOn = true;
                SetHardBot();
                break;
            default:
                _botToggleNormal.isOn = true;
                SetNormalBot();
                break;
        }

        // SetTutorial flips NeedTotorial on each call. Two calls leave the loaded value unchanged,
        // while the matching image is shown and the setting is saved.
        SetTutorial();
        SetTutorial();
    }

    public void SetEasyBot()
    {
        if (_botToggleEasy == null)
            return;

        if (!_botToggleEasy.isOn)
            return;

        // Each level handler saves its level, turns the other two toggles off and makes its own
        // toggle non-interactable. This way the selected level cannot be clicked off.
        m_settings.BotAILevel = 1;
        m_settings.SaveSettings();

        _botToggleNormal.isOn = false;
        _botToggleHard.isOn = false;

        _botToggleEasy.interactable = false;
        _botToggleNormal.interactable = true;
        _botToggleHard.interactable = true;
    }

    public void SetNormalBot()
    {
        if (_botToggleNormal == null)
            return;

        if (!_botToggleNormal.isOn)
            return;

        m_settings.BotAILevel = 2;
        m_settings.SaveSettings();

        _botToggleEasy.isOn = false;
        _botToggleHard.isOn = false;

        _botToggleEasy.interactable = true;
        _botToggleNormal.interactable = false;
        _botToggleHard.interactable = true;
    }

    public void SetHardBot()
    {
        if (_botToggleHard == null)
            return;

        if (!_botToggleHard.isOn)
            return;

        m_settings.BotAILevel = 3;
        m_settings.SaveSettings();

        _botToggleEasy.isOn = false;
        _botToggleNormal.isOn = false;

        _botToggleEasy.interactable = true;
        _botToggleNormal.interactable = true;
        _botToggleHard.interactable = false;
    }


    public void SetTutorial()
    {
        if (TutorialOn == null)
            return;

        if (!m_settings.NeedTotorial)
        {
            m_settings.NeedTotorial = true;

            TutorialOn.gameObject.SetActive(true);
            TutorialOff.gameObject.SetActive(false);
        }
        else
        {
            m_settings.NeedTotorial = false;

            TutorialOn.gameObject.SetActive(false);
            TutorialOff.gameObject.SetActive(true);
        }

        m_settings.SaveSettings();
    }

    public void SetSound()
    {
        m_settings.SaveSettings();
        ApplaySound();
    }

    public void LoadAchievementScene()
    {
        SceneManager.LoadScene(Common.SceneConstsName.AchievememntTest);
    }

    public void SetMusic()
    {
        m_settings.SaveSettings();
        ApplayMusic();
    }

    void ApplayMusic()
    {
        if(_musicSlider != null)
        {
            _musicSlider.onValueChanged.RemoveListener(OnChangeMusicVolume);
            _musicSlider.onValueChanged.AddListener(OnChangeMusicVolume);
        }

        // The listener is hooked even when the mixer or config is missing. Only the mixer write is
        // skipped.
        if (m_musicMixer == null || m_musicMixer.audioMixer == null || _soundConfig == null)
            return;


        // "MusVol" and "SfxVol" are exposed mixer parameter names, so they must match the
        // AudioMixer asset.
        m_musicMixer.audioMixer.SetFloat("MusVol", _soundConfig.MusicVolumeOn);
    }

    void ApplaySound()
    {
        if (_soundSlider != null)
        {
            _soundSlider.onValueChanged.RemoveListener(OnChangeSoundVolume);
            _soundSlider.onValueChanged.AddListener(OnChangeSoundVolume);
        }

        if (m_soundMixer == null || m_soundMixer.audioMixer == null || _soundConfig == null)
            return;

        m_soundMixer.audioMixer.SetFloat("SfxVol", _soundConfig.SfxVolumeOn);        
    }

    private void OnDestroy()
    {
        if (_soundSlider != null)
        {
            // Clears the runtime listeners added by ApplaySound and ApplayMusic.
            _soundSlider.onValueChanged.RemoveAllListeners();
        }
        if (_musicSlider != null)
        {
            _musicSlider.onValueChanged.RemoveAllListeners();
        }
    }

    public void OnChangeMusicVolume(float value)
    {
        m_soundMixer.audioMixer.SetFloat("MusVol", value);
        // The value is stored on _soundConfig, which Awake reads back to place the slider.
        _soundConfig.MusicVolumeOn = value;
    }

    public void OnChangeSoundVolume(float value)
    {
        m_soundMixer.audioMixer.SetFloat("SfxVol", value);
        _soundConfig.SfxVolumeOn = value;        
    }

    public void NextAvatarSkin()
    {
        UserInfo.SkinID++;

        // Wraps forward: with 4 skins, SkinID 3 becomes 4 and then 0.
        if (UserInfo.SkinID >= _animationConfig.SpineAnimationSettings.Count)
            UserInfo.SkinID = 0;

        UserInfo.SaveDataInPlayerPrefs();

        SetCurrentSkin();
    }

    void SetCurrentSkin()
    {
        // Indexes by UserInfo.SkinID, so the stored ID must be below SpineAnimationSettings.Count.
        string skinName = _animationConfig.SpineAnimationSettings[UserInfo.SkinID].Eyes.AnimationSkinName;
        string anim = _animationConfig.SpineAnimationSettings[UserInfo.SkinID].Eyes.States.Idle;

        // startingAnimation is set as well as the live state, so a reinitialised graphic also
        // starts on the idle animation.
        _eyes.startingAnimation = anim;
        _eyes.AnimationState.SetAnimation(0, anim, true);

        _eyes.Skeleton.SetSkin(skinName);
        // After SetSkin, the slots are reset to the setup pose so the new skin's attachments are
        // shown.
        _eyes.Skeleton.SetSlotsToSetupPose();
    }

    public void PreviousAvatarSkin()
    {
        UserInfo.SkinID--;

        // Wraps backward: from 0 to the last entry, Count - 1.
        if (UserInfo.SkinID < 0)
            UserInfo.SkinID = _animationConfig.SpineAnimationSettings.Count - 1;

        UserInfo.SaveDataInPlayerPrefs();

        SetCurrentSkin();
    }

    public void PlayPressButtonSound()
    {
        MusicManager.Instance.PlaySound(SoundType.ButtonClickMain, 0f);
    }
}
