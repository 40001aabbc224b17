/*
 * Builds the level carousel from the game config, or skips it and loads the last played level when
 * autoRun is set. OnEnable clears autoRun, shows the loading panel and requests the config.
 * UpdateView then prepends the first level, clamps the saved world index and fills the scroll snap
 * with one view per level, plus a trailing view given a null level.
 */
using Utils;
using UnityEngine;
using UnityEngine.UI.Extensions;
using Levels;
using Saves;
using Game;
using UnityEngine.SceneManagement;

namespace UI
{
    public class AllLevelsPanel : UIPanel
    {
        public LevelItemView levelItemPrefab;
        public HorizontalScrollSnap horizontalScrollSnap;
        public Transform content;
        [System.NonSerialized]
        public static bool autoRun;
        private void UpdateView(GameLevelConfig config)
        {
            // Inserting the first level shifts every config entry up by one, so saved world
            // indices count it as entry 0.
            config.levelConfigs.Insert(0, Singleton<AppManager>.I.GetFirstLevel());
            #region new save 

            if (SaveManager.currentSave.lastWorldIndex >= config.levelConfigs.Count)
            {
                // Clamp example: with 4 levels, a saved index of 9 becomes 3.
                SaveManager.currentSave.lastWorldIndex = config.levelConfigs.Count - 1;
            }

            #endregion
            // OnEnable sets autoRun to false before requesting the config, so in that flow this
            // branch runs only if autoRun is set again before the callback.
            if (autoRun && SaveManager.currentSave.lastWorldIndex < config.levelConfigs.Count)
            {
                Singleton<FirebaseHelper>.I.LoadCloudLevel(config.levelConfigs[SaveManager.currentSave.lastWorldIndex], autoRun);
                return;
            }
            else
            {
                Singleton<UIPanelManager>.I.Hide<UILoadingPanel>();
                content.DestroyChild();
                // Runs one extra pass; the last view gets a null level and an index equal to the
                // level count.
                for (int i = 0; i < config?.levelConfigs.Count + 1; i++)
                {
                    LevelConfig lvl = config.levelConfigs.Count > i ? config.levelConfigs[i] : null;
                    if (lvl != null) lvl.index = i;
                    LevelItemView view = Instantiate(levelItemPrefab, content);
                    view.UpdateView(lvl, i);
                    horizontalScrollSnap.AddChild(view.gameObject);
                }
            }
            ShowCursor(true);
        }

        public void OnEnable()
        {
            autoRun = false;
            Singleton<UIPanelManager>.I.Show<UILoadingPanel>();
            Singleton<AppManager>.I.UpdateGameGonfig(UpdateView);
            ShowCursor(true);
        }
    }
}
