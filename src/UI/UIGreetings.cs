/*
 * Drives the greeting screen. It shows the app version and briefly pops up a tooltip. On the start
 * button or Enter, it opens the user type panel and looks up the device's IP address.
 */
using AR;
using AR.Utils;
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace UI
{
    public class UIGreetings : UIPanel
    {
        public Text versionText;
        public Transform discordTooltip;

        private void Start()
        {
            versionText.text = AppManager.GetLangString("version") + ": " + Application.version;
            
            // The tooltip starts at zero scale. After a delay of 2 it grows to full size over 0.3,
            // and after a further delay of 5 it shrinks back.
            discordTooltip.localScale = Vector3.zero;
            discordTooltip.gameObject.SetActive(true);
            
            this.Invoke(() =>
            {
                discordTooltip.DOScale(Vector3.one, 0.3f).
                    OnComplete(() =>
                    {
                        this.Invoke(() =>
                        {
                            discordTooltip.DOScale(Vector3.zero, 0.3f);
                        }, 5);
                    });
            }, 2);
        }

        void Update()
        {
            if (Input.GetKeyDown(KeyCode.Return) || Input.GetKeyDown(KeyCode.KeypadEnter))
            {
                OnStartBtn();
            }
        }

        public void OnStartBtn()
        {
            Singleton<UIPanelManager>.I.Show<UIUserTypePanel>();
            // The IP lookup runs as a coroutine on the Session singleton, so it keeps going after
            // this panel is hidden by the panel switch.
            Singleton<Session>.I.StartCoroutine(SorobanUtility.GetIP(ip =>
            {
                Singleton<Session>.I.myIP = ip;
            }));
          
        }

        public void ConfirmAndExit()
        {
            Singleton<AppManager>.I.ConfirmAndExit();
        }
        
        public void OpenDiscord()
        {
            Application.OpenURL("https://chat.example/invite");
        }
    }
}
