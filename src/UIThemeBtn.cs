/*
 * Holds a theme button's id, passes it to the theme manager on click, and orders buttons by
 * ascending id.
 */
using UnityEngine;

public class UIThemeBtn : MonoBehaviour, System.IComparable<UIThemeBtn>
{
    public ThemeType themeType;
    public int id;

    public void OnClick()
    {
        UIThemesManager.I.OnThemeChoosen(id);
    }

    public int CompareTo(UIThemeBtn other)
    {
        if (id > other.id)
            return 1;
        if (id < other.id)
            return -1;
        return 0;
    }
}
