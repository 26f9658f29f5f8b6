/*
 * On each enable, sets only the font of its Text, using the current language's text font when
 * IsText is on; the text itself is left alone.
 */
using UnityEngine;
using UnityEngine.UI;


namespace Localisation.UI
{
    [RequireComponent(typeof(Text))]
    public class LocalisationGuiOnlyFont : MonoBehaviour
    {
        public bool IsText = true;

        private void OnEnable()
        {
            Text txt = GetComponent<Text>();
            if (IsText)
            {
                txt.font = LocalisationConfig.Instance.GetTextFont();
            }
        }
    }
}
