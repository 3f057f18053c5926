/*
 * Exposes one shared RandomGenerator through static methods, so every caller draws from the same
 * sequence. The generator is crypto-seeded when the class is initialized. ReseedWith replaces that
 * with a fixed seed, which makes later draws repeatable.
 */
namespace Utilities
{
    public static class RandomHelper
    {
        public static void Reseed()
        {
            generator.Reseed();
        }

        public static void ReseedWith(uint seed)
        {
            generator.ReseedWith(seed);
        }

        public static uint NextUInt()
        {
            return generator.NextUInt();
        }

        public static int NextInt()
        {
            return generator.NextInt();
        }

        public static float NextFloat(float limit, bool randomSign = false)
        {
            return generator.NextFloat(limit, randomSign);

        }

        public static sbyte NextSign()
        {
            return generator.NextSign();
        }

        public static bool NextChance(int odds)
        {
            return generator.NextChance(odds);
        }

        public static int NextIntInRange(int min, int max, bool randomSign = false)
        {
            return generator.NextIntInRange(min, max, randomSign);
        }

        public static float NextFloatInRange(float min, float max, bool randomSign = false)
        {
            return generator.NextFloatInRange(min, max, randomSign);
        }

        public static int NextIntBelow(int limit)
        {
            return generator.NextIntBelow(limit);
        }

        public static uint NextUIntBelow(uint limit)
        {
            return generator.NextUIntBelow(limit);
        }

        public static bool NextCoinFlip()
        {
            // NextIntBelow(2) gives 0 or 1, so this is true on about half the calls.
            return generator.NextIntBelow(2) == 1;
        }

        /// <summary>
        /// Initialized before any static method first uses it, even though it is declared at the
        /// end of the class.
        /// </summary>
        private static RandomGenerator generator = new RandomGenerator();
    }
}
