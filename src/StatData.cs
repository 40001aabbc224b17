/// <summary>
/// One row of a statistics table.
/// </summary>
public class StatData
{
    /// <summary>
    /// Columns of a server row that are read; the row's fields are copied only up to this length.
    /// </summary>
    public const int Columns = 8;

    public string[] fields = new string[Columns];
}
