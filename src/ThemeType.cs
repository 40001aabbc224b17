/// <summary>
/// An enum with no named members; default(ThemeType) is 0.
/// </summary>
public enum ThemeType
{
}
