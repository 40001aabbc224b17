/*
 * Shows one dialog text at a time: ShowText activates the entry of texts at the given index and
 * deactivates the rest, so an out-of-range index hides them all.
 */
using UnityEngine;
using UnityEngine.UI;

namespace UI
{
    public class UIDialogPanel : UIPanel
    {
        [HideInInspector]
        public int numberText;

        public void ShowText(int numText)
        {
            for (int i = 0; i < texts.Length; i++)
            {
                texts[i].SetActive(i == numText);
            }
           
        }
        public  GameObject [] texts;
    }
}
