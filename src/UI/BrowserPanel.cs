/*
 * Hosts a browser instance for the panel's lifetime: Show creates it under content and Hide
 * destroys it, so Init must follow Show.
 */
using UnityEngine;
using Utils;

namespace UI
{
    public class BrowserPanel : UIPanel
    {
        public Transform content;
        public BrowserHelper browserPrefab;
        private BrowserHelper _browser;

        public override void Show()
        {
            base.Show();
            _browser = Instantiate(browserPrefab, content);
        }

        public override void Hide()
        {
            base.Hide();
            Destroy(_browser.gameObject);
        }

        /// <summary>
        /// Marks the browser as needing auth; true starts the Facebook OAuth flow, and false closes
        /// the panel at once.
        /// </summary>
        public void Init(bool fb)
        {
            _browser.needAuth = true;
            if (fb)
            {
                _browser.FacebookOauth();
            }
            else
            {
                Hide();
            }
        }
    }
}
