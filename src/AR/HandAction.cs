/*
 * Plain data for one hand move on an abacus column; Hand reads column, top, bottom,
 * newBottomNumber and isRight.
 */
namespace AR
{
    public class HandAction
    {
        public int top;
        public int column;
        public int bottom;
        public int newBottomNumber;
        public HandType handType;
        public AbacusStep abacusStep;
        public bool isRight;
        public bool reset;
        public int currentNumber;
    }
}
