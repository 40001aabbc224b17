/*
 * Checks how the parsed sequence, game sequence and auto-homework types total, format and count
 * their data.
 */
using Api.Types;
using UnityEngine;
using Xunit;

/// <summary>The rules of the data the server's answers are read into.</summary>
public class DataTests
{
    [Fact]
    public void SequenceSumsItsSignedNumbersAndShowsThemAsOneLine()
    {
        var response = JsonUtility.FromJson<SequenceResponse>("{\"sequence\":[\"7\",\"-3\",\"12\"],\"start_time\":\"1\"}");
        // 7 - 3 + 12 = 16; the first number shows without a sign and the rest with theirs.
        Assert.Equal(16, response.GetSum());
        Assert.Equal("7-3+12", response.GetStringSeq());
    }

    [Fact]
    public void NewApiSequencesSumOperationsAndMultiplyAxB()
    {
        var flash = new GameSequence { operations = new[] { new Operation(3, 500), new Operation(-2, 1500), new Operation(0, 0) } };
        // 3 - 2 + 0 = 1, with each operation shown with its sign; TotalTime is 500 + 1500 + 0 ms,
        // which comes out as 2.
        Assert.Equal(1, flash.GetResult());
        Assert.Equal("+3 -2 +0", flash.GetLine());
        Assert.Equal(2f, flash.TotalTime);

        var mult = new GameSequence("7x8");
        Assert.Equal(56, mult.GetResult());
        Assert.Equal("7x8", mult.GetLine());
        Assert.Equal(-4, new Operation { operation = "-4" }.GetNumber());
    }

    [Fact]
    public void AutoHomeworkMapReadsItsSetsAndCycleTotal()
    {
        var map = JsonUtility.FromJson<AutoHomeworkMap>(
            "{\"game_duration\":120,\"time_remainder\":90,\"map\":[{\"min\":0,\"max\":60,\"set_id\":\"a\",\"brief_index\":1}],\"cycles_done\":\"1/3\"}");
        // cycles_done "1/3" gives 3, and a part after the slash that is not a number gives 0.
        Assert.Equal(3, map.AllCyclesCount);
        Assert.Equal("a", map.map[0].set_id);
        Assert.Equal(0, JsonUtility.FromJson<AutoHomeworkMap>("{\"cycles_done\":\"2/x\"}").AllCyclesCount);
    }
}
