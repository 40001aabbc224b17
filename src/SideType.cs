/// <summary>
/// Shape of a puzzle piece's side.
/// </summary>
public enum SideType
{
}
