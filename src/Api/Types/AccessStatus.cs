/*
 * Access status returned by GetCynotiaAccess, with a helper that turns its topic code into a
 * single numeric level.
 */
namespace Api.Types
{
    public class AccessStatus
    {
        public bool status;
        public int time;
        public string game_topic;
        public int digits;

        /// <summary>
        /// Checks "FB" before "F" because "FB" topics also start with F; each prefix passed to
        /// GetLevel only matters for its length. For example, S5 gives 3, F4 gives 17, B3 gives 9,
        /// M5 gives 56 and M12 gives 62. An unknown prefix keeps 2, and any result below 2 is
        /// raised to 2, so S3 gives 2.
        /// </summary>
        public int GetOldTopic()
        {
            // FB2 = 17;
            int level = 2;
            if (game_topic.StartsWith("FB"))
            {
                int topicLevel = GetLevel("FB");
                level = 15 + topicLevel;
            }
            else if (game_topic.StartsWith("S"))
            {
                int topicLevel = GetLevel("S");
                level = topicLevel - 2;
            }
            else if (game_topic.StartsWith("F"))
            {
                int topicLevel = GetLevel("B");
                level = 21 - topicLevel;
            }
            else if (game_topic.StartsWith("B"))
            {
                int topicLevel = GetLevel("B");
                level = 12 - topicLevel;
            }
            else if (game_topic.StartsWith("M"))
            {
                int topicLevel = GetLevel("B");
                if(topicLevel > 10)
                {
                    level = 50 + topicLevel;
                }
                else
                {
                    level = 51 + topicLevel;
                }
            }
            return level < 2 ? 2 : level;
        }
        
        /// <summary>
        /// int.Parse throws FormatException when the part after the prefix is not a number.
        /// </summary>
        private int GetLevel(string prefix)
        {
            return int.Parse(game_topic.Substring(prefix.Length));
        }
    }
}
