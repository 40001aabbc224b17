namespace Utils
{
    /// <summary>
    /// Sign-in modes named for testing.
    /// </summary>
    public static class Mode
    {
        /// <summary>
        /// A Firebase account; testers among them count as super users.
        /// </summary>
        public const AuthMode FirebaseDev = AuthMode.Firebase;
    }
}
