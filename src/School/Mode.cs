namespace School
{
    /// <summary>
    /// What the school scene is opened for.
    /// </summary>
    public enum Mode
    {
        Default,
        Homework
    }
}
