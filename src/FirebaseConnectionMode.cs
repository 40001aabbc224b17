/// <summary>
/// Sign-in modes named by whether Firebase is used.
/// </summary>
public static class FirebaseConnectionMode
{
    /// <summary>
    /// Signed in without Firebase, with a school account.
    /// </summary>
    public const AuthMode Offline = AuthMode.Soroban;
}
