/*
 * Adds tabs to a panel: showing it activates the defaultTab entry, and SetTabActive turns on only
 * the object at the given index.
 */
using UnityEngine;

namespace UI
{
    public class TabPanel : UIPanel
    {
        public GameObject[] tabs;
        public int defaultTab;

        public void SetTabActive(int index)
        {
            // An index outside the array leaves every tab inactive.
            for (int i = 0; i < tabs.Length; i++)
            {
                tabs[i].SetActive(i == index);
            }
        }

        public override void Show()
        {
            base.Show();
            SetTabActive(defaultTab);
        }
    }
}
