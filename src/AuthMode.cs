/// <summary>
/// How the player signed in: as a guest, with a Firebase account of the world game, or with a
/// school (Soroban) account.
/// </summary>
public enum AuthMode
{
    Guest,
    Firebase,
    Soroban
}
