namespace Platformer
{
    /// <summary>
    /// A chest's combination lock: an abacus whose columns the player turns to the sum shown on it.
    /// Current is the lock of the chest whose panel is open.
    /// </summary>
    public class LockController : AbacusController
    {
        public static LockController Current;

        /// <summary>
        /// Shows the sum to set and lets the player turn the columns.
        /// </summary>
        public void UpdateString(string sequence)
        {
            SetNumberString(sequence);
            ToggleControllable(true);
        }

        /// <summary>
        /// Colours the number the lock shows, as a right one.
        /// </summary>
        public void PaintNumber()
        {
            PaintNumber(false);
        }
    }
}
