using System;
using System.Collections.Generic;

namespace AR
{
    /// <summary>
    /// Turns a sum into the hand moves that do it on a soroban, column by column: each move
    /// changes one column within 0..9, where the heaven bead counts 5 and each earth bead 1.
    /// A column that would pass 9 takes away the complement to ten and carries one to the next
    /// column; a column that would drop below 0 borrows one from the next column and adds the
    /// complement. The right hand moves the column the digit is set on; the next columns of a
    /// carry or borrow are the left hand's, and both hands may move together.
    /// </summary>
    public static class AbacusAnimationHelper
    {
        /// <summary>
        /// The moves that add right to left, or take it away for GameType.Minus; a negative right
        /// subtracts for the other types. steps holds one pair per digit of right, highest first.
        /// </summary>
        public static AbacusResult GetSteps(int left, int right, GameType gameType)
        {
            int change = gameType == GameType.Minus ? -right : right;
            string digits = Math.Abs(change).ToString();
            var steps = new List<int[]>();
            for (int i = 0; i < digits.Length; i++)
            {
                if (digits[i] != '0')
                    steps.Add(new[] { digits.Length - 1 - i, Math.Sign(change) * (digits[i] - '0') });
            }

            return new AbacusResult(ListToResult(left, steps), steps);
        }

        /// <summary>
        /// The moves that apply each pair {column, change} in turn, starting from number on the
        /// abacus; the change counts in units of its column (column 0 = ones), e.g. {1, 4} adds 40
        /// and {0, 123} adds 123. The result must not go below zero.
        /// </summary>
        public static List<AbacusStep> ListToResult(int number, List<int[]> steps)
        {
            var result = new List<AbacusStep>();
            foreach (var step in steps)
            {
                int change = step[1] * Pow10(step[0]);
                if (number + change < 0)
                    throw new ArgumentOutOfRangeException(nameof(steps), "An abacus shows no number below zero.");

                // The digits of the change are set from the highest column down.
                string digits = Math.Abs(change).ToString();
                for (int i = 0; i < digits.Length; i++)
                {
                    if (digits[i] != '0')
                        AddDigit(result, ref number, digits.Length - 1 - i, Math.Sign(change) * (digits[i] - '0'), true, false);
                }
            }

            return result;
        }

        /// <summary>
        /// The beads to move for step on the number shown: top is the heaven bead's change (5, 0
        /// or -5), bottom the earth beads' change and newBottomNumber the earth beads counted in
        /// after it. The step must change one column, as ListToResult's steps do.
        /// </summary>
        public static HandAction GetHandAction(int currentNumber, AbacusStep step)
        {
            int column = Math.Abs(step.number).ToString().Length - 1;
            int place = Pow10(column);
            int before = currentNumber / place % 10;
            int after = before + step.number / place;

            return new HandAction
            {
                top = (after / 5 - before / 5) * 5,
                column = column,
                bottom = after % 5 - before % 5,
                newBottomNumber = after % 5,
                handType = step.rightHand ? HandType.Right : HandType.Left,
                abacusStep = step,
                isRight = step.rightHand,
                reset = step.reset,
                currentNumber = currentNumber
            };
        }

        private static void AddDigit(List<AbacusStep> steps, ref int number, int column, int digit, bool rightHand, bool useTwoHands)
        {
            int place = Pow10(column);
            int after = number / place % 10 + digit;
            if (after > 9)
            {
                // 8 + 5: take 5 (the complement of 5 to ten) from the ones, carry 1 to the tens.
                AddStep(steps, ref number, (digit - 10) * place, rightHand, true);
                AddDigit(steps, ref number, column + 1, 1, false, true);
            }
            else if (after < 0)
            {
                // 12 - 3: take 1 from the tens, add 7 (the complement of 3 to ten) to the ones.
                AddDigit(steps, ref number, column + 1, -1, false, true);
                AddStep(steps, ref number, (digit + 10) * place, rightHand, true);
            }
            else
            {
                AddStep(steps, ref number, digit * place, rightHand, useTwoHands);
            }
        }

        private static void AddStep(List<AbacusStep> steps, ref int number, int change, bool rightHand, bool useTwoHands)
        {
            steps.Add(new AbacusStep(change, rightHand, useTwoHands));
            number += change;
        }

        private static int Pow10(int power)
        {
            int value = 1;
            for (int i = 0; i < power; i++)
            {
                value *= 10;
            }

            return value;
        }
    }
}
