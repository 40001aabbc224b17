namespace Utils
{
    /// <summary>
    /// Sign-in modes named for testing.
    /// </summary>
    public static class Mode
    {
        /// <summary>
        /// A signed-in account (testers sign in as everyone does: nothing signs in with Firebase here); testers among
        /// them count as super users.
        /// </summary>
        public const AuthMode FirebaseDev = AuthMode.Soroban;
    }
}
