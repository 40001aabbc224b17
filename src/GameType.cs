/// <summary>
/// The game modes. The numbers are used as indices (homework ids, topic sizes, indicators), as the
/// "MiniGameName{n}" text keys and as the server's game_type, so they must not change. Ded, Flash,
/// FlashMinus and Mult are the new API's names, parsed from its game_type strings.
/// </summary>
public enum GameType
{
    PlusMinus = 0,
    Plus = 1,
    Minus = 2,
    GuessNumber = 3,
    Multiply = 4,
    Olympic = 5,
    Map = 6,
    Ded = 7,
    Flash = 8,
    FlashMinus = 9,
    Mult = 10
}
