/*
 * Stores local game statistics in an SQLite file that lives in persistent data, so it survives
 * between sessions. On start the bundled database is copied from streaming assets into persistent
 * data if no copy exists there yet. The schema is then ensured and old GuessNumber rows are
 * pruned. GuessNumber results are written per user key and read back for a window of recent days.
 * OlympicLadder keeps one best row per user key and level, and is read back as a ranked list
 * covering all users. Each method opens and closes its own connection from connectionString, so
 * every call depends on Start having set it first.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using Mono.Data.Sqlite;
using Newtonsoft.Json.Linq;
using UnityEngine;
using UnityEngine.Networking;
using Utils;
using Object = System.Object;

public class DBManager : Singleton<DBManager>
{
    /// <summary>
    /// Used both as the name of the bundled file in streaming assets and as the name of its copy in
    /// persistent data.
    /// </summary>
    const string fileName = "SoroboomDB.db";

    /// <summary>
    /// Set once in Start to a file URI that points at the copy in persistent data.
    /// </summary>
    string connectionString;

    void Awake()
    {
        // Survives scene loads, so connectionString set in Start stays valid for later screens.
        DontDestroyOnLoad(this);
    }

    /// <summary>
    /// Runs as a coroutine because reading from streaming assets may need a web request on
    /// platforms where that path is a URL. Until it finishes, connectionString is null and the other methods
    /// cannot open a connection.
    /// </summary>
    IEnumerator Start()
    {
        string dbDestination = System.IO.Path.Combine(Application.persistentDataPath, fileName);
         
        connectionString = $"URI=file:{dbDestination}";

        // The copy is made only when no file exists yet, so an existing database keeps its
        // recorded scores instead of being replaced by the bundled one.
        if (!System.IO.File.Exists(dbDestination))
        {
            string dbSource = System.IO.Path.Combine(Application.streamingAssetsPath, fileName);
            byte[] dbBytes;

            // A streaming assets path that contains a URL scheme cannot be read with System.IO, so
            // it is fetched with a web request and the coroutine waits for it. A plain path is
            // read straight from disk.
            if (dbSource.Contains("://") || dbSource.Contains(":///"))
            {
                using (UnityWebRequest request = UnityWebRequest.Get(dbSource))
                {
                    yield return request.SendWebRequest();
                    LogHelper.ProcessResponse(request, true);
                    dbBytes = request.downloadHandler.data;
                }
            }
            else
            {
                dbBytes = System.IO.File.ReadAllBytes(dbSource);
            }
            Debug.Log("Loaded db file");

            // Creates the persistent folder if it is missing, because WriteAllBytes does not
            // create directories.
            if (!System.IO.Directory.Exists(System.IO.Path.GetDirectoryName(dbDestination)))
            {
                System.IO.Directory.CreateDirectory(System.IO.Path.GetDirectoryName(dbDestination));
            }

            System.IO.File.WriteAllBytes(dbDestination, dbBytes);
            Debug.Log("Copied db file");
        }
        Debug.Log(connectionString);

        // Both steps run after the copy, so they act on the persistent file. They run on every
        // start, not just the first.
        CreateSchema();
        TruncateStatistics();
    }

    /// <summary>
    /// Every statement uses IF NOT EXISTS, so running this on every start leaves existing tables
    /// and their rows untouched. One command serves both statements by swapping its CommandText.
    /// </summary>
    public void CreateSchema()
    {
        
        using (var conn = new SqliteConnection(connectionString))
        {
            conn.Open();
            using (var cmd = conn.CreateCommand())
            {
                cmd.CommandType = CommandType.Text;
                cmd.CommandText =
                    "CREATE TABLE IF NOT EXISTS 'GuessNumber' ('ID' INTEGER NOT NULL PRIMARY KEY AUTOINCREMENT UNIQUE,'Token' TEXT NOT NULL,'PlayTimestamp' INTEGER NOT NULL,'Digits' TEXT NOT NULL,'Capacity' INTEGER NOT NULL,'CorrectAnswers' INTEGER NOT NULL,'IncorrectAnswers' INTEGER NOT NULL,'GameTime' REAL NOT NULL,'ShowTime' REAL NOT NULL)";
                int rowAffected = cmd.ExecuteNonQuery();
                Debug.Log($"Create GuessNumber={rowAffected}");

                cmd.CommandText = "CREATE TABLE IF NOT EXISTS 'OlympicLadder' ('ID' INTEGER NOT NULL PRIMARY KEY " +
                                  "AUTOINCREMENT UNIQUE,'LevelId' INTEGER NOT NULL,'Name' TEXT NOT NULL,'Token' TEXT NOT " +
                                  "NULL,'CorrectAnswers' INTEGER NOT NULL,'PlayTime' REAL NOT NULL,'Timestamp' INTEGER NOT NULL)";
                rowAffected = cmd.ExecuteNonQuery();
                Debug.Log($"Create OlympicLadder={rowAffected}");
            }
        }
    }

    public void InserGameTypes(GameType gameType, StatisticsRequest statReq, Action<bool> callback)
    {
        long playTimestamp = (long)(DateTime.UtcNow.Subtract(DateTime.UnixEpoch).TotalMilliseconds);
        using (var conn = new SqliteConnection(connectionString))
        {
            conn.Open();
            using (var cmd = conn.CreateCommand())
            {
                cmd.CommandType = CommandType.Text;
                cmd.CommandText =
                    $@"INSERT INTO {gameType} (token, PlayTimestamp, theme, Capacity, CorrectAnswers, IncorrectAnswers, GameTime, ShowTime) " +
                    @"VALUES (@token, @PlayTimestamp, @theme, @capacity, @correctAnswers, @incorrectAnswers, @GameTime, @ShowTime);";
                cmd.Parameters.Add(new SqliteParameter() { ParameterName = "Token", Value = Session.I.UserKey });
                cmd.Parameters.Add(
                    new SqliteParameter() { ParameterName = "PlayTimestamp", Value = playTimestamp });
                cmd.Parameters.Add(
                    new SqliteParameter() { ParameterName = "theme", Value = JsonUtility.ToJson(statReq.theme) });
                cmd.Parameters.Add(
                    new SqliteParameter() { ParameterName = "theme", Value = JsonUtility.ToJson(statReq.theme) });
            }
        }
    }

    /// <summary>
    /// Adds one GuessNumber row for the current user key per finished round. It returns without
    /// writing anything when the session reports that settings are not available.
    /// </summary>
    public void InsertGuessNumberScore(string digitsStr, int capacity, int correctAnswers, int incorrectAnswers, float gameTime, float showTime)
    {
        if (!Session.I.SettingsAvailable)
        {
            return;
        }

        // Milliseconds since the Unix epoch in UTC. GetGuessNumberScores and TruncateStatistics
        // compare against this same unit.
        long playTimestamp = (long) (DateTime.UtcNow.Subtract(DateTime.UnixEpoch).TotalMilliseconds);
        using (var conn = new SqliteConnection(connectionString))
        {
            conn.Open();
            using (var cmd = conn.CreateCommand())
            {
                cmd.CommandType = CommandType.Text;
                cmd.CommandText =
                    @"INSERT INTO GuessNumber (Token, PlayTimestamp, Digits, Capacity, CorrectAnswers, IncorrectAnswers, GameTime, ShowTime) VALUES (@Token, @PlayTimestamp, @Digits, @Capacity, @CorrectAnswers, @IncorrectAnswers, @GameTime, @ShowTime);";
                cmd.Parameters.Add(new SqliteParameter() {ParameterName = "Token", Value = Session.I.UserKey});
                cmd.Parameters.Add(
                    new SqliteParameter() {ParameterName = "PlayTimestamp", Value = playTimestamp});
                cmd.Parameters.Add(
                    new SqliteParameter() {ParameterName = "Digits", Value = digitsStr});
                cmd.Parameters.Add(
                    new SqliteParameter() {ParameterName = "Capacity", Value = capacity});
                cmd.Parameters.Add(
                    new SqliteParameter() {ParameterName = "CorrectAnswers", Value = correctAnswers});
                cmd.Parameters.Add(
                    new SqliteParameter() {ParameterName = "IncorrectAnswers", Value = incorrectAnswers});
                cmd.Parameters.Add(
                    new SqliteParameter() {ParameterName = "GameTime", Value = gameTime});
                cmd.Parameters.Add(
                    new SqliteParameter() {ParameterName = "ShowTime", Value = showTime});
                int rowsAffected = cmd.ExecuteNonQuery();
                Debug.Log($"InsertScore={rowsAffected}");
                cmd.Dispose();
            }
        }
    }

    /// <summary>
    /// Returns the current user's GuessNumber rows from the last days days, newest first, with each
    /// row turned into seven strings. Example: with days = 7 and a UTC now of day 20 at 10:00, the
    /// cutoff is day 13 at 10:00, and rows stamped at or after that millisecond are included.
    /// </summary>
    public StatResponse GetGuessNumberScores(int days)
    {
        long beforeTimestamp;
        List<StatData> statDatas;
        DateTime now = DateTime.UtcNow;
        now = now.AddDays(-days);
        beforeTimestamp = (long)(now - DateTime.UnixEpoch).TotalMilliseconds;
        statDatas = new List<StatData>();
        using (var conn = new SqliteConnection(connectionString))
        {
            conn.Open();
            using (var cmd = conn.CreateCommand())
            {
                cmd.CommandType = CommandType.Text;
                cmd.CommandText =
                    @"SELECT PlayTimestamp, Digits, Capacity, CorrectAnswers, IncorrectAnswers, GameTime, ShowTime FROM GuessNumber WHERE Token=@TokenParam AND PlayTimestamp >= @Timestamp ORDER BY PlayTimestamp DESC;";
                cmd.Parameters.Add(
                    new SqliteParameter() {ParameterName = "TokenParam", Value = Session.I.UserKey});
                cmd.Parameters.Add(
                    new SqliteParameter() {ParameterName = "Timestamp", Value = beforeTimestamp});
                SqliteDataReader reader = cmd.ExecuteReader();
                int row = 1;
                while (reader.Read())
                {
                    // Sized to the seven selected columns. GetValues fills them in SELECT order,
                    // so PlayTimestamp comes first as raw milliseconds.
                    Object[] values = new Object[7];
                    reader.GetValues(values);
                    StatData statData = new StatData()
                        {fields = new string[values.Length]};
                    for (int c = 0; c < values.Length; c++)
                    {
                        // Every column is declared NOT NULL in CreateSchema, so each value here is
                        // a stored value to convert.
                        statData.fields[c] = values[c].ToString();
                    }

                    statDatas.Add(statData);
                    row++;
                }

                reader.Close();
                reader = null;
                cmd.Dispose();
            }

            conn.Close();
        }

        StatResponse response = new StatResponse();
        // The header order matches the field order from the SELECT: time, digits, capacity,
        // correct, incorrect, game time, show time.
        response.headers = new[]
        {
            AppManager.GetLangString("StatHeaderTimeText"),
            AppManager.GetLangString("topicGuessNumber"),
            AppManager.GetLangString("StatHeaderCapacityText"),
            AppManager.GetLangString("correct_message"),
            AppManager.GetLangString("incorrect_message"),
            AppManager.GetLangString("game_time_text"),
            AppManager.GetLangString("show_time_text")
        };
        // Callers receive null rather than an empty array when no rows match.
        response.data = statDatas.Count > 0 ? statDatas.ToArray() : null;
        return response;
    }

    /// <summary>
    /// Deletes GuessNumber rows for all user keys that were played 14 or more days ago.
    /// OlympicLadder rows are not touched. Example: a run at a UTC now of day 30 at 12:00 gives a
    /// cutoff of day 16 at 12:00, and a row stamped exactly then is deleted because the comparison
    /// is &lt;=.
    /// </summary>
    public void TruncateStatistics()
    {
        long beforeTimestamp;
        
        DateTime now = DateTime.UtcNow;
        now = now.AddDays(-14);
        beforeTimestamp = (long)(now - DateTime.UnixEpoch).TotalMilliseconds;

        using (var conn = new SqliteConnection(connectionString))
        {
            conn.Open();
            using (var cmd = conn.CreateCommand())
            {
                cmd.CommandText = "DELETE FROM GuessNumber WHERE PlayTimestamp <= @Timestamp";
                cmd.Parameters.Add(
                    new SqliteParameter() {ParameterName = "Timestamp", Value = beforeTimestamp});
                int rowsAffected = cmd.ExecuteNonQuery();
                Debug.Log($"TruncateStatistics={rowsAffected}");
                cmd.Dispose();
            }

            conn.Close();
        }
    }

    /// <summary>
    /// Keeps at most one best row per user key and level. A new result replaces the stored one only
    /// when it has more correct answers, or as many in a strictly shorter time.
    /// </summary>
    public void InsertOlympicScore(int levelId, int correctAnswers, float time)
    {
        long playTimestamp = (long) (DateTime.UtcNow.Subtract(DateTime.UnixEpoch).TotalMilliseconds);
        using (var conn = new SqliteConnection(connectionString))
        {
            conn.Open();
            // currentId stays -1 when the user has no row for this level, and that later selects
            // INSERT instead of UPDATE.
            int currentId = -1;
            bool insertRecord = true;
            using (var cmd = conn.CreateCommand())
            {
                cmd.CommandType = CommandType.Text;
                cmd.CommandText =
                    "SELECT ID, CorrectAnswers, PlayTime FROM OlympicLadder WHERE Token=@Token AND LevelId=@LevelId;";
                cmd.Parameters.Add(new SqliteParameter() {ParameterName = "Token", Value = Session.I.UserKey});
                cmd.Parameters.Add(
                    new SqliteParameter() {ParameterName = "LevelId", Value = levelId});
                SqliteDataReader reader = cmd.ExecuteReader();
                // Only rows for this user key and level are read. Once a stored row is found to be
                // at least as good, the new result is dropped.
                while (reader.Read())
                {
                    Object[] values = new Object[3];
                    reader.GetValues(values);
                    currentId = int.Parse(values[0].ToString());
                    int currentCorrectAnswers = int.Parse(values[1].ToString());
                    float currentPlayTime = float.Parse(values[2].ToString());
                    // A row is kept when the new result has fewer correct answers, or as many and
                    // is not faster. Example: a stored 10 in 30.0 s is replaced by 10 in 29.5 s and
                    // by 11 in 30.0 s.
                    if (correctAnswers < currentCorrectAnswers || correctAnswers == currentCorrectAnswers && time >= currentPlayTime)
                    {
                        insertRecord = false;
                        break;
                    }
                }

                reader.Close();
                cmd.Dispose();
            }

            // Returning here leaves the better stored row unchanged. The using block still
            // disposes the connection.
            if (!insertRecord)
            {
                return;
            }

            using (var cmd = conn.CreateCommand())
            {
                cmd.CommandType = CommandType.Text;
                // When a row exists, it is overwritten in place by ID, which keeps one row per
                // user key and level. Its Name is also refreshed to the current user name.
                if (currentId >= 0)
                {
                    cmd.CommandText =
                        "UPDATE OlympicLadder SET LevelId=@LevelId, Name=@Name, Token=@Token, CorrectAnswers=@CorrectAnswers, PlayTime=@PlayTime, TimeStamp=@TimeStamp WHERE ID=@ID";
                    cmd.Parameters.Add(new SqliteParameter() {ParameterName = "ID", Value = currentId});
                }
                else
                {
                    cmd.CommandText =
                        "INSERT INTO OlympicLadder (LevelId, Name, Token, CorrectAnswers, PlayTime, TimeStamp) VALUES (@LevelId, @Name, @Token, @CorrectAnswers, @PlayTime, @TimeStamp);";
                }

                // Both statements use these parameters, so they are added after the branch.
                cmd.Parameters.Add(new SqliteParameter() {ParameterName = "LevelId", Value = levelId});
                cmd.Parameters.Add(
                    new SqliteParameter() {ParameterName = "Name", Value = Session.I.UserName});
                cmd.Parameters.Add(
                    new SqliteParameter() {ParameterName = "Token", Value = Session.I.UserKey});
                cmd.Parameters.Add(
                    new SqliteParameter() {ParameterName = "CorrectAnswers", Value = correctAnswers});
                cmd.Parameters.Add(
                    new SqliteParameter() {ParameterName = "PlayTime", Value = time});
                cmd.Parameters.Add(
                    new SqliteParameter() {ParameterName = "TimeStamp", Value = playTimestamp});

                int rowsAffected = cmd.ExecuteNonQuery();
                Debug.Log($"Insert Olympic record={rowsAffected}");
                cmd.Dispose();
            }
        }
    }

    /// <summary>
    /// Returns every user's row for the level, best first: more correct answers rank higher, and
    /// ties go to the shorter play time. Each entry is the raw object array of Name,
    /// CorrectAnswers, PlayTime and TimeStamp, unconverted. The list is empty when the level has no
    /// rows.
    /// </summary>
    public List<object[]> GetOlympicLadder(int levelId)
    {
        List<object[]> lines = new List<object[]>();
        using (var conn = new SqliteConnection(connectionString))
        {
            conn.Open();
            using (var cmd = conn.CreateCommand())
            {
                cmd.CommandType = CommandType.Text;
                cmd.CommandText =
                    "SELECT Name, CorrectAnswers, PlayTime, TimeStamp FROM OlympicLadder WHERE LevelId=@LevelId ORDER BY CorrectAnswers DESC, PlayTime ASC;";
                cmd.Parameters.Add(new SqliteParameter() {ParameterName = "LevelId", Value = levelId});
                SqliteDataReader reader = cmd.ExecuteReader();
                while (reader.Read())
                {
                    Object[] values = new Object[4];
                    reader.GetValues(values);
                    lines.Add(values);
                }

                reader.Close();
            }
        }

        return lines;
    }
}
