/// <summary>
/// What a teleport trigger does to the player: move them back, or hurt them as lava.
/// </summary>
public enum TeleportMode
{
    Standart,
    Lava
}
