/*
 * Turns the 32-bit output of a MersenneTwister into ints, floats, signs, chances and ranged
 * values. Both constructors seed the twister, from crypto bytes or from a given seed. Every method
 * draws through NextUInt, so one seed reproduces the same results for the same sequence of calls.
 */
namespace Utilities
{
    using App.Core;

    public class RandomGenerator
    {
        private MersenneTwister twister = new MersenneTwister();
        /// <summary>
        /// Gates the seeding log messages; as a bool field it starts false.
        /// </summary>
        private bool logSeeding;

        public RandomGenerator()
        {
            Reseed();
        }

        public RandomGenerator(uint seed)
        {
            ReseedWith(seed);
        }

        //Random Standard Init
        public void Reseed()
        {
            if (logSeeding)
            {
                Log2.LogSuccess("Init with random seed.");
            }
            twister.SeedFromCrypto();
        }

        //Random With Seed
        public void ReseedWith(uint seed)
        {
            if (logSeeding)
            {
                Log2.LogSuccess("Init with seed: " + seed);
            }
            twister.Seed(seed);
        }

        //Generate random uint
        public uint NextUInt()
        {
            return twister.NextUInt();
        }

        //Returns random int.
        public int NextInt()
        {
            // NextUInt % 2147483646 yields 0 to 2147483645, which always fits in an int; a draw of
            // 2147483646 maps to 0.
            uint limit = 2147483646u;
            return (int)(NextUInt() % limit);
        }

        /// <summary>
        /// Returns a Random float x, such that 0.0f &lt;= x &lt; limit
        /// </summary>
        /// <returns>Random Float</returns>
        /// <param name="limit">Float limit.</param>
        /// <param name="randomSign">Doing random sign.</param>
        public float NextFloat(float limit, bool randomSign)
        {
            // Chooses a decimal step from the size of limit, draws a whole number of steps below
            // limit, and scales it. For limit 2.5 the step is 0.001 and scaled is 2500, so the
            // result is one of 0, 0.001 … 2.499. A negative limit is treated as its absolute
            // value. A limit below one step (under 0.000001) returns 0.
            int scaled;
            float result = 0f;
            if (limit < 0f)
            {
                limit = -limit;
            }
            if (limit < 0.01f)
            {
                scaled = (int)(limit * 1000000.0f);
                if (scaled == 0)
                {
                    return 0f;
                }
                result = (float)(((long)(NextUInt() % scaled)) * 0.000001);
            }
            else if (limit < 0.1f)
            {
                scaled = (int)(limit * 100000f);
                if (scaled == 0)
                {
                    return 0f;
                }
                result = (float)(((long)(NextUInt() % scaled)) * 0.00001);
            }
            else if (limit < 1f)
            {
                scaled = (int)(limit * 10000f);
                if (scaled == 0)
                {
                    return 0f;
                }
                result = ((long)(NextUInt() % scaled)) * 0.0001f;
            }
            else if (limit < 10f)
            {
                scaled = (int)(limit * 1000f);
                if (scaled == 0)
                {
                    return 0f;
                }
                result = ((long)(NextUInt() % scaled)) * 0.001f;
            }
            else if (limit < 100f)
            {
                scaled = (int)(limit * 100f);
                if (scaled == 0)
                {
                    return 0f;
                }
                result = ((long)(NextUInt() % scaled)) * 0.01f;
            }
            else
            {
                // From 100 upward the step is 1, so limit 150.7 yields a whole number from 0 to
                // 149.
                scaled = (int)limit;
                if (scaled == 0)
                {
                    return 0f;
                }
                result = (long)(NextUInt() % scaled);
            }
            if (result < 0 || result >= limit)
            {
                Log2.LogStep("Function not working properly");
            }
            // The sign takes an extra draw, and an even draw negates the result.
            if (randomSign && (NextUInt() % 2u) == 0)
            {
                result = -result;
            }
            return result;
        }

        public sbyte NextSign()
        {
            // In uint arithmetic, 0 * 2 - 1 wraps to 0xFFFFFFFF, whose low byte cast to sbyte is
            // -1 in an unchecked context; 1 * 2 - 1 is 1. So the result is -1 or 1.
            return (sbyte)(NextUInt() % 2u * 2u - 1u);
        }

        /// <summary>
        /// True unless the draw modulo odds + 1 is 0, so it succeeds about odds times in odds + 1.
        /// Odds 1 is roughly even, and odds 3 is true about three times in four. Odds below 1
        /// always give false.
        /// </summary>
        public bool NextChance(int odds)
        {
            if (odds < 1)
            {
                return false;
            }
            if (((uint)((long)(NextUInt() % (odds + 1)))) > 0)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// For min 3 and max 7 the result is NextIntBelow(4) + 3, which is 3 to 6, so max is
        /// excluded. If min &gt;= max, min is returned, negated on about half the calls when
        /// randomSign is set.
        /// </summary>
        public int NextIntInRange(int min, int max, bool randomSign)
        {
            if (min >= max)
            {
                if (randomSign)
                {
                    if (NextChance(1))
                    {
                        return min;
                    }
                    return -min;
                }
                return min;
            }
            int result = NextIntBelow(max - min) + min;
            if (randomSign && NextChance(1))
            {
                result = -result;
            }
            return result;
        }

        public float NextFloatInRange(float min, float max, bool randomSign)
        {
            if (min >= max)
            {
                if (randomSign)
                {
                    if (NextChance(1))
                    {
                        return min;
                    }
                    return -min;
                }
                return min;
            }
            // NextFloat over a width of max - min gives a value from min to just below max, on the
            // step grid chosen for that width.
            float result = NextFloat(max - min, false) + min;
            if (randomSign && NextChance(1))
            {
                result = -result;
            }
            return result;
        }

        public int NextIntBelow(int limit)
        {
            // NextInt is never negative, so a positive limit gives 0 to limit - 1. A limit of 0
            // throws DivideByZeroException.
            return NextInt() % limit;
        }

        public uint NextUIntBelow(uint limit)
        {
            // A limit of 0 throws DivideByZeroException.
            return NextUInt() % limit;
        }
    }
}
