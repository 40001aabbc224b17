/// <summary>
/// One answer of an addition or subtraction game, to be written to the statistics.
/// </summary>
public class StatisticsRequest
{
    public string token;
    public string task_id;
    public Topic theme;
    public GameType gameType;
    public float speed;
    public int calculate;
    public int digits;
    public int actions;
    public int result;
    public int correctAnswer;
    public int inputAnswer;
    public bool oneString;
    public string optype;
    public string opnum;
}
