/*
 * Holds localisation data as a ScriptableObject asset: a list of languages, each with its text
 * entries and two fonts, plus the selected language. SetLanguage picks the active language by
 * name. GetText looks up an entry by id in that language and returns its string with the matching
 * font. The static Instance is what the UI label scripts read from.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Localisation
{
    [CreateAssetMenu(fileName = "LocalisationConfig", menuName = "System/LocalisationConfig", order = 1)]
    public class LocalisationConfig : ScriptableObject
    {
        public List<LocalisationLanguage> Languages;

        public static LocalisationConfig Instance;
        [SerializeField]
        private LocalisationLanguage _currentLanguage;

        public string languageName;

        public void SetLanguage(string language)
        {
            for (int i = 0; i < Languages.Count; i++)
            {
                if (Languages[i].name == language)
                {
                    _currentLanguage = Languages[i];
                    languageName = _currentLanguage.name;
                    return;
                }
            }

            // An unknown name falls back to "english". If that name is also absent, the recursion
            // stops here and the current language stays as it was.
            if (language != "english")
            {
                SetLanguage("english");
            }
        }
        
        public Font GetButtonFont()
        {
            return _currentLanguage.ButtonFont;
        }
        
        public Font GetTextFont()
        {
            return _currentLanguage.TextFont;
        }

        public string GetText(string id, out Font font)
        {
            // This is a linear search by id; when ids repeat, the first matching entry wins.
            for (int i = 0; i < _currentLanguage.Texts.Count; i++)
            {
                LocatisationText txt = _currentLanguage.Texts[i];
                if (txt.Id == id)
                {
                    font = txt.GetFont(_currentLanguage.ButtonFont, _currentLanguage.TextFont);
                    return txt.Text;
                }
            }

            // A missing id returns an empty string with the button font, and UpdateTextGUI then
            // leaves the label as it is.
            Debug.Log("Not found ID: " + id);
            font = _currentLanguage.ButtonFont;
            return string.Empty;
        }

        /// <summary>
        /// Reapplies languageName from the inspector, so editing that field and running this menu
        /// entry switches the active language.
        /// </summary>
        [ContextMenu("ChangeOther language")]
        public void UpdateLanguage()
        {
            SetLanguage(languageName);
        }

        [ContextMenu("Save dirty")]
        public void SaveConfig()
        {
        }
    }
    [Serializable]
    public class LocalisationLanguage
    {
        public string name;
        public List<LocatisationText> Texts;
        public Font ButtonFont;
        public Font TextFont;

        public LocalisationLanguage()
        {
        }

        public LocalisationLanguage(string name)
        {
            this.name = name;
            Texts = new List<LocatisationText>();
        }
    }
    [Serializable]
    public class LocatisationText
    {
        public string name;
        public string Id;
        public string Text;
        public TextFontType TextType;

        /// <summary>
        /// Entries typed as buttons get the button font; every other type gets the text font.
        /// </summary>
        public Font GetFont(Font buttonFont, Font textFont)
        {
            if (TextType == TextFontType.buttons)
            {
                return buttonFont;
            }
            return textFont;
        }
    }
}
