/*
 * Samples CalculateOlympicId: 2 gives 1, 3 and 11 give 2, 12 gives 3, 21 and 52 give 4, 53 and 61
 * give 5, 62 gives 0.
 */
using Xunit;

public class GameHelperTests
{
    [Theory]
    [InlineData(2, 1)]
    [InlineData(3, 2)]
    [InlineData(11, 2)]
    [InlineData(12, 3)]
    [InlineData(21, 4)]
    [InlineData(52, 4)]
    [InlineData(53, 5)]
    [InlineData(61, 5)]
    [InlineData(62, 0)]
    public void OlympicLevelFollowsTheStageOfTheHighestTopic(int maxTopicId, int olympicId)
    {
        Assert.Equal(olympicId, GameHelper.CalculateOlympicId(maxTopicId));
    }
}
