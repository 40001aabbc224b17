/*
 * Pause-menu actions: resume, gallery, restart, exit with confirmation, and a progress summary
 * shown in ConfirmPanel.
 */
using System.Linq;
using Saves;
using UnityEngine;

namespace UI
{
    public class MenuPanel : TabPanel
    {
        public void Resume()
        {
            Hide();
            Singleton<GameManager>.I.Resume();
        }

        public void ShowGallery()
        {
            Singleton<UIPanelManager>.I.Show<ARCardsPanel>();
        }

        public void Restart()
        {
            Hide();
            Singleton<AppManager>.I.Restart();
        }

        public void Exit()
        {
            // On confirm, saves to the cloud, then sets needStartMenu and exits inside the
            // callback passed to CloudSave; passing this panel lets Yes reshow the menu.
            Singleton<UIPanelManager>.I.Show<ConfirmPanel>().Init(AppManager.GetLangString("confirm_menu_exit"), () =>
            {
                SaveManager.CloudSave(() =>
                {
                    Singleton<AppManager>.I.needStartMenu = true;
                    Singleton<GameManager>.I.Exit();
                });
            }, this);
        }

        public void Info()
        {
            string currentInfo;

            if (Singleton<CardsManager>.I.playerCards.ContainsKey(Singleton<AppManager>.I.CurrentWorldIndex))
            {
                var cards = Singleton<CardsManager>.I.playerCards[Singleton<AppManager>.I.CurrentWorldIndex];
                // The level is owned cards plus one, capped at the card count: 2 of 5 owned gives
                // "3/5", and all 5 owned gives "5/5".
                currentInfo =
                    $"{Mathf.Clamp(cards.Count(b => b == true) + 1, 0, cards.Length)}/{cards.Length}";
            }
            else
            {
                // Without a card entry for this world, it shows level 1 out of the chest count.
                currentInfo = "1/" + Singleton<LevelManager>.I.chests.Count;
            }

            var message =
                AppManager.GetLangString("world") + ": " +
                AppManager.GetLangString(Singleton<AppManager>.I.currentLevelData.worldNameKey) + "\n" +
                AppManager.GetLangString("level") + ": " + currentInfo + "\n" +
                $"{AppManager.GetLangString("bead_collected")}: {Singleton<PlatformerSettings>.I.totalBeads}\n" +
                $"{AppManager.GetLangString("killed_enemies")}: {Singleton<PlatformerSettings>.I.totalKillEnemy}";

            // Built without a no button and with a null callback, so closing it just hides it,
            // while Yes reshows this menu.
            Singleton<UIPanelManager>.I.Show<ConfirmPanel>().Init(
                AppManager.GetLangString("progress").ToUpper(), message,
                null, this, false
            );
        }
    }
}
