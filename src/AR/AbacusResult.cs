using System.Collections.Generic;

namespace AR
{
    /**
     * <summary>
     * Результат, который должен показывать 
     * счетная машинка после вычисления
     * примера
     * </summary>
     */
    public class AbacusResult
    {
        // список пар ходов, описаных в виде: 
        // [0]: -> первая цифра - это какое-то число
        // [1]: -> вторая цифра - это его изменение
        public List<int[]> steps;

        // список ходов, которые должны быть 
        // произведены руками на какой-то стадии
        public List<AbacusStep> abacusSteps;

        /// <summary>
        /// steps is optional and may stay null; the animator reads only abacusSteps.
        /// </summary>
        public AbacusResult(List<AbacusStep> abacusSteps, List<int[]> steps = null)
        {
            this.abacusSteps = abacusSteps;
            this.steps = steps;
        }
    }

    /// <summary>
    /// One hand move; number is the signed change applied to the shown value.
    /// </summary>
    public class AbacusStep
    {
        public int number;
        public bool useTwoHands;
        public bool rightHand;
        public bool reset;

        /// <summary>
        /// Defaults give a right-hand move that needs the other hand to be idle.
        /// </summary>
        public AbacusStep(int number, bool rightHand = true, bool useTwoHands = false, bool reset = false)
        {
            this.number = number;
            this.rightHand = rightHand;
            this.useTwoHands = useTwoHands;
            this.reset = reset;
        }
    }
}
