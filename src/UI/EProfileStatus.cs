namespace UI
{
    /// <summary>
    /// The server's status codes of a profile that may sign in; any other code is blocked.
    /// </summary>
    public enum EProfileStatus
    {
        normal = 0,
        edited = 7
    }
}
