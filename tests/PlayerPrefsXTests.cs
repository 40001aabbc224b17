using UnityEngine;
using Xunit;

public class PlayerPrefsXTests : GameTest
{
    [Fact]
    public void ArraysAreKeptAndMissingOnesAreEmpty()
    {
        PlayerPrefsX.SetStringArray("AllKeys", new[] { "a_b", "c,d" });
        PlayerPrefsX.SetFloatArray("stat", new[] { 2f, 1.5f, 7f, 9f });
        PlayerPrefs.Save();
        Engine.Reset();

        Assert.Equal(new[] { "a_b", "c,d" }, PlayerPrefsX.GetStringArray("AllKeys"));
        Assert.Equal(new[] { 2f, 1.5f, 7f, 9f }, PlayerPrefsX.GetFloatArray("stat"));
        Assert.Empty(PlayerPrefsX.GetFloatArray("missing"));
        Assert.Empty(PlayerPrefsX.GetStringArray("missing"));
    }
}
