/*
 * Two enum values naming the left and right hand.
 */
namespace AR
{
    public enum HandType
    {
        Left,
        Right
    }
}
