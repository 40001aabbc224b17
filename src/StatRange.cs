/// <summary>
/// Period of the statistics asked from the server; sent as the lower-case name.
/// </summary>
public enum StatRange
{
    WEEK
}
