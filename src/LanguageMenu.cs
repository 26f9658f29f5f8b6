/*
 * Drives the language dropdown. Start fills it with the config's language names and selects the
 * active one. OnLangChange previews a newly picked language by switching the config and refreshing
 * the localized labels. ApplyLanguage or RestoreLanguage then keeps or undoes that choice.
 * _oldLanguage holds the language to go back to; it is set at start and on each apply.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class LanguageMenu : MonoBehaviour
{

    [SerializeField]
    private Dropdown   _langDropdown;

    [SerializeField]
    private Localisation.LocalisationConfig _localizationConf;
    [SerializeField]
    private Text _languageLbl;

    private string _oldLanguage;
    public SettingsSystem SettingsSystem;
    public Canvas Canvas;

	// Use this for initialization
	void Start () {
	    _oldLanguage = _localizationConf.languageName;
        List<string> langsNames = new List<string>();
        foreach (Localisation.LocalisationLanguage lang in _localizationConf.Languages)
        {
            langsNames.Add(lang.name);
        }
        
        _langDropdown.AddOptions(langsNames);

        for (int i = 0; i < _langDropdown.options.Count; i++)
        {
            // Matching is by the option's exact text, which is the language's name; if no option
            // matches, the dropdown keeps whatever value it had.
            if (_langDropdown.options[i].text == _localizationConf.languageName)
            {
                _langDropdown.value = i;
                _langDropdown.captionText.text = _localizationConf.languageName;
                break;
            }
        }
        UpdateCanvas();
    }

    public void OnLangChange()
    {
        // The caption holds the picked name. When it equals the active language nothing is
        // switched, so re-picking the same entry only refreshes the shown value.
        if (_langDropdown.captionText.text != _localizationConf.languageName)
        {
            _localizationConf.SetLanguage(_langDropdown.captionText.text);
            SettingsSystem.Language = _langDropdown.captionText.text;
            // FindObjectsOfType returns only active labels; inactive ones take the new text in
            // their OnEnable.
            Localisation.UI.LocalitionGuiText[] labels = FindObjectsOfType<Localisation.UI.LocalitionGuiText>();
            for (int i = 0; i < labels.Length; i++)
            {
                labels[i].UpdateText();
            }
        }
        _langDropdown.RefreshShownValue();
        UpdateCanvas();
    }

    public void ApplyLanguage()
    {
        // Applying saves the current language and makes it the one restored on cancel.
        _oldLanguage = SettingsSystem.Language;
        SettingsSystem.SaveSettings();
        UpdateCanvas();
    }

    public void RestoreLanguage()
    {
        // The dropdown goes back first, so its change event also brings the labels back; the
        // setting is restored and saved, so no save made during the preview keeps it.
        _langDropdown.value = _langDropdown.options.FindIndex(o => o.text == _oldLanguage);
        _localizationConf.SetLanguage(_oldLanguage);
        SettingsSystem.Language = _oldLanguage;
        SettingsSystem.SaveSettings();
        UpdateCanvas();
    }

    private void UpdateCanvas()
    {
        _langDropdown.RefreshShownValue();
        // Forcing the canvas update makes the caption and labels show the new text at once.
        Canvas.ForceUpdateCanvases();
    }
}
