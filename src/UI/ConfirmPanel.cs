/*
 * Reusable yes/no dialog: Init sets the title, message, an optional callback panel and the confirm
 * and decline actions, and Yes, No or Hide close it. The confirm action is cleared after it runs,
 * so it fires at most once per Init.
 */
using System;
using Saves;
using UnityEngine;
using UnityEngine.UI;

namespace UI
{
    internal class ConfirmPanel : UIPanel
    {
        public Text messageText;
        public Text titleText;
        public GameObject noButtonGameObject;
        private Action _callback;
        private Action _noCallback;
        private UIPanel _callbackPanel;

        private bool _noButton;

        public void Init(string text, Action callback, UIPanel callbackPanel, bool noButton = true, Action noCallback = null)
        {
            // Uses the localized "confirm" string as the title.
            Init(AppManager.GetLangString("confirm"), text, callback, callbackPanel, noButton, noCallback);
        }
        public void Init(string title, string text, Action callback, UIPanel callbackPanel, bool noButton = true, Action noCallback = null)
        {
            _noButton = noButton;


            noButtonGameObject.SetActive(noButton);
            _callback = callback;
            _noCallback = noCallback;
            _callbackPanel = callbackPanel;
            titleText.text = title;
            messageText.text = text;
        }

        public void Yes()
        {
            // Calls base.Hide rather than the override, so the callback is not invoked a second
            // time through Hide when there is no no button.
            base.Hide();

            ShowCallbackPanel();
            CallbackInvoke();
        }

        /// <summary>
        /// No never invokes the callback while the no button is present, only the decline action
        /// given with it. Hide only invokes the callback when the panel was built without a no button.
        /// </summary>
        public void No()
        {
            ShowCallbackPanel();

            Hide();
            _noCallback?.Invoke();
        }

        private void CallbackInvoke()
        {
            _callback?.Invoke();
            // Cleared so a later Hide or Yes with the same setup does nothing.
            _callback = null;
        }

        private void ShowCallbackPanel()
        {
            if (_callbackPanel != null)
                _callbackPanel.Show();
        }

        public override void Hide()
        {
            base.Hide();
            // Without a no button, closing the dialog counts as confirming.
            if (!_noButton)
            {
                CallbackInvoke();
            }
        }
    }
}
