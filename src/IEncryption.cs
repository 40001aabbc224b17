/// <summary>
/// A symmetric cipher keyed by a password, as SecurePlayerPrefs uses it for stored values.
/// </summary>
public interface IEncryption
{
    string Encrypt(string plainText, string password);
    bool TryDecrypt(string cipherText, string password, out string plainText);
}
