/*
 * Runs the main menu. On each show it loads the local save, fills in the player's name, asks the
 * server whether play is allowed today and refreshes downloadable assets. The server's answer
 * arrives in AccessCYNOTIACallback, which sets AppManager.timerEnd, the daily target time and
 * _blockFromServer. Play reads those values to choose between loading the game and showing a
 * blocking dialog. LoadGame then either reopens the menu on its first tab so a level can be
 * picked, or hands off to FirebaseHelper.OnLogin.
 */
using System;
using System.Globalization;
using Api;
using Types = Api.Types;
using Saves;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Utils;
using Object = UnityEngine.Object;

namespace UI
{
    sealed class StartMenu : TabPanel
    {
        /// <summary>
        /// Static, so it keeps its value across menu instances. It is set true once an access
        /// answer has been handled, whether that answer allowed play or not.
        /// </summary>
        public static bool isCheck;
        public Text nickname;
        public Image playButtonImage, worldsButtonImage, misssionButtonImage;
        public Button playButton, worldsButton, misssionButton;
        public Sprite buttonEnabled, buttonDisabled;

        /// <summary>
        /// True when the last access answer was null or refused. Play then picks the block_new_game
        /// text for signed-in users.
        /// </summary>
        private bool _blockFromServer;

        public override void Show()
        {
            base.Show();
            // Cleared so a level chosen earlier doesn't carry over; LoadGame treats a null config
            // as no level picked yet.
            Singleton<FirebaseHelper>.I.currentLevelConfig = null;
            // Settings and cards are applied only when InitSaveFile reports success.
            if (SaveManager.InitSaveFile())
            {
                SaveManager.currentSave.ApplySettings();
                SaveManager.currentSave.ApplyCards();
            }
            if (Singleton<FirebaseHelper>.I.mode == FirebaseHelper.UserMode.Exist)
                nickname.text = Singleton<FirebaseHelper>.I.DisplayName ?? "";
            else
                nickname.text = "";

            // UpdateGameAccess reads timerEnd as it stands now; AccessCYNOTIACallback sets the sprite
            // again once a status arrives.
            CheckGameAccess();
            UpdateGameAccess();
            // Assets are refreshed only when both hashes are known. The loading panel stays up
            // until UpdateAll calls back, whatever its result flag.
            if (!string.IsNullOrEmpty(AppManager.LocalizationHash) && !string.IsNullOrEmpty(AppManager.LevelHash))
            {
                Singleton<UIPanelManager>.I.Show<UILoadingPanel>();
                AssetsHelper.UpdateAll((bool b) =>
                {
                    Singleton<UIPanelManager>.I.Hide<UILoadingPanel>();
                });
            }
            else
            {
                Singleton<UIPanelManager>.I.Hide<UILoadingPanel>();
            }
        }

        /// <summary>
        /// Guests send no request, so for them timerEnd keeps whatever value it already had.
        /// Signed-in users on the old API also refresh the topic ids before asking for access.
        /// </summary>
        public void CheckGameAccess()
        {
            if (Singleton<FirebaseHelper>.I.mode == FirebaseHelper.UserMode.Exist 
                && Session.IsOldApi )
            {
                Singleton<Session>.I.UpdateMaxTopicIds();
            }
            if (Singleton<FirebaseHelper>.I.mode == FirebaseHelper.UserMode.Exist)
            {
                if (Session.IsOldApi)
                    Singleton<Session>.I.RequestAccessCYNOTIA(AccessCYNOTIACallback);
                else
                    HomeworkApi.GetCynotiaAccess(AccessCYNOTIACallback);
            }
        }

