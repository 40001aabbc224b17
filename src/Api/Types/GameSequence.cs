/*
 * A game's list of signed operations, or for multiplication the raw "AxB" string split into factor
 * operations. It can compute the expected answer, the total time and a display line.
 */
using System.Collections.Generic;
using System.Linq;

namespace Api.Types
{
    public class GameSequence
    {
        public GameType gameType = GameType.Ded;
        public string topic;
        public Operation[] operations;
        public string multValue;

        /// <summary>
        /// Splits on 'x', so "3x4" yields operations +3 and +4 with time 0; GetResult then
        /// multiplies them to 12.
        /// </summary>
        public GameSequence(string mult)
        {
            gameType = GameType.Mult;
            multValue = mult;

            var list = new List<Operation>();
            foreach (string item in mult.Split('x'))
                list.Add(new Operation(item));

            operations = list.ToArray();
        }

        public GameSequence() { }

        /// <summary>
        /// Mult sequences multiply their operations and all others sum them; for example, +5 and -3
        /// sum to 2.
        /// </summary>
        public int GetResult()
        {
            if (gameType == GameType.Mult)
                return operations.Select((operation) => operation.GetNumber()).Aggregate((product, factor) => product * factor);

            return operations.Sum((operation) => operation.GetNumber());
        }

        /// <summary>
        /// Operation times are milliseconds, so times of 1200 and 800 give 2.0 seconds.
        /// </summary>
        public float TotalTime { get => operations.Sum((operation) => operation.time) / 1000f; }
        /// <summary>
        /// Shows each number with an explicit sign, so +5 and -3 give "+5 -3"; Mult sequences show
        /// multValue unchanged.
        /// </summary>
        public string GetLine()
        {
            if(gameType == GameType.Mult)
                return $"{ multValue }";

            string line = "";
            for (int i = 0; i < operations.Length; i++)
            {
                int num = operations[i].GetNumber();
                line += " " + (num >= 0 ? "+" : "-") + string.Format("{0}", System.Math.Abs(num));
            }
            return line.Trim();
        }
    }
}
