/*
 * One signed number in a sequence, stored as text, with its time in milliseconds.
 */
using UnityEngine;

namespace Api.Types
{
    public class Operation
    {
        public string operation;
        public float time;

        public Operation() { }
        public Operation(int value, int time) => CreateFromInt(value, time);
        public Operation(string value) => CreateFromInt(int.Parse(value), 0);

        /// <summary>
        /// Positive values get a leading "+", negative values keep their "-", and 0 becomes "0".
        /// </summary>
        void CreateFromInt(int value, int t) 
        {
            operation = value > 0 ? "+" + value : value.ToString();
            time = t;
        }

        public float GetSeconds() => time / 1000f;
        /// <summary>
        /// Strips the sign characters before parsing, so "-7" gives -7 and "+7" gives 7.
        /// </summary>
        public int GetNumber()
        {
            if (operation.Contains("-"))
                return -int.Parse(operation.Replace("-", ""));
            else
                return int.Parse(operation.Replace("+", ""));
        }
    }
}
