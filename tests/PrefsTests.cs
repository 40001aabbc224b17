/*
 * Checks SecurePlayerPrefs. A value is stored under the MD5 of its key, with a value that differs
 * from the plain text, and it reads back after Engine.Reset. When no secure entry exists, a read
 * falls back to the plain PlayerPrefs key and then to the default given.
 */
using UnityEngine;
using Xunit;

public class PrefsTests : GameTest
{
    [Fact]
    public void SecurePrefsStoreUnderHashedKeyWithEncryptedValue()
    {
        SecurePlayerPrefs.SetString("login", "anna@example.com");
        SecurePlayerPrefs.SetInt("language", 30);
        SecurePlayerPrefs.Save();

        string hashed = SecurePlayerPrefs.GenerateMD5("login");
        // An MD5 digest written in hex is 32 characters long.
        Assert.Equal(32, hashed.Length);
        Assert.False(PlayerPrefs.HasKey("login"));
        Assert.NotEqual("anna@example.com", PlayerPrefs.GetString(hashed));
        Assert.True(SecurePlayerPrefs.HasKey("login"));

        Engine.Reset();
        // Engine.Reset drops in-memory state, so this read goes through the stored hashed entry.
        Assert.Equal("anna@example.com", SecurePlayerPrefs.GetString("login"));
        Assert.Equal(30, SecurePlayerPrefs.GetInt("language"));
    }

    [Fact]
    public void SecurePrefsFallBackToPlainKeysAndDefaults()
    {
        PlayerPrefs.SetString("name", "plain");
        PlayerPrefs.SetInt("FramesPerSecond", 60);

        Assert.Equal("plain", SecurePlayerPrefs.GetString("name"));
        Assert.Equal(60, SecurePlayerPrefs.GetInt("FramesPerSecond", 30));
        Assert.Equal(30, SecurePlayerPrefs.GetInt("VSync", 30));
        Assert.True(SecurePlayerPrefs.GetBool("showHints", true));
        Assert.Equal("fallback", SecurePlayerPrefs.GetString("password", "fallback"));
    }
}
