/*
 * Clicking the shown type indicator turns off one-string mode, returns to standard game selection
 * and hides the indicator.
 */
using UnityEngine;

public class GameTypeIndicatorItem : Clickable
{
    protected override void Clicked(Component[] components)
    {
        if (components == null || components[0] != transform)
            return;

        Singleton<DisplayController>.I.gameSettings.OneString = false;

        Singleton<GameSelection>.I.GoStandardGames();
        Singleton<GameTypeIndicator>.I.ResetIndicator();
        gameObject.SetActive(false);
    }
}
