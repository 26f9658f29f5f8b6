/*
 * Applies a localized string and its font to a UI Text; an id that isn't found leaves the label
 * unchanged.
 */
using UnityEngine;
using UnityEngine.UI;

public static class LocalisationTool
{
    public static void UpdateTextGUI(string id, Text txt)
    {
        Font font;
        string text = Localisation.LocalisationConfig.Instance.GetText(id, out font);
        if (text != string.Empty)
        {
            txt.text = text;
            txt.font = font;
        }
    }
}
