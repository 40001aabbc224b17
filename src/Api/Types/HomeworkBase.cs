/*
 * Settings shared by Homework and Statistic, with the game type string parsed into a GameType and
 * a width that is never zero.
 */
using System;

namespace Api.Types
{
    public class HomeworkBase
    {
        public string date;
        public string game_type;
        public string game_topic;
        public int width;
        public bool inline;
        public bool eabacus;
        public bool symmetric;
        public bool rounding;
        public int @base;

        public GameType GameType { get => global::GameType.Ded; }
        /// <summary>
        /// Parses game_type case-insensitively, and falls back to Ded when the string is null or
        /// unrecognised.
        /// </summary>
        public GameType HomeworkType { get => Enum.TryParse(game_type, true, out GameType type) ? type : global::GameType.Ded; }
        /// <summary>
        /// A width of 0 is treated as 1.
        /// </summary>
        public int Width { get => width == 0 ? 1 : width; }
    }
}
