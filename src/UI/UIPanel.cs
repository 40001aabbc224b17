/*
 * Base class for every panel. Show and Hide switch the object on and off and apply whatever side
 * effects its flags select: pausing the shared Timer, raising the panel above its siblings, hiding
 * it after autoHideTimer, and showing or hiding the cursor.
 */
using UnityEngine;
using AR.Utils;

namespace UI
{
    public class UIPanel : MonoBehaviour
    {
        public bool autoHide = false;
        public float autoHideTimer = 0f;
        [System.NonSerialized]
        public bool closes = false;
        public bool hideOthers = true;
        public bool showCursor = true;
        public bool hideCursor = true;
        public bool staysOpen = false;
        public bool pauseTimer;
        public bool topMost;
        public static bool showCursorinEditor;

        private void Awake()
        {
        }

        public virtual void Hide()
        {
            closes = false;
            gameObject.SetActive(false);
            StopAllCoroutines();
            if (pauseTimer)
                Singleton<Timer>.I.SetPause(false);
            // The cursor is hidden on close only when the panel both shows it on open and is set
            // to hide it again.
            if (showCursor && hideCursor)
                ShowCursor(false);
        }

        public virtual void Show()
        {
            gameObject.SetActive(true);
            if (autoHide)
                MonoBehaviorEx.Invoke(this, () => Hide(), autoHideTimer);
            if (pauseTimer)
                Singleton<Timer>.I.SetPause(true);
            if (topMost)
                transform.SetAsLastSibling();
            if (showCursor)
                ShowCursor(true);
        }

        public virtual void ShowCursor(bool flag)
        {
            // When the static showCursorinEditor is set, cursor state is left alone. Otherwise a
            // visible cursor is unlocked and a hidden one is locked.
            if (!showCursorinEditor)
            {
                AppManager.SetCursorVisible(flag);
                
                if(flag)
                    AppManager.SetCursorLock(CursorLockMode.None);
                else
                    AppManager.SetCursorLock(CursorLockMode.Locked);
            }
        }

    }
}
