/*
 * Sets the required TextMeshProUGUI's text to the language string for key on each UpdateView.
 */
using TMPro;
using UnityEngine;

namespace Utils.Localization
{
    [RequireComponent(typeof(TextMeshProUGUI))]
    class TextMeshProUGUILocalization : LocalizationHelper
    {
        public override void UpdateView()
        {
            GetComponent<TextMeshProUGUI>().text = AppManager.GetLangString(key);
        }
    }
}
