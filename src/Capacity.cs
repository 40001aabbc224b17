/// <summary>
/// Number of digits in each number of a game; the value is the digit count sent to the server.
/// </summary>
public enum Capacity
{
    One = 1,
    Two = 2,
    Three = 3,
    Four = 4
}
