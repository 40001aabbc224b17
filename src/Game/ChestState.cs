/*
 * Two enum values marking a chest as visible or hidden.
 */
namespace Game
{
    public enum ChestState
    {
        Visible,
        Hidden
    }
}
