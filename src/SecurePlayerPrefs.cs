/*
 * Wraps PlayerPrefs: keys are stored as MD5 hex hashes, and values as DESEncryption ciphertext
 * under a password built in the static constructor. Numbers and booleans are stored as strings and
 * parsed back by the getters. When no hashed key exists, the getters fall back to the plain entry
 * under the raw key.
 */
using System;
using System.Text;
using System.Security.Cryptography;

using UnityEngine;




public static class SecurePlayerPrefs
{
    static char[] pass;
    static SecurePlayerPrefs()
    {
        pass = new char[20];
        for (int i = 0; i < 20; ++i)
        {
            // Gives the same 20 characters on every run, so values stored in one session decrypt
            // in the next.
            pass[i] = (char)((i + 3) * 5);
        }
    }
    #region SETTERS
    public static void SetString(string key, string value)
    {
        DESEncryption des = new DESEncryption();
        string hashedKey = GenerateMD5(key);
        string encrypted = des.Encrypt(value, new string(pass));

        PlayerPrefs.SetString(hashedKey, encrypted);
    }
    public static void SetInt(string key, int value)
    {
        SetString(key, Convert.ToString(value));
    }
    public static void SetFloat(string key, float value)
    {
        // Both this and GetFloat's Convert.ToSingle use the current culture's number format.
        SetString(key, Convert.ToString(value));
    }
    public static void SetBool(string key, bool value)
    {
        SetString(key, value ? "true" : "false");
    }
    #endregion
    #region GETTERS
    public static string GetString(string key)
    {
        string hashedKey = GenerateMD5(key);
        if (PlayerPrefs.HasKey(hashedKey))
        {
            DESEncryption des = new DESEncryption();
            string cipher = PlayerPrefs.GetString(hashedKey);
            string plain = "";

            // A failed decryption leaves plain empty, which the typed getters treat as missing.
            des.TryDecrypt(cipher, new string(pass), out plain);

            return plain;
        }
        else
        {
            // With no hashed entry, returns the raw key's unencrypted string, or empty if that is
            // absent too.
            return PlayerPrefs.GetString(key);
        }
    }
    public static int GetInt(string key, int defaultValue = 0)
    {
        string cache = GetString(key);
        // Empty means nothing usable was stored, so the plain int under the raw key, or the
        // default, is returned. A stored non-numeric string makes Convert.ToInt32 throw.
        if (cache.Length == 0)
        {
            return PlayerPrefs.GetInt(key, defaultValue);
        }
        else
        {
            return Convert.ToInt32(cache);
        }
    }
    public static float GetFloat(string key, float defaultValue = 0)
    {
        string cache = GetString(key);
        if (cache.Length == 0)
        {
            return PlayerPrefs.GetFloat(key, defaultValue);
        }
        else
        {
            return Convert.ToSingle(cache);
        }
    }
    public static bool GetBool(string key, bool defaultValue = false)
    {
        string cache = GetString(key);
        if (cache.Length == 0)
        {
            return defaultValue;
        }
        else
        {
            // Only the exact text "true" counts as true.
            return cache.Equals("true");
        }
    }
    #endregion

    public static string GetString(string key, string defaultValue)
    {
        // Checks only the hashed key, so unlike the one-argument overload this never returns a
        // plain unhashed entry.
        return HasKey(key) ? GetString(key) : defaultValue;
    }

    public static bool HasKey(string key)
    {
        return PlayerPrefs.HasKey(GenerateMD5(key));
    }

    public static string GenerateMD5(string text)
    {
        var provider = new MD5CryptoServiceProvider();
        var bytes = Encoding.UTF8.GetBytes(text);
        var hash = provider.ComputeHash(bytes);

        StringBuilder builder = new StringBuilder();
        for (int i = 0; i < hash.Length; ++i)
        {
            // Two uppercase hex digits per byte give a 32-character key.
            builder.Append(hash[i].ToString("X2"));
        }
        provider.Dispose();
        return builder.ToString();
    }

    public static void Save()
    {
        PlayerPrefs.Save();
    }

    public static char[] GetPass()
    {
        return pass;
    }
}
