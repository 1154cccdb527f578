/*
 * Tests, sets and clears bits of an int flag word using a long mask. Set results are cast back to
 * int, so mask bits above 31 are dropped.
 */
namespace Belsavel.Core
{
    public static class BitManipulationUtils
    {
        public static bool GetBitValueForFlag(int flags, long mask)
        {
            return (flags & mask) != 0;
        }

        public static int SetBitValueForFlag(int flags, long mask, bool value)
        {
            if (value)
            {
                return (int)(flags | mask);
            }
            return (int)(flags & ~mask);
        }
    }
}
