/// <summary>
/// The steps a game panel waits for before it goes on to the next game.
/// </summary>
public enum CallbackAction
{
    Start,
    DataSave,
    SubmitWait,
    Animation
}
