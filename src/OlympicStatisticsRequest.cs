/// <summary>
/// An olympiad ladder: yesterday's leader and the students' rows (students is null when there
/// are none).
/// </summary>
public class OlympicStatisticsRequest
{
    public OlympicRowData leader_last_day;
    public OlympicRowData[] students;
}
