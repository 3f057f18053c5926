/*
 * Generates 32-bit pseudo-random numbers with a Mersenne Twister over a 624-word state. The public
 * Seed and SeedFromCrypto fill that state, from a number or from RNGCryptoServiceProvider bytes.
 * Both set its index to 624, so the next NextUInt regenerates every word before drawing. The
 * private helpers take the state by ref because MtState is a struct; index and the cached Gaussian
 * spare persist only through that reference.
 */
namespace Utilities
{
    using System.Security.Cryptography;
    using System;
    using App.Core;

    internal class MersenneTwister
    {
        private const uint MatrixA = 2567483615u;
        private const int StateSize = 624;
        private const int StateLength = 624;
        private const int ShiftSize = 397;
        private const uint UpperMask = 2147483648u;
        private const uint LowerMask = 2147483647u;

        public void Seed(uint seed)
        {
            SeedState(seed, ref state);
        }

        public void SeedFromCrypto()
        {
            SeedStateFromCrypto(ref state);
        }

        public uint NextUInt()
        {
            return NextUInt(ref state);
        }

        private void SeedState(uint seed, ref MersenneTwister.MtState target)
        {
            // Each word is derived from the one before it as 1812433253 * (w ^ (w >> 30)) + (i +
            // 1), kept to 32 bits, so a given seed always yields the same state. The mask on the
            // first line leaves a uint unchanged.
            seed = (uint)(seed & 4_294_967_295uL);
            for (ulong index = 0; index < 624uL; ++index)
            {
                target.words[index] = seed;
                seed = (uint)((ulong)(1_812_433_253uL * (ulong)(seed ^ (seed >> 30)) + (ulong)index + 1uL) & 4_294_967_295uL);
            }
            target.index = 624;
            target.hasSpare = false;
        }

        private uint MixBits(uint value)
        {
            value += ~(value << 15);
            value ^= (value >> 10);
            value += (value << 3);
            value ^= (value >> 6);
            value += ~(value << 11);
            value ^= (value >> 16);
            return value;
        }

        private void SeedStateFromCrypto(ref MersenneTwister.MtState target)
        {
            FillWithCrypto(target.words);
            // Forcing the top bit of word 0 on means the state is never all zero, whatever bytes
            // the provider returns.
            target.words[0] = (uint)(target.words[0] | 2_147_483_648u);
            target.index = 624;
            target.hasSpare = false;
        }

        private uint NextUInt(ref MersenneTwister.MtState target)
        {
            uint mixed;
            // Regenerates all 624 words once they are used up. The first loop stops at 227 because
            // 227 + 397 = 624 keeps words[k + 397] in range. The second loop reaches back with k -
            // 227, and word 623 wraps to words[0] and words[396]. MatrixA is XORed in only when
            // the mixed word's low bit is 1, since -(mixed & 1) is either 0 or all ones.
            if (target.index == 624)
            {
                int k;
                for (k = 0; k < 227; ++k)
                {
                    mixed = (uint)(target.words[k] & 2_147_483_648u | target.words[k + 1] & 2_147_483_647u);
                    target.words[k] = (uint)((ulong)(target.words[k + 397] ^ (mixed >> 1)) ^ (ulong)-(mixed & 1u) & MatrixA);
                }
                for (; k < 623; ++k)
                {
                    mixed = (uint)(target.words[k] & 2_147_483_648u | target.words[k + 1] & 2_147_483_647u);
                    target.words[k] = (uint)((ulong)(target.words[k + -227] ^ (mixed >> 1)) ^ (ulong)-(mixed & 1u) & MatrixA);
                }
                mixed = (uint)(target.words[623] & 2_147_483_648u | target.words[0] & 2_147_483_647u);
                target.words[623] = (uint)((ulong)(target.words[396] ^ (mixed >> 1)) ^ (ulong)-(mixed & 1u) & MatrixA);
                target.index = 0;
            }
            // Applies a fixed series of shifts and masked XORs to the next stored word. Advancing
            // index makes the regeneration above run again after 624 draws.
            mixed = target.words[target.index++];
            mixed ^= (mixed >> 11);
            mixed = (uint)(mixed ^ (mixed << 7) & 2_636_928_640uL);
            mixed = (uint)(mixed ^ (mixed << 15) & 4_022_730_752uL);
            mixed ^= (mixed >> 18);
            return mixed;
        }

