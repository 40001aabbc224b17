/*
 * Mirrors a toggle's value onto two objects, showing onText when it is on and offText when it is
 * off.
 */
using UnityEngine;
using UnityEngine.UI;

namespace UI
{
    sealed class ToggleHelper : MonoBehaviour
    {
        public GameObject onText;
        public GameObject offText;
 
        public void OnValueChanged(bool flag)
        {
            onText.SetActive(flag);
            offText.SetActive(!flag);
        }
    }
}
