/// <summary>
/// Screen shape a camera place is made for; Square is a width/height ratio under 1.4.
/// </summary>
public enum ScreenFormat
{
    Wide,
    Square
}
