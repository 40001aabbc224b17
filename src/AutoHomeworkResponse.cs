using System;

/// <summary>
/// Reply of api/getAutoHWSet: the settings of one set of the auto homework.
/// </summary>
[Serializable]
public class AutoHomeworkResponse
{
    public int game_type;
    public int[] topic;
    public int actions;
    public int calculate;
    public int digits;
    public int game_level;
    public float speed;
    public float show_time;
    public float game_time;
    public string optype;
    public string opnum;
    public int blocked;
}
