using System;

/// <summary>
/// One manual homework task. The reply body is lower-cased before parsing, so the server's fields
/// are all lower-case; gameType is set by the client.
/// </summary>
[Serializable]
public class ManualHomeworkResponse
{
    public string id;
    public string date;
    public GameType gameType;
    public int[] topic;
    public int actions;
    public int digits;
    public float speed;
    public int game_count;
    public int calculate;
    public int repeat;
    /// <summary>
    /// Read as oneString; the lower-cased body names it onestring.
    /// </summary>
    public bool onestring;
    public bool oneString { get => onestring; set => onestring = value; }
    public string optype;
    public string opnum;
    public float show_time;
    public float game_time;
    /// <summary>
    /// More than 1 means another task of the same game type follows.
    /// </summary>
    public int am;
    /// <summary>
    /// 1 means the account is blocked.
    /// </summary>
    public int blocked;
}
