using System;

/// <summary>
/// One row of an olympiad ladder.
/// </summary>
[Serializable]
public class OlympicRowData
{
    [Serializable]
    public class User
    {
        public string name;
        public bool current_user;
    }

    public User user;
    public int position;
    public string correct_answer;
    public float play_time;
}