        private int NextPositiveInt(ref MersenneTwister.MtState target)
        {
            return (int)(GenerateUInt(ref target) >> 1);
        }

        private uint GenerateUInt(ref MersenneTwister.MtState target)
        {
            return NextUInt(ref target);
        }

        /// <summary>
        /// Returns a uniform value from 0 to max inclusive. The mask spreads max's top bit
        /// downward, and draws above max are redrawn. For max 5 the mask is 7, so draws of 6 or 7
        /// repeat. A max of 0 returns 0 without drawing.
        /// </summary>
        private uint NextUIntUpTo(uint max, ref MersenneTwister.MtState target)
        {
            uint mask = max;
            if (max == 0)
            {
                return 0;
            }
            mask |= mask >> 1;
            mask |= mask >> 2;
            mask |= mask >> 4;
            mask |= mask >> 8;
            mask |= mask >> 16;
            uint result;
            uint candidate;
            do
            {
                candidate = GenerateUInt(ref target) & mask;
                result = candidate;
            }
            while (candidate > max);
            return result;
        }

        /// <summary>
        /// Combines 27 bits (&gt;&gt; 5) and 26 bits (&gt;&gt; 6) from two draws as high * 2^26 +
        /// low, then divides by 2^53, giving a value in [0, 1) on a 53-bit grid.
        /// </summary>
        private double NextDouble(ref MersenneTwister.MtState target)
        {
            uint high = NextUInt(ref target) >> 5;
            int low = (int)(NextUInt(ref target) >> 6);
            return ((int)high * 67_108_864.0 + low) / 9_007_199_254_740_992.0;
        }

        /// <summary>
        /// Splits each draw into four bytes, low byte first, and rebuilds it with BitConverter,
        /// which reads in machine byte order. The number comes back unchanged on little-endian
        /// hosts and byte-swapped on big-endian ones.
        /// </summary>
        private void FillFromState(uint[] values, ref MersenneTwister.MtState target)
        {
            for (int index = 0; index < values.Length; ++index)
            {
                uint number = NextUInt(ref target);
                byte[] bytes = new byte[4];
                bytes[0] = (byte)(number & 255u);
                bytes[1] = (byte)(number >> 8 & 255u);
                bytes[2] = (byte)(number >> 16 & 255u);
                bytes[3] = (byte)(number >> 24 & 255u);
                values[index] = BitConverter.ToUInt32(bytes, 0);
            }
        }

        private static RNGCryptoServiceProvider cryptoProvider = new RNGCryptoServiceProvider();

        private void FillWithCrypto(uint[] values)
        {
            byte[] bytes = new byte[4 * values.Length];
            cryptoProvider.GetBytes(bytes);
            for (int index = 0; index < values.Length; ++index)
            {
                values[index] = BitConverter.ToUInt32(bytes, index * 4);
            }
        }

        private void FillWithCryptoThenState(uint[] values, ref MersenneTwister.MtState target)
        {
            FillWithCrypto(values);
            FillFromState(values, ref target);
        }

        /// <summary>
        /// Polar method: draws points in [-1, 1) squared until one lies strictly inside the unit
        /// circle and off the origin, where the log would be infinite, then derives two normal
        /// values. The second is cached in spare and returned by the next call without drawing.
        /// </summary>
        private double NextGaussian(ref MersenneTwister.MtState target)
        {
            double factor;
            if (target.hasSpare)
            {
                target.hasSpare = false;
                return target.spare;
            }
            double x;
            double y;
            double radiusSquared;
            do
            {
                x = 2.0d * NextDouble(ref target) - 1.0d;
                y = 2.0d * NextDouble(ref target) - 1.0d;
                radiusSquared = x * x + y * y;
            }
            while (radiusSquared >= 1.0d || radiusSquared == 0.0d);
            factor = Math.Sqrt(-2.0d * Math.Log(radiusSquared) / radiusSquared);
            target.hasSpare = true;
            target.spare = factor * x;
            return factor * y;
        }

        private MersenneTwister.MtState state = new MersenneTwister.MtState { words = new uint[624], index = 0, hasSpare = false, spare = 0.0d };

        private struct MtState
        {
            public uint[] words;
            public int index;
            public bool hasSpare;
            public double spare;
        }
    }
}
