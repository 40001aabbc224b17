/*
 * Base for components holding a localization key, which refresh their view through an overridable
 * UpdateView each time they are enabled.
 */
using TMPro;
using UnityEngine;

namespace Utils
{
    internal class LocalizationHelper : MonoBehaviour
    {
        public string key;

        private void OnEnable()
        {
            UpdateView();
        }

        public virtual void UpdateView()
        {
        }
    }
}
