using System;
using System.Threading;

namespace BelroVio.Library
{
    /// <summary>
    /// A small, fast SplitMix64 generator. Each instance takes the next seed from a shared counter
    /// started at the clock, so properties made together draw different numbers. It keeps its own
    /// state, so the settings that hold it can be serialized.
    /// </summary>
    [Serializable]
    public class QuickAlgorythm
    {
        private static long seedCounter = DateTime.Now.Ticks;
        private ulong state;

        public QuickAlgorythm()
        {
            state = (ulong)Interlocked.Increment(ref seedCounter);
        }

        /// <summary>
        /// Returns a value in [0, 1) from the top 53 bits of the next number.
        /// </summary>
        public double NextDouble()
        {
            ulong z = state += 0x9E3779B97F4A7C15UL;
            z = (z ^ (z >> 30)) * 0xBF58476D1CE4E5B9UL;
            z = (z ^ (z >> 27)) * 0x94D049BB133111EBUL;
            z ^= z >> 31;
            return (z >> 11) * (1.0 / (1UL << 53));
        }
    }
}
