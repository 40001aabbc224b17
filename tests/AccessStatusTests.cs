/*
 * Checks the level number GetOldTopic gives for each game_topic code; an unknown letter, as in X9,
 * gives 2 like S3.
 */
using Api.Types;
using Xunit;

public class AccessStatusTests
{
    [Theory]
    [InlineData("S5", 3)]
    [InlineData("S3", 2)]
    [InlineData("B4", 8)]
    [InlineData("F3", 18)]
    [InlineData("FB2", 17)]
    [InlineData("M2", 53)]
    [InlineData("M12", 62)]
    [InlineData("X9", 2)]
    public void OldTopicFollowsTheTopicCode(string code, int level)
    {
        Assert.Equal(level, new AccessStatus { game_topic = code }.GetOldTopic());
    }
}
