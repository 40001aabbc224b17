/*
 * Checks that PlayerPrefsX string and float arrays survive a save and an Engine.Reset, and that
 * keys never written read back as empty arrays. The strings contain '_' and ',' so that separator
 * characters inside values are covered. The second test wires one NewDataStat to both a SaveData
 * and a LoadData on the same object. It then checks that LoadInfo restores the game and day
 * counters that SaveInfo wrote.
 */
using System.Collections.Generic;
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

    [Fact]
    public void LoadDataReadsBackWhatSaveDataKept()
    {
        var go = new GameObject("stat");
        var stat = go.AddComponent<NewDataStat>();
        var save = go.AddComponent<SaveData>();
        var load = go.AddComponent<LoadData>();
        // SaveData and LoadData both read and write this same NewDataStat.
        save._newStat = load._newStat = stat;
        // Four slots for in-game values and two for day values.
        save._listInGameFloat = new List<float> { 0, 0, 0, 0 };
        save._listDayFloat = new List<float> { 0, 0 };
        stat.GetData("Ann", 1, 0, 2, 1.5f);
        stat.SetSaveKey(false, false);
        stat._rightAnswersinGame = 3;
        stat._allAnswersinGame = 4;
        stat.RightAnswearsInDay = 5;
        stat.AllAnswearsInDay = 8;
        save.SaveInfo();

        stat._rightAnswersinGame = stat._allAnswersinGame = stat.RightAnswearsInDay = stat.AllAnswearsInDay = 0;
        load.LoadInfo();

        // The loaded in-game list is the last two GetData arguments (2 and 1.5) followed by the
        // right and total answer counts (3 and 4).
        Assert.Equal(new List<float> { 2, 1.5f, 3, 4 }, load._listInGameFloat);
        Assert.Equal((3f, 4f, 5f, 8f), (stat._rightAnswersinGame, stat._allAnswersinGame, stat.RightAnswearsInDay, stat.AllAnswearsInDay));

        // With Calculate at 0, LoadOnlyDayInfo sets both day counters to 0, even though LoadInfo
        // had just restored them to 5 and 8.
        stat.Calculate = 0;
        load.LoadOnlyDayInfo();
        Assert.Equal((0f, 0f), (stat.RightAnswearsInDay, stat.AllAnswearsInDay));
    }
}
