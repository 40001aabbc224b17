/*
 * Shows the offline state with a progress bar that StartTimer fills from 0 to 1 over the given
 * timeout. It also has an exit button that stays hidden until ShowExitButton is called.
 */
using UnityEngine;
using UnityEngine.UI;

namespace UI
{
    public sealed class UIOfflinePanel : UIPanel
    {
        public Button exitBtn;
        public Image progressBar;

        private float _timeout;
        private float _timer;
        private bool _isOffline;
        private bool _showPopup;

        public void Init()
        {
            exitBtn.gameObject.SetActive(false);
        }

        public void ShowExitButton()
        {
            exitBtn.gameObject.SetActive(true); //активируем кнопку выхода
        }

        public void OnExit()
        {
            Singleton<Session>.I.Quit(); //выходим из приложения
        }

        public void Refresh(float val)
        {
            progressBar.gameObject.SetActive(true);
            progressBar.fillAmount = val;
        }

        void OnDisable()
        {
            // Disabling resets the offline and popup flags and hides the bar, so the next
            // StartTimer begins from a clean state.
            _showPopup = false;
            progressBar.gameObject.SetActive(false);
            if (_isOffline)
                _isOffline = false;
        }

        internal void StartTimer(float timeout)
        {
            _isOffline = true;
            if (!_showPopup)
                _showPopup = true;
            progressBar.gameObject.SetActive(true);
            _timeout = timeout;
            _timer = 0;
            Refresh(0);
        }

        void Update()
        {
            // The timer advances by the fraction of the timeout passed this frame. With timeout
            // 10, five seconds give 0.5, and Lerp holds the fill at 1 once the timer passes 1.
            _timer += Time.deltaTime / _timeout;
            progressBar.fillAmount = Mathf.Lerp(0, 1, _timer);
        }
    }
}
