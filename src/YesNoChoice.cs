/// <summary>
/// The player's answer to "another cycle?"; NONE while it is still open. Yes is the same answer
/// as YES.
/// </summary>
public enum YesNoChoice
{
    NONE,
    YES,
    Yes = YES
}
