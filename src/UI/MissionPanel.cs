/*
 * Shows the localized mission text of the first level entry whenever the panel opens.
 */
using Platformer;
using UnityEngine;
using UnityEngine.UI;

namespace UI
{
    internal class MissionPanel : UIPanel
    {
        public Text text;

        public override void Show()
        {
            base.Show();
            text.text = AppManager.GetLangString(Singleton<AppManager>.I.LevelsData.levels[0].mission);
        }
    }
}
