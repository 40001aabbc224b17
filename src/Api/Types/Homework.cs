/*
 * A homework assignment, with methods that request its game sequence and format its play time,
 * game type and topic for display through Session's language strings.
 */
using Api.Types;
using Newtonsoft.Json;
using System;
using System.Globalization;

namespace Api.Types
{
    public class Homework : HomeworkBase
    {
        public int id;
        public string created;
        public string updated;
        public int user_id;
        public int playtime;
        public int min_level;
        public int max_level;
        public int start_level;
        public int order;
        public int? start_number;

        /// <summary>
        /// Mult homework gets a raw string that is wrapped into a GameSequence; other types receive
        /// the GameSequence directly.
        /// </summary>
        public void GetSequance(System.Action<GameSequence> callback)
        {
            if (HomeworkType == GameType.Mult)
            {
                Api.HomeworkApi.GetMultSequance(this, s => callback?.Invoke(new GameSequence(s)));
            }
            else
            {
                Api.HomeworkApi.GetSequance(this, callback);
            }
        }

        /// <summary>
        /// Formats seconds as minutes and seconds, so 240 gives "04:00". Hours are dropped, so 3660
        /// gives "01:00". A negative playtime throws, because nothing comes before MinValue.
        /// </summary>
        public string GetPlayTime()
        {
            return DateTime.MinValue.AddSeconds(playtime).ToString("mm:ss", CultureInfo.InvariantCulture);
        }

        public string GetGameTypeLocalization()
        {
            switch (HomeworkType)
            {
                case GameType.Ded:
                    return Session.I.GetLanguageString("MiniGameName0");
                case GameType.Flash:
                    return Session.I.GetLanguageString("MiniGameName1");
                case GameType.FlashMinus:
                    return Session.I.GetLanguageString("MiniGameName2");
                case GameType.Mult:
                    return Session.I.GetLanguageString("MiniGameName4");
                default:
                    return string.Empty;
            }
        }

        /// <summary>
        /// "FB" topics read their level from the third character onward and all others from the
        /// second. For example, "S3" gives the topicLevel1 string followed by " 3". If no prefix
        /// matches, the text part is empty.
        /// </summary>
        public string GetGameTopicLolization()
        {
            string topicString = string.Empty;
            int topicLevel;
            if (game_topic.StartsWith("FB"))
            {
                topicString = Session.I.GetLanguageString("topicLevel4");
                topicLevel = GetLevel("FB");
            }
            else
            {
                if (game_topic.StartsWith("S"))
                {
                    topicString = Session.I.GetLanguageString("topicLevel1");
                }
                else if (game_topic.StartsWith("F"))
                {
                    topicString = Session.I.GetLanguageString("topicLevel3");
                }
                else if (game_topic.StartsWith("B"))
                {
                    topicString = Session.I.GetLanguageString("topicLevel2");
                }
                else if(game_topic.StartsWith("M"))
                {
                    topicString = Session.I.GetLanguageString("MiniGameName4");
                }
                topicLevel = GetLevel("S");
            }

            return $"{topicString} {topicLevel}";
        }

        int GetLevel(string prefix)
        {
            return int.Parse(game_topic.Substring(prefix.Length));
        }

        /// <summary>
        /// Removes the first character and wraps the number in a JSON array, so "M2" gives "[2]".
        /// </summary>
        public string GetAllowedMultipliers()
        {
            int multi = int.Parse(game_topic.Substring(1));

            return JsonConvert.SerializeObject(new int[] { multi });
        }
    }
}
