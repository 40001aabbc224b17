/*
 * Static helpers that wrap ApiHelper calls for homework: fetching the student's assignments,
 * requesting a number sequence for a game, committing a played sequence, and posting results. The
 * static currentHomework holds the shared state. CommitSeq, CommitMultSeq and WriteResult read
 * their settings and id from it, so a caller (or InitTestData / InitMultTestData) must assign it
 * first; if it is null, those calls throw NullReferenceException. Sequence requests take their
 * settings from the Homework passed in instead. Homework.GetSequance picks GetSequance or
 * GetMultSequance for a caller.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using System.Linq;

namespace Api
{
    internal class HomeworkApi
    {
        public static Types.Homework currentHomework;
        public static bool noTutorial;
        public static bool CompletedAllHomework;
        /// <summary>
        /// Fetches the student's homework list with "results" as the result argument; WriteResult
        /// also calls it to check that the current assignment is still listed.
        /// </summary>
        public static void Get(Action<List<Types.Homework>> callback)
        {
            ApiHelper.Get("panel/homework/student", callback, result: "results");
        }

        /// <summary>
        /// Fetches an AccessStatus, whose GetOldTopic turns the returned topic into a numeric
        /// level.
        /// </summary>
        public static void GetCynotiaAccess(Action<Types.AccessStatus> callback)
        {
            ApiHelper.Get<Types.AccessStatus>("panel/students/cynotia", callback, "");
        }
        /// <summary>
        /// Sends every sequence setting of the given homework, plus the shared
        /// ApiHelper.transactionKey, as form fields; the response arrives as a GameSequence.
        /// </summary>
        public static void GetSequance(Types.Homework homework, Action<Types.GameSequence> callback)
        {
            var dict = new Dictionary<string, string>();
            dict.Add("user_id", homework.user_id.ToString());
            dict.Add("game_type", homework.HomeworkType.ToString());
            dict.Add("width", homework.width.ToString());
            dict.Add("symmetry", homework.symmetric.ToBoolString());
            dict.Add("inline", homework.inline.ToBoolString());
            dict.Add("eabacus", homework.eabacus.ToBoolString());
            dict.Add("rounding", homework.rounding.ToBoolString());
            dict.Add("base", homework.@base.ToString());
            dict.Add("game_topic", homework.game_topic);
            dict.Add("transactionKey", ApiHelper.transactionKey);

            // start_number is optional and only sent when set; for example, the Ded test data
            // sends "30".
            if (homework.start_number.HasValue)
                dict.Add("start_number", homework.start_number.ToString());

            ApiHelper.Post<Types.GameSequence>("panel/homework/getSequance", dict, callback, result: "results", secure: true);
        }

        /// <summary>
        /// A variant with no Homework: it requests a Ded sequence of width 2 for the session's
        /// current user and the given topic. It sends no flags and no transactionKey.
        /// </summary>
        public static void GetSequence(string gameTopic, Action<Types.GameSequence> callback)
        {
            var dict = new Dictionary<string, string>();
            dict.Add("user_id", Singleton<Session>.I.CurrentUserId.ToString());
            dict.Add("game_type", "Ded");
            dict.Add("width", "2");
            dict.Add("game_topic", gameTopic);

            ApiHelper.Post<Types.GameSequence>("panel/homework/getSequance", dict, callback, result: "results", secure: true);
        }

        /// <summary>
        /// The Mult request sends only user, type, width and the allowed multipliers; for example,
        /// topic "M2" sends "[2]". The callback receives the raw string, which Homework.GetSequance
        /// turns into a GameSequence by splitting on 'x'.
        /// </summary>
        public static void GetMultSequance(Types.Homework homework, Action<string> callback)
        {
            var dict = new Dictionary<string, string>();
            dict.Add("user_id", homework.user_id.ToString());
            dict.Add("game_type", homework.HomeworkType.ToString());
            dict.Add("width", homework.width.ToString());
            dict.Add("allowed_multipliers", homework.GetAllowedMultipliers());

            ApiHelper.Post<string>("panel/homework/getSequance", dict, callback, result: "results", secure: true);
        }

        /// <summary>
        /// Chooses the commit by the sequence's own gameType, but both branches read their settings
        /// from currentHomework. Both post with a null callback, so the response is not handled.
        /// </summary>
        public static void CommitGameSeq(Types.GameSequence sequence, bool success)
        {
            if (sequence.gameType == GameType.Mult)
                CommitMultSeq(sequence, success);
            else
                CommitSeq(sequence, success);
        }
        static void CommitSeq(Types.GameSequence sequence, bool success)
        {
            // Serializes the operations as a JSON array of Operation objects, each with its
            // "operation" string and its time in milliseconds.
            string serOps = Newtonsoft.Json.JsonConvert.SerializeObject(sequence.operations);

            var dict = new Dictionary<string, string>();
            dict.Add("game_type", currentHomework.HomeworkType.ToString());
            dict.Add("width", currentHomework.width.ToString());
            dict.Add("topic", currentHomework.game_topic);
            dict.Add("operations", serOps);
            dict.Add("eabacus", currentHomework.eabacus.ToBoolString());
            dict.Add("inline", currentHomework.inline.ToBoolString());
            dict.Add("symmetric", currentHomework.symmetric.ToBoolString());
            dict.Add("rounding", currentHomework.rounding.ToBoolString());
            dict.Add("base", currentHomework.@base.ToString());
            dict.Add("success", success.ToBoolString());

            ApiHelper.Post<string>("panel/homework/commit-seq", dict, null, result: "results", secure: true);
        }
        static void CommitMultSeq(Types.GameSequence sequence, bool success)
        {
            // multValue is a string, so it serializes as a quoted JSON string; for example, 3x4
            // becomes "\"3x4\"". Unlike CommitSeq, this sends no width or topic and uses the key
            // "operation".
            string serOps = Newtonsoft.Json.JsonConvert.SerializeObject(sequence.multValue);

            var dict = new Dictionary<string, string>();
            dict.Add("game_type", currentHomework.HomeworkType.ToString());
            dict.Add("operation", serOps);
            dict.Add("eabacus", currentHomework.eabacus.ToBoolString());
            dict.Add("inline", currentHomework.inline.ToBoolString());
            dict.Add("symmetric", currentHomework.symmetric.ToBoolString());
            dict.Add("rounding", currentHomework.rounding.ToBoolString());
            dict.Add("base", currentHomework.@base.ToString());
            dict.Add("success", success.ToBoolString());

            ApiHelper.Post<string>("panel/homework/commit-seq", dict, null, result: "results", secure: true);
        }


        
        /// <summary>
        /// Fetches the homework list again and posts the results only if an entry with
        /// currentHomework's id is still in it. If the list is null or the id is absent, nothing is
        /// posted and the callback is never invoked.
        /// </summary>
        public static void WriteResult(List<Types.HomeworkResult> homeworkResults, Action<Types.PayloadBase> callback)
        {
            Get((list) => {
                if (list != null)
                {
                    if (list.Any((homework) => homework.id == currentHomework.id))
                    {
                        string serialized = Newtonsoft.Json.JsonConvert.SerializeObject(homeworkResults);
                        var dict = new Dictionary<string, string>();
                        dict.Add("homework_id", currentHomework.id.ToString());
                        dict.Add("results", serialized);
                        dict.Add("transactionKey", ApiHelper.transactionKey);

                        ApiHelper.Post("panel/homework/student", dict, callback, result: "results", secure: true);
                    }
                }
            });
        }

        public static void BackupResults()
        {
        }
        public static void BackupCurrentHomework(int id, float timer, List<Types.HomeworkResult> results )
        {
        }

        /// <summary>
        /// Replaces currentHomework with a fixed Ded sample (topic S3, start number 30), so commits
        /// can run without a fetched homework. InitMultTestData does the same with a Mult sample on
        /// topic M2.
        /// </summary>
        public static void InitTestData()
        {
            currentHomework = new Types.Homework()
            {
                user_id = 2976,
                game_type = "Ded",
                width = 1,
                symmetric = false,
                inline = false,
                eabacus = true,
                rounding = false,
                @base = 0,
                game_topic = "S3",
                playtime = 240,
                start_number = 30,
                date = "2020-07-10T02:00:00+02:00"
            };
        }
        public static void InitMultTestData()
        {
            currentHomework = new Types.Homework()
            {
                user_id = 11936,
                game_type = "Mult",
                width = 1,
                symmetric = false,
                inline = false,
                eabacus = false,
                rounding = false,
                @base = 0,
                game_topic = "M2",
                playtime = 240,
                date = "2020-07-10T02:00:00+02:00"
            };
        }
    }
}
