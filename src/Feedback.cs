/// <summary>
/// A feedback message: the platform, the sender's e-mail and the transliterated text.
/// </summary>
public class Feedback
{
    public string project;
    public string user_name;
    public string message;
}
