/*
 * Uses a ToggleGroup as a number picker, where each toggle's child Text holds an integer.
 */
using System;
using System.Linq;
using UnityEngine.UI;
namespace AR.Utils
{
    static class UiEx
    {
        public static int GetActiveInt(this ToggleGroup toggleGroup)
        {
            return GetActiveToggle(toggleGroup).GetToggleInt();
        }
        
        public static Toggle GetActiveToggle(this ToggleGroup toggleGroup)
        {
            // Inactive toggles are searched too, and null is returned when none is on.
            return toggleGroup.GetComponentsInChildren<Toggle>(true).FirstOrDefault(toggle => toggle.isOn);
        }

        public static int GetToggleInt(this Toggle toggle)
        {
            // Convert.ToInt32 throws FormatException for a label that is not a number.
            return Convert.ToInt32(toggle.GetComponentInChildren<Text>(true).text);
        }

        public static void SetActiveInt(this ToggleGroup toggleGroup, int number)
        {
            foreach (var toggle in toggleGroup.GetComponentsInChildren<Toggle>(true))
                toggle.isOn = toggle.GetToggleInt() == number;
        }
    }
}
