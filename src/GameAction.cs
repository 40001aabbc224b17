/// <summary>
/// Two enum values, Plus and Minus, with underlying values 0 and 1.
/// </summary>
public enum GameAction
{
    Plus,
    Minus
}