        public void OnPlay()
        {
            // A save that has never entered a world gets the first level preset, so LoadGame goes
            // straight to OnLogin instead of reopening the level list.
            if (SaveManager.currentSave.lastWorldIndex == 0)
            {
                Singleton<FirebaseHelper>.I.currentLevelConfig = Singleton<AppManager>.I.GetFirstLevel();
            }
            Play();
        }
        public void Play()
        {
            // Graduates are never blocked, even once the daily time is used up.
            if (Singleton<AppManager>.I.timerEnd && !Singleton<AppManager>.I.IsGraduate)
            {
                string block_game = Singleton<FirebaseHelper>.I.mode == FirebaseHelper.UserMode.Exist
                    ? AppManager.GetLangString("block_game")
                    : AppManager.GetLangString("block_game_guest");
                // Signed-in users refused by the server see block_new_game instead of block_game,
                // and guests always get block_game_guest. The chosen text is formatted with the
                // save's targetTime as its first argument.
                if (Singleton<FirebaseHelper>.I.mode == FirebaseHelper.UserMode.Exist && _blockFromServer)
                {
                    block_game = AppManager.GetLangString("block_new_game");
                }
                Singleton<UIPanelManager>.I.Show<ConfirmPanel>()
                    .Init(
                        string.Format(
                            block_game,
                            SaveManager.currentSave.targetTime
                            ), () =>
                        {
                            // Only super users get past the block. Everyone else is sent back to
                            // the menu by running Show again, which also repeats the access check.
                            if (!TestHelper.IsSuperUser)
                            {
                                Show();
                                return;
                            }
                            LoadGame();
                        }, null, false);
            }
            else
            {
                LoadGame();
            }
        }

        public void LoadGame()
        {
            // With progress saved but no level chosen, the menu stays open on tab 0 and
            // AllLevelsPanel.autoRun is set. base.Show skips this class's save reload and access
            // request. TabPanel.Show selects defaultTab first, and SetTabActive(0) then overrides
            // it.
            if (SaveManager.currentSave.lastWorldIndex > 0 && Singleton<FirebaseHelper>.I.currentLevelConfig == null)
            {
                base.Show();
                SetTabActive(0);
                AllLevelsPanel.autoRun = true;
                return;
            }
            Hide();
            Singleton<FirebaseHelper>.I.OnLogin();
        }

        public void Settings()
        {
            Hide();
            Singleton<UIPanelManager>.I.Show<UI.SettingsPanel>();
        }

        public void Mission()
        {
            Hide();
            Singleton<UIPanelManager>.I.Show<MissionPanel>();
        }

        public void Gallery()
        {
            Hide();
            Singleton<UIPanelManager>.I.Show<ARCardsPanel>();
        }

        public void Exit()
        {
            // Logout runs only after the cloud save reports back, so progress is uploaded before
            // the session ends.
            SaveManager.CloudSave(() =>
            {
                Singleton<AppManager>.I.Logout();
            });
        }
        private void UpdateGameAccess()
        {
            playButtonImage.sprite = Singleton<AppManager>.I.timerEnd ? buttonDisabled : buttonEnabled;
        }

        private void AccessCYNOTIACallback(Types.AccessStatus status)
        {
            Singleton<UIPanelManager>.I.Hide<UILoadingPanel>();
            if (status != null && status.status)
            {
                // Today's date is kept in the save as an invariant string. When it differs from
                // the stored one, a new day has begun and the played time is reset to zero.
                string date = DateTime.Today.ToString(CultureInfo.InvariantCulture);
                if (SaveManager.currentSave.today != date)
                {
                    SaveManager.currentSave.today = date;
                    SaveManager.currentSave.gameTime = 0;
                }
            
                // Play is blocked once gameTime reaches status.time times 60. With time 20 the
                // limit is 1200, so 1199 still allows play and 1200 sets timerEnd.
                Singleton<AppManager>.I.timerEnd = SaveManager.currentSave.gameTime >= status.time * 60;
                AppManager.gameTopic = status.game_topic;
                SaveManager.currentSave.targetTime = status.time;
                
                _blockFromServer = false;
            }
            else
            {
                // A missing or refused status blocks play and marks the block as coming from the
                // server.
                Singleton<AppManager>.I.timerEnd = true;
                _blockFromServer = true;
            }
            UpdateGameAccess();
            isCheck = true;
        }
    }
}
