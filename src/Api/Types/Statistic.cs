/*
 * A per-game statistic entry returned by UserApi.GetStat, which can compute an average time.
 */
using System;
using System.Linq;

namespace Api.Types
{
    class Statistic : HomeworkBase
    {
        public bool result;
        public int time;
        public string[] seq;

        /// <summary>
        /// For non-Mult games it averages the last ';' field of each seq entry, so "+5;1200" and
        /// "-3;800" give 1000. An empty seq gives NaN. For Mult it returns Width × 4000; for
        /// example, width 2 gives 8000.
        /// </summary>
        public float GetAverageTime()
        {
            int totalTime = 0;
            if (HomeworkType != GameType.Mult)
            {
                foreach (var item in seq)
                {
                    var split = item.Split(';');
                    totalTime += int.Parse(split.Last());
                }

                return ((float)totalTime / seq.Length);
            }
            else
            {
                totalTime = Width * 4000; //Width is Multiplicand
                return totalTime;
            }
        }
    }
}
