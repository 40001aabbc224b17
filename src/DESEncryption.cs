/*
 * Encrypts strings with DES under a key derived from a password, and decrypts them again. Each
 * Encrypt call makes a fresh random IV, uses it as the salt for key derivation and writes it in
 * front of the ciphertext. TryDecrypt reads those first 8 bytes back to rebuild the same key
 * before decrypting the rest.
 */
using System;
using System.Text;
using System.IO;
using System.Security.Cryptography;


public class DESEncryption : IEncryption
{
    /// <summary>
    /// PBKDF2 iteration count. Both methods must use the same value, or decryption derives a
    /// different key.
    /// </summary>
    const int Iterations = 1000;

    public string Encrypt(string plainText, string password)
    {
        if (plainText == null) throw new ArgumentNullException("plainText");
        if (string.IsNullOrEmpty(password)) throw new ArgumentNullException("password");

        var des = new DESCryptoServiceProvider();
        des.GenerateIV();

        // DES takes an 8-byte key, so 8 bytes are drawn from the derivation.
        byte[] key = new Rfc2898DeriveBytes(password, des.IV, Iterations).GetBytes(8);

        using (var ms = new MemoryStream())
        {
            using (var cs = new CryptoStream(ms, des.CreateEncryptor(key, des.IV), CryptoStreamMode.Write))
            {
                // The IV is written to the memory stream directly, unencrypted and before any
                // ciphertext, so the output is the IV followed by the encrypted bytes.
                ms.Write(des.IV, 0, des.IV.Length);
                byte[] plaintTextBytes = Encoding.UTF8.GetBytes(plainText);

                cs.Write(plaintTextBytes, 0, plaintTextBytes.Length);
                // FlushFinalBlock writes the padded last block; reading ms before this would lose
                // the tail.
                cs.FlushFinalBlock();
                return Convert.ToBase64String(ms.ToArray());
            }
        }
    }

    public bool TryDecrypt(string cipherText, string password, out string plainText)
    {

        if (string.IsNullOrEmpty(cipherText) || string.IsNullOrEmpty(password))
        {
            plainText = "";
            return false;
        }
        try
        {
            var data = Convert.FromBase64String(cipherText);
            using (var ms = new MemoryStream(data))
            {
                var des = new DESCryptoServiceProvider();
                byte[] iv = new byte[8];
                ms.Read(iv, 0, iv.Length);
                byte[] key = new Rfc2898DeriveBytes(password, iv, Iterations).GetBytes(8);



                using (var cs = new CryptoStream(ms, des.CreateDecryptor(key, iv), CryptoStreamMode.Read))
                {
                    using (var sr = new StreamReader(cs))
                    {
                        plainText = sr.ReadToEnd();
                        return true;
                    }
                }
            }
        }
        catch (Exception ex)
        {
            // Bad Base64, a wrong password or corrupt data ends up here and gives false with an
            // empty string.
            Console.WriteLine(ex);
            plainText = "";
            return false;
        }
    }
}
