using System;

/// <summary>
/// Reply of api/getAutoHWMap: the day's sets of the auto homework, chosen by the time left.
/// </summary>
[Serializable]
public class AutoHomeworkMap
{
    /// <summary>
    /// A set, played while the seconds left are within min..max.
    /// </summary>
    [Serializable]
    public class Entry
    {
        public int min;
        public int max;
        public string set_id;
        public int brief_index;
    }

    public float game_duration;
    public float time_remainder;
    public Entry[] map;
    /// <summary>
    /// Cycles played, as "done/total".
    /// </summary>
    public string cycles_done = "";
    public int blocked;

    /// <summary>
    /// The total of cycles_done, e.g. "3/10" gives 10; 0 if it is missing or not a number.
    /// </summary>
    public int AllCyclesCount
    {
        get
        {
            var parts = cycles_done.Split('/');
            return parts.Length > 1 && int.TryParse(parts[1], out int result) ? result : 0;
        }
    }
}
