/// <summary>
/// A statistics table: column headers and rows (data is null when there are none).
/// </summary>
public class StatResponse
{
    /// <summary>
    /// Sized for the columns read; the server's headers are copied only up to this length.
    /// </summary>
    public string[] headers = new string[StatData.Columns];
    public StatData[] data;
}
