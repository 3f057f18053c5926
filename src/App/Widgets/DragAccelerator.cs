/*
 * Turns a stream of stick deflections into a speed multiplier that grows while input keeps pushing
 * the same way at steady or rising strength. It resets to 1 for inputs of magnitude under 0.5, a
 * change of sign, or a weaker push. The caller gets the factor, or its square when quadratic is
 * set.
 */
using Utilities;

namespace App.Widgets
{
    public class DragAccelerator
    {
        private float lastInput;
        private float factor;
        private float power;

        private bool quadratic;

        public DragAccelerator(float power = 1f, bool quadratic = true)
        {
            lastInput = 0;
            factor = 1;
            this.power = power;
            this.quadratic = quadratic;
        }

        public float Accelerate(DisplayProfile profile, float input)
        {
            if (input >= -0.5f && input < 0.5f)
            {
                factor = 1;
            }
            else
                    if (input >= 0 && lastInput <= 0 || input <= 0 && lastInput >= 0)
                {
                    factor = 1;
                }
                else
                        if (input > 0 && input >= lastInput || input < 0 && input <= lastInput)
                    {
                        if (factor < 1)
                        {
                            factor = 1;
                        }
                        // The growth is scaled by DeltaSeconds, so the rate is tied to elapsed time rather
                        // than to the number of updates.
                        factor += power * profile.DeltaSeconds;
                    }
                    else
                    {
                        factor = 1;
                    }

            // Example with power 1, 0.016-second updates and input 1: the first call resets since
            // lastInput is 0, and 59 more calls reach 1.944, returned squared as about 3.78.
            lastInput = input;
            if (quadratic)
            {
                return factor * factor;
            }
            else
            {
                return factor;
            }
        }
    }
}
