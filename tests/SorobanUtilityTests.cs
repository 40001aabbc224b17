/*
 * Checks SorobanUtility's helpers with plain values and no host: sequence strings in both
 * directions, topic short names from flag arrays, e-mail validation and the cycle counter. Last
 * builds a flag array of the given size with only its final entry set.
 */
using Xunit;

/// <summary>SorobanUtility's rules: sequence strings, topic short names, e-mail check, cycle counter.</summary>
public class SorobanUtilityTests
{
    [Fact]
    public void SequencesAndStatRowsParse()
    {
        string[] sequence = { "7", "-3", "12" };
        // As an extension on a string array, ParseSequenceStr yields ints. Given a string, it
        // yields strings and reverses GetSequenceString.
        Assert.Equal(new[] { 7, -3, 12 }, sequence.ParseSequenceStr());
        Assert.Equal(sequence, SorobanUtility.ParseSequenceStr(SorobanUtility.GetSequenceString(sequence)));
        // Quoted entries lose their quotes, and bare numbers are kept as text.
        Assert.Equal(new[] { "2024-05-01T10:00:00Z", "3", "-4" }, SorobanUtility.ParseSequenceStr("[\"2024-05-01T10:00:00Z\",3,-4]"));
    }

    [Fact]
    public void TopicShortNameNamesTheHighestFlaggedTopicOfTheGame()
    {
        // The highest set flag names the topic, so index 3 wins over 1 and 2. An array with no
        // flag set gives an empty string.
        Assert.Equal("S5", SorobanUtility.GetTopicShortName(GameType.PlusMinus, new[] { 0, 1, 1, 1 }));
        Assert.Equal("B1", SorobanUtility.GetTopicShortName(GameType.PlusMinus, Last(12)));
        Assert.Equal("F8", SorobanUtility.GetTopicShortName(GameType.Plus, new[] { 1, 1 }));
        Assert.Equal("FB9", SorobanUtility.GetTopicShortName(GameType.Minus, Last(13)));
        Assert.Equal("M4", SorobanUtility.GetTopicShortName(GameType.Multiply, Last(10)));
        Assert.Equal("", SorobanUtility.GetTopicShortName(GameType.PlusMinus, new int[12]));
    }

    [Fact]
    public void EmailNeedsOneAtAndADottedDomainWithoutSpaces()
    {
        Assert.True(SorobanUtility.IsProperEmail("anna.berg@school.test"));
        foreach (string bad in new[] { "anna@school", "anna.school.test", "an na@school.test", "anna@@school.test", "anna@school.", "", null })
            Assert.False(SorobanUtility.IsProperEmail(bad), bad);
    }

    [Fact]
    public void NextCyclesDoneCountsOneMoreCycle()
    {
        Assert.Equal("3/5", SorobanUtility.GetNextCyclesDone("2/5"));
        // An empty counter stays empty.
        Assert.Equal("", SorobanUtility.GetNextCyclesDone(""));
    }

    private static int[] Last(int size)
    {
        var flags = new int[size];
        // All other entries stay 0, so only the last index is flagged.
        flags[size - 1] = 1;
        return flags;
    }
}
