/// <summary>
/// Popup look; the value indexes PopupController.warningPanels.
/// </summary>
public enum PopupType
{
    Default,
    Buttons,
    Classic
}
