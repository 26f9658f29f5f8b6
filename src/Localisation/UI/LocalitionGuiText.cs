/*
 * Fills its Text from the localisation config by id on each enable, and again whenever UpdateText
 * is called, such as after a language change.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Localisation.UI
{
    [RequireComponent(typeof(Text))]
    public class LocalitionGuiText : MonoBehaviour
    {
        [SerializeField]
        private string _textId;

        private Text _txt;

        private void OnEnable()
        {
            _txt = GetComponent<Text>();
            UpdateText();
        }

        public void UpdateText()
        {
            LocalisationTool.UpdateTextGUI(_textId, _txt);
        }
    }
}
