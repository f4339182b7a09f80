namespace DalreLor.Shared.Utils
{
    /// <summary>
    /// Seeded pseudo-random generator (Park-Miller minimal standard, multiplier 16807, modulus
    /// 2^31 - 1): the same seed always gives the same sequence, whatever the platform.
    /// </summary>
    public class Random
    {
        private const uint Modulus = 2147483647;
        private const uint Multiplier = 16807;

        /// <summary>
        /// The generator's state; setting it restarts the sequence. 0 is treated as 1, since the
        /// multiplicative step would otherwise stay at 0.
        /// </summary>
        public uint seed = 1;

        /// <summary>
        /// Advances the sequence and returns the new value, in [1, 2^31 - 2].
        /// </summary>
        public uint NextInt()
        {
            ulong state = seed % Modulus;
            if (state == 0)
                state = 1;
            seed = (uint)(state * Multiplier % Modulus);
            return seed;
        }

        /// <summary>
        /// A whole number between min and max, both included; for example (1, 2) gives 1 or 2.
        /// </summary>
        public int NextIntRange(int min, int max)
        {
            long span = (long)max - min + 1;
            return (int)(min + (long)(span * NextDouble()));
        }

        /// <summary>
        /// A number between min and max.
        /// </summary>
        public float NextFloatRange(float min, float max)
        {
            return min + (max - min) * (float)NextDouble();
        }

        // In (0, 1): never 0 or 1, so NextIntRange never passes max.
        private double NextDouble()
        {
            return (double)NextInt() / Modulus;
        }
    }
}
