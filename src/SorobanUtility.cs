using System;
using System.Collections;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using Api;
using Newtonsoft.Json;

/// <summary>
/// The school app's fixed tables (topics, actions, speeds) and small helpers for sequences, topic
/// names, bonus time, e-mail addresses and the IP look-up.
/// </summary>
public static class SorobanUtility
{
    /// <summary>
    /// Length of a game's topic flags, by (int)GameType. The abacus game (PlusMinus, Ded) has the
    /// topics 0-11 (simple S2-S9, brothers B4-B1), the flash games (Plus, Minus, Flash, FlashMinus)
    /// 12-24 (friends F9-F1, friends and brothers FB6-FB9), multiplication the multipliers 53-62;
    /// GuessNumber's flags are the digits 0-9; Olympic and Map have no topics.
    /// </summary>
    public static readonly int[] TOPIC_SIZE = { 12, 13, 13, 10, 10, 0, 0, 12, 13, 13, 10 };
    /// <summary>
    /// Numbers in one sequence, by actions id.
    /// </summary>
    public static readonly int[] actionsArray = { 2, 3, 4, 5, 6, 7, 8, 9, 10, 11, 12, 13, 14, 15, 16, 17, 18, 19, 20 };
    /// <summary>
    /// Seconds each number is shown, by speed id, slowest first; below the last step the settings
    /// go on in steps of 0.01 down to 0.1.
    /// </summary>
    public static readonly float[] speedArray = { 10f, 7f, 5f, 4f, 3f, 2.5f, 2f, 1.8f, 1.6f, 1.4f, 1.2f, 1f, 0.9f, 0.8f, 0.7f, 0.6f, 0.5f, 0.4f, 0.3f };
    /// <summary>
    /// The multipliers of the topics 53-62, in topic order (the order of a multiplication game's
    /// topic flags).
    /// </summary>
    private static readonly int[] multipliers = { 2, 3, 4, 5, 6, 7, 8, 9, 11, 12 };

    /// <summary>
    /// Short name of the highest topic flagged in topic, e.g. PlusMinus [0,1,1,1] gives "S5", Plus
    /// [1,1] gives "F8"; for Multiply the highest multiplier button the flags select through
    /// GameSettings.workaroundMultIds, so [1,1,1,0…] (×2, ×12, ×11) gives "M12"; "" when no flag is set.
    /// </summary>
    public static string GetTopicShortName(GameType gameType, int[] topic)
    {
        int last = topic == null ? -1 : Array.LastIndexOf(topic, 1);
        if (last < 0)
            return string.Empty;
        switch (gameType)
        {
            case GameType.Plus:
            case GameType.Minus:
                return ThemeToString(12 + last);
            case GameType.Multiply:
                return ThemeToString(53 + topic.Select((flag, i) => flag == 1 ? GameSettings.workaroundMultIds[i] : 0).Max());
            default:
                return ThemeToString(last);
        }
    }

    /// <summary>
    /// Short name of a topic id, in the server's topic codes: 0-7 S2-S9, 8-11 B4-B1, 12-20 F9-F1,
    /// 21-24 FB6-FB9, 53-62 the multipliers M2-M12; any other number as it is.
    /// </summary>
    public static string ThemeToString(int theme)
    {
        if (theme < 0)
            return theme.ToString();
        if (theme < 8)
            return "S" + (theme + 2);
        if (theme < 12)
            return "B" + (12 - theme);
        if (theme < 21)
            return "F" + (21 - theme);
        if (theme < 25)
            return "FB" + (theme - 15);
        if (theme >= 53 && theme < 53 + multipliers.Length)
            return "M" + multipliers[theme - 53];
        return theme.ToString();
    }

    /// <summary>
    /// The "done/total" cycle count after one more cycle, e.g. "2/5" gives "3/5"; any other text
    /// is returned as it is.
    /// </summary>
    public static string GetNextCyclesDone(string cyclesDone)
    {
        string[] parts = cyclesDone?.Split('/');
        return parts?.Length == 2 && int.TryParse(parts[0], out int done) ? $"{done + 1}/{parts[1]}" : cyclesDone;
    }

    /// <summary>
    /// Time a right answer takes off the homework timer: the time the sequence was shown, count
    /// numbers of delay seconds each.
    /// </summary>
    public static float GetBonusTime(float delay, int count)
    {
        return delay * count;
    }

    /// <summary>
    /// Asks the server for this device's address; callback gets it, or "" when there is no answer.
    /// </summary>
    public static IEnumerator GetIP(Action<string> callback)
    {
        return ApiHelper.SendRequest(ApiHelper.serverUrl + "ip", null, s => callback(s.Trim()));
    }

    /// <summary>
    /// One @, no spaces, and a dot inside the domain: "name@school.test".
    /// </summary>
    public static bool IsProperEmail(string email)
    {
        return email != null && Regex.IsMatch(email, @"^[^@\s]+@[^@\s]+\.[^@\s.]+$");
    }

    /// <summary>
    /// The sequence as a JSON array of its strings, e.g. ["7","-3","12"].
    /// </summary>
    public static string GetSequenceString(string[] sequence)
    {
        return JsonConvert.SerializeObject(sequence);
    }

    /// <summary>
    /// The numbers of a sequence of signed decimal strings, e.g. ["7","-3","12"] gives 7, -3, 12.
    /// </summary>
    public static int[] ParseSequenceStr(this string[] sequence)
    {
        return Array.ConvertAll(sequence, s => int.Parse(s, NumberStyles.Integer, CultureInfo.InvariantCulture));
    }

    /// <summary>
    /// The items of a JSON array as strings, e.g. ["2024-05-01",3,1.5] gives "2024-05-01", "3",
    /// "1.5".
    /// </summary>
    public static string[] ParseSequenceStr(string json)
    {
        return JsonConvert.DeserializeObject<string[]>(json);
    }
}
