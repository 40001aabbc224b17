/// <summary>
/// One answer of a multiplication game, to be written to the statistics.
/// </summary>
public class MultStatisticsRequest
{
    public string token;
    public string task_id;
    public float time;
    public float show_time;
    public int factor;
    public int digits;
}
