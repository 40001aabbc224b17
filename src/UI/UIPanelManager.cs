/*
 * Keeps one panel per type and switches between them. Init collects every UIPanel that is a direct
 * child of the first Canvas below this object, keyed by its runtime type. It hides them without
 * running Hide, then shows the defaultPanels. Show hides the other open panels unless the panel
 * opts out. Start picks the first panel to open in a scene whose name contains start, based on
 * flags on AppManager. Init runs on Awake and again from Show<T> and GetPanel<T>, doing nothing
 * once the dictionary is built.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace UI
{
    sealed class UIPanelManager : Singleton<UIPanelManager>
    {
        public UIPanel[] defaultPanels;
        private Dictionary<System.Type, UIPanel> _panels;

        /// <summary>
        /// Hide&lt;T&gt;, CheckPanel, Toggle and SetActive index the dictionary directly, so a type
        /// with no registered panel throws there, while Show&lt;T&gt; returns null instead.
        /// </summary>
        public void Hide<T>()
        {
            Hide(_panels[typeof(T)]);
        }

        public void Hide(UIPanel panel)
        {
            panel.Hide();
        }

        public T Show<T>() where T : UIPanel
        {
            Init();
            if (!_panels.ContainsKey(typeof(T)))
            {
                return null;
            }
            return (T)Show(_panels[typeof(T)]);
        }

        public void HideAll(bool hideInvoke = true)
        {
            // Panels marked staysOpen and those already inactive are skipped. With hideInvoke
            // false the objects are only deactivated, so their Hide side effects on cursor and
            // Timer don't run.
            var panels = _panels
                .Where(p => !p.Value.staysOpen)
                .Where(p => p.Value.gameObject.activeSelf);

            foreach (var panel in panels)
            {
                if (hideInvoke)
                    panel.Value.Hide();
                else
                    panel.Value.gameObject.SetActive(false);
            }
        }

        public UIPanel Show(UIPanel panel)
        {
            // If the panel is already open it is hidden along with the others, then shown again.
            if (panel.hideOthers)
            {
                HideAll(true);
            }

            panel.Show();
            return panel;
        }

        public void ShowPanel(UIPanel panel)
        {
            Show(panel);
        }

        private void Awake()
        {
            Init();
        }

        private void Init()
        {
            if (_panels != null)
            {
                return;
            }
            var canvas = GetComponentInChildren<Canvas>();
            // ToDictionary throws if two direct children share a type, so each panel type may
            // appear only once.
            _panels = GetComponentsInChildren<UIPanel>(true)
                .Where((panel, i) => panel.transform.parent == canvas.transform)
                .ToDictionary(panel => panel.GetType());

            HideAll(false);

            // Default panels are shown directly rather than through Show(panel), so they don't
            // hide one another.
            foreach (var panel in defaultPanels)
            {
                panel.Show();
            }
        }

        public bool CheckPanel<T>()
        {
            return _panels[typeof(T)].gameObject.activeSelf;
        }

        public void Toggle<T>()
        {
            var panel = _panels[typeof(T)];
            if (!panel.gameObject.activeSelf)
            {
                panel.Show();
            }
            else
            {
                panel.Hide();
            }
        }

        public void ResetLanguage()
        {
            AppManager.ResetTextLanguage();
        }

        public T SetActive<T>(bool flag) where T : UIPanel
        {
            var panel = _panels[typeof(T)];
            if (flag)
            {
                panel.Show();
            }
            else
            {
                panel.Hide();
            }
            return (T)panel;
        }

        public T GetPanel<T>() where T : UIPanel
        {
            Init();
            return (T)_panels[typeof(T)];
        }

        private void Start()
        {
            var currentScene = SceneManager.GetActiveScene();
            if (currentScene.name.Contains("start"))
            {
                Session.needProfileSelect = false;
                // Each one-shot flag is cleared once it has been used. The tab is set after Show,
                // overriding the defaultTab that TabPanel.Show selected.
                if (AppManager.openAllWorldsMenu)
                {
                    AppManager.openAllWorldsMenu = false;
                    Show<StartMenu>().SetTabActive(0);
                }
                else if (Singleton<AppManager>.I.timerEnd && !Singleton<AppManager>.I.needStartMenu)
                {
                    Show<ARCardsPanel>();
                }
                else if (Singleton<AppManager>.I.needStartMenu)
                {
                    Singleton<AppManager>.I.needStartMenu = false;
                    Show<StartMenu>().SetTabActive(1);
                }
            }

        }
    }
}
