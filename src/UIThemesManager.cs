using System.Linq;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The themes screen of the addition and subtraction settings: a UIThemeBtn per theme, the random
/// numbers, one string and glyphs buttons, and the theme's additional options. Choices are written
/// to GameSettings, which calls back here to redraw the buttons.
/// </summary>
public class UIThemesManager : Singleton<UIThemesManager>
{
    [SerializeField]
    private Button randomBtn;
    [SerializeField]
    private Button oneStringBtn;
    [SerializeField]
    private Button showGlyphsBtn;
    /// <summary>
    /// Additional options, each toggle named by the value it sends: "rounding" or "symmetry" as
    /// the operation type, "fifty" or "hundred" as the operation number.
    /// </summary>
    [SerializeField]
    private Toggle[] optypeToggles;
    [SerializeField]
    private Toggle[] opnumToggles;

    private GameSettings Settings => Singleton<DisplayController>.I.gameSettings;

    /// <summary>
    /// Marks the button of the given theme as chosen and the others as not.
    /// </summary>
    public void UpdateThemes(int themeId)
    {
        foreach (var button in GetComponentsInChildren<UIThemeBtn>(true))
        {
            Paint(button, button.id == themeId);
        }
    }

    public void OnThemeChoosen(int id)
    {
        Settings.UpdateThemes(new[] { id });
        // A changed theme no longer belongs to the homework the settings came from.
        Singleton<Session>.I.SetHomeworkId(Settings.GameType, string.Empty);
    }

    public void ResetThemesAdditionalOptions()
    {
        foreach (var toggle in optypeToggles.Concat(opnumToggles))
        {
            toggle.isOn = false;
        }
    }

    /// <summary>
    /// Called by any option toggle; with none on, the option is sent empty.
    /// </summary>
    public void OnAdditionalOptionChanged()
    {
        Settings.OptypeStr = optypeToggles.FirstOrDefault(t => t.isOn)?.name ?? string.Empty;
        Settings.OpnumStr = opnumToggles.FirstOrDefault(t => t.isOn)?.name ?? string.Empty;
    }

    public void OnRandomBtn()
    {
        Settings.RandomNumbers = !Settings.RandomNumbers;
    }

    public void OnOneStringBtn()
    {
        Settings.OneString = !Settings.OneString;
    }

    public void OnShowGlyphsBtn()
    {
        Settings.ShowGlyphs = !Settings.ShowGlyphs;
    }

    public void UpdateRandomBtn(bool isActive)
    {
        Paint(randomBtn, isActive);
    }

    public void UpdateOneStringBtn(bool isActive)
    {
        Paint(oneStringBtn, isActive);
    }

    public void UpdateShowGlyphsBtn(bool isActive)
    {
        Paint(showGlyphsBtn, isActive);
    }

    private static void Paint(Component button, bool isActive)
    {
        button.GetComponent<Image>().color = isActive ? Color.white : Color.grey;
    }
}
