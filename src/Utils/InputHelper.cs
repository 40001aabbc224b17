/*
 * Polls SimpleInput buttons each frame and routes them to UI panels and game objects.
 */
using UI;
using UnityEngine;

namespace Utils
{
    internal class InputHelper : MonoBehaviour
    {
        private void Update()
        {
            if (SimpleInput.GetButtonDown("Menu"))
            {
                // Menu opens the menu through GamePanel when no MenuPanel is open, and otherwise
                // resumes from it.
                if (!Singleton<UIPanelManager>.I.CheckPanel<MenuPanel>())
                {
                    Singleton<UIPanelManager>.I.GetPanel<GamePanel>().ShowMenu();
                }
                else
                {
                    Singleton<UIPanelManager>.I.GetPanel<MenuPanel>().Resume();
                }
            }

            if (SimpleInput.GetButtonDown("Debug"))
                Singleton<UIPanelManager>.I.Toggle<DebugPanel>();


            // Menu and Debug work while time is stopped; Map, shooting and potion are ignored
            // then.
            if (Time.timeScale == 0) return;
            if (SimpleInput.GetButtonDown("Map"))
                Singleton<UIPanelManager>.I.Toggle<MapPanel>();


            // Shooting needs the cursor to be locked.
            if (SimpleInput.GetButtonDown("Fire1") && Cursor.lockState == CursorLockMode.Locked)
            {
                Singleton<GameManager>.I.player.Shoot();
            }


            if (SimpleInput.GetButtonDown("Potion") && Singleton<GameManager>.I.scaleGrandPa.havePotion)
            {
                Singleton<GameManager>.I.scaleGrandPa.ScaleTween();
            }
        }
    }
}
