/*
 * Fills a resolution dropdown from Screen.resolutions and applies and saves the chosen size
 * through SettingsSystem. Start keeps modes wider than 800 px whose aspect ratio lies between 1.59
 * and 16.1/9 (about 1.789). It keys each kept mode by its "W * H" text and selects the current
 * screen size if listed. ApplyResolutions finds the mode again from the dropdown's caption text,
 * so the key format must match in both places.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using Common;

public class ResolutionMenu : MonoBehaviour
{
    [SerializeField]
    private SettingsSystem _settings;
    [SerializeField]
    private Dropdown _resDropdown;
    [SerializeField]
    private Toggle _fullScreen;

    public Button ApplyBtn;
    public Canvas Canvas;

    private Dictionary<string, Resolution> _supportedResolutions = new Dictionary<string, Resolution>();

    void Start()
    {
        _fullScreen.isOn = _settings.FullScreen;

        Resolution[] resolutions = Screen.resolutions;
        const float maxAspect_w = 16.1f;
        const float maxAspect_h = 9;
        const float minAspect = 1.59f;
        // For example, 1920×1080 (1.778) and 1920×1200 (1.6) pass, while 1280×1024 (1.25) and
        // 2560×1080 (2.37) are dropped.
        const float maxAspect = maxAspect_w / maxAspect_h;
        
        List<string> optionsList = new List<string>();
        foreach (Resolution item in resolutions)
        {
            if (item.width > 800)
            {
                float aspect = (float)item.width / item.height;

                if (aspect >= minAspect && aspect <= maxAspect)
                {
                    string option = item.width.ToString()+" * "+ item.height.ToString();

                    // Screen.resolutions can list one size at several refresh rates, and only the
                    // first mode for each size is kept.
                    if (!_supportedResolutions.ContainsKey(option))
                    {
                        _supportedResolutions.Add(option, item);
                        optionsList.Add(option);
                    }
                }
            }
        }

        _resDropdown.AddOptions(optionsList);

        string current = Screen.width.ToString() + " * " + Screen.height.ToString();
        // If the current size was filtered out, the dropdown keeps its default selection.
        if (optionsList.Contains(current))
        {
            for (int i = 0; i < _resDropdown.options.Count; i++)
            {
                if(_resDropdown.options[i].text == current)
                {
                    _resDropdown.value = i;
                    _resDropdown.captionText.text = current;
                    break;
                }
            }
        }
        UpdateCanvas();

        // Setting the dropdown value above can raise its change event. Disabling Apply after a
        // short delay leaves the button off whatever those listeners did.
        Invoke("DisableApplyBtn", 0.01f);
    }

    public void ApplyResolutions()
    {
        // If the caption matches no option, the resolution isn't changed. Only the fullscreen flag
        // is saved, with width and height stored as -1.
        if (_supportedResolutions.ContainsKey(_resDropdown.captionText.text))
        {
            Resolution newResolution = _supportedResolutions[_resDropdown.captionText.text];
            Screen.SetResolution(newResolution.width, newResolution.height, _fullScreen.isOn);

            _settings.FullScreen = _fullScreen.isOn;
            _settings.ScreenWidth = newResolution.width;
            _settings.ScreenHeight = newResolution.height;

            _settings.SaveSettings();
        }
        else
        {
            _settings.FullScreen = _fullScreen.isOn;
            _settings.ScreenWidth = -1;
            _settings.ScreenHeight = -1;
            _settings.SaveSettings();
        }
        
        UpdateCanvas();

        ApplyBtn.interactable = false;        
    }

    void UpdateCanvas()
    {
        Canvas.ForceUpdateCanvases();
        _resDropdown.RefreshShownValue();
    }

    public void EnableApplyBtn()
    {
        ApplyBtn.interactable = true;
    }

    public void DisableApplyBtn()
    {
        ApplyBtn.interactable = false;
    }
}
