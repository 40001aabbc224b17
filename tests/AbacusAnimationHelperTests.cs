/*
 * Checks the steps and bead moves AbacusAnimationHelper gives for one addition that carries and
 * one subtraction that borrows.
 */
using System.Linq;
using AR;
using Xunit;

/// <summary>
/// The hand moves of a sum on the soroban: a column passing 9 carries, a column dropping below 0 borrows.
/// </summary>
public class AbacusAnimationHelperTests
{
    [Fact]
    public void CarryTakesTheComplementOnTheRightAndAddsTenOnTheLeft()
    {
        var steps = AbacusAnimationHelper.GetSteps(8, 5, GameType.Plus).abacusSteps;
        var carry = AbacusAnimationHelper.GetHandAction(3, steps[1]);

        // For 8 + 5, the ones column loses 5, leaving 3, and then the tens column gains 10, giving
        // 13. GetHandAction is given 3, the value left after the first step.
        Assert.Equal(new[] { -5, 10 }, steps.Select(s => s.number));
        Assert.Equal(new[] { true, false }, steps.Select(s => s.rightHand));
        Assert.All(steps, s => Assert.True(s.useTwoHands));
        Assert.Equal((1, 0, 1, 1, HandType.Left), (carry.column, carry.top, carry.bottom, carry.newBottomNumber, carry.handType));
    }

    [Fact]
    public void BorrowTakesTenOnTheLeftThenAddsTheComplementWithTheHeavenBead()
    {
        var steps = AbacusAnimationHelper.GetSteps(12, 3, GameType.Minus).abacusSteps;
        var complement = AbacusAnimationHelper.GetHandAction(2, steps[1]);

        Assert.Equal(new[] { -10, 7 }, steps.Select(s => s.number));
        Assert.Equal(new[] { false, true }, steps.Select(s => s.rightHand));
        // For 12 - 3, taking 10 leaves 2. Adding 7 on column 0 then uses the heaven bead (5) and 2
        // earth beads, so the column ends with 4 bottom beads.
        Assert.Equal((0, 5, 2, 4, HandType.Right), (complement.column, complement.top, complement.bottom, complement.newBottomNumber, complement.handType));
    }
}
