/// <summary>
/// An enum with no named members; default(HistoryCount) is 0.
/// </summary>
public enum HistoryCount
{
}
