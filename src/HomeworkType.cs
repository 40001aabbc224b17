/// <summary>
/// The kind of homework the signed-in account gets.
/// </summary>
public enum HomeworkType
{
    Manual,
    Auto,
    None
}
