/*
 * The outcome of one played sequence in the format that WriteResult serializes.
 */
using System;
using System.Linq;

namespace Api.Types
{
    public class HomeworkResult
    {
        public string[] seq;
        public bool result;
        public int time;

        public HomeworkResult() { }
        /// <summary>
        /// Non-Mult entries become "operation;time" strings such as "+5;1200". result is true only
        /// when the given answer equals GetResult, and time is rounded to the nearest integer, with
        /// ties going to the even number (2.5 gives 2).
        /// </summary>
        public HomeworkResult(GameSequence sequence, int result, float time)
        {
            if(sequence.gameType != GameType.Mult)
                seq = sequence.operations.Select((operation) => $"{ operation.operation };{ operation.time }").ToArray();
            else
                seq = new string[] { sequence.multValue };
            this.result = sequence.GetResult() == result;
            this.time = (int)Math.Round(time);
        }
    }
}
