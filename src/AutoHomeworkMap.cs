using System;

/// <summary>
/// Reply of api/getAutoHWMap: the day's sets of the auto homework, chosen by the time left. Its cycles_done
/// ("done/total") and AllCyclesCount come from the alternative reply it extends.
/// </summary>
[Serializable]
public class AutoHomeworkMap : Prilenex.AutoHWMapAltResponse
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
    public int blocked;
}
