/*
 * Linear congruential generator; its whole state is the public Seed, so equal seeds repeat the
 * same sequence.
 */
namespace Utilities
{
    public sealed class Randomizer
    {
        public int Seed;

        public int NextInt(int max)
        {
            Seed = 214013 * Seed + 2531011;
            return ((Seed >> 16) & 0x7FFF) % max;
        }
    }
}
