/*
 * Persists display, language, tutorial and bot difficulty options in PlayerPrefs. LoadSettings
 * fills the fields from stored keys, SaveSettings writes them back under the same keys, and
 * TutorialPased writes only the tutorial key.
 */
using UnityEngine;
using UnityEngine.Audio;

[CreateAssetMenu(fileName = "SettingsSystem", menuName = "System/SettingsSystem")]
public class SettingsSystem : ScriptableObject
{
    /// <summary>
    /// Stored tutorial values: 0 means show and 1 means skip. A missing key reads as 0, so a fresh
    /// install shows the tutorial.
    /// </summary>
    private const int TutorialNeedToShow = 0;
    private const int TutorialNeedToSkip = 1;

    [SerializeField]
    public int ScreenWidth = -1;

    [SerializeField]
    public int ScreenHeight = -1;

    [SerializeField]
    public bool FullScreen = true;

    [SerializeField]
    public string Language = string.Empty;

    [SerializeField]
    public bool NeedTotorial = true;

    [SerializeField, Tooltip("AI level 1-3")]
    public int BotAILevel = 2;

    public void LoadSettings()
    {
        FullScreen = PlayerPrefs.GetInt("FullScreen", 1) > 0;
        ScreenWidth = PlayerPrefs.GetInt("ScreenWidth", -1);
        ScreenHeight = PlayerPrefs.GetInt("ScreenHeight", -1);
        Language = PlayerPrefs.GetString("Language", string.Empty);

        NeedTotorial = PlayerPrefs.GetInt("NeedTotorial", TutorialNeedToShow) == TutorialNeedToShow;

        BotAILevel = PlayerPrefs.GetInt("BotAILevel", 2);

        // Clamps to 1..3: a stored 5 becomes 3 and a stored 0 becomes 1. SaveSettings writes the
        // field without clamping.
        if (BotAILevel > 3)
            BotAILevel = 3;

        if (BotAILevel < 1)
            BotAILevel = 1;
    }

    /// <summary>
    /// Only the stored key changes; the NeedTotorial field keeps its value until the next
    /// LoadSettings.
    /// </summary>
    public void TutorialPased()
    {
        PlayerPrefs.SetInt("NeedTotorial", TutorialNeedToSkip);
    }

    public void SaveSettings()
    {
        PlayerPrefs.SetInt("FullScreen", FullScreen ? 1 : 0);
        PlayerPrefs.SetInt("ScreenWidth", ScreenWidth);
        PlayerPrefs.SetInt("ScreenHeight", ScreenHeight);
        PlayerPrefs.SetString("Language", Language);
        PlayerPrefs.SetInt("BotAILevel", BotAILevel);

        if (NeedTotorial)
        {
            PlayerPrefs.SetInt("NeedTotorial", TutorialNeedToShow);
        }
        else
        {
            PlayerPrefs.SetInt("NeedTotorial", TutorialNeedToSkip);
        }
    }
}
