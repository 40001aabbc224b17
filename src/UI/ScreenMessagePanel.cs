/*
 * Panel that displays a message string; Init sets the text shown.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace UI
{
    internal class ScreenMessagePanel : UIPanel
    {
        public Text messageText;

        public void Init(string text, Action callback = null)
        {
            messageText.text = text;
        }
    }
}
