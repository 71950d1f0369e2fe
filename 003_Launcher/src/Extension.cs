/*
 * String truncation helpers, plus a private check on a double's exponent bits.
 */
using System;

namespace Launcher
{
    public static class Extension
    {
        public static string TruncateLongString(this string inputString, int maxChars, string postfix = "...")
        {
            if (maxChars <= 0)
                throw new ArgumentOutOfRangeException(nameof(maxChars));
            if (inputString == null || inputString.Length <= maxChars)
                return inputString;
            return inputString.Substring(0, maxChars) + postfix;
        }

        public static string TruncateLongStringAtWord(this string inputString, int maxChars, string postfix = "...")
        {
            if (maxChars <= 0)
                throw new ArgumentOutOfRangeException(nameof(maxChars));
            if (inputString == null || inputString.Length <= maxChars)
                return inputString;
            // LastIndexOf searches backward from index maxChars, so a space exactly at the limit
            // counts. For "hello world foo" with maxChars 8, the space at 5 wins, giving
            // "hello...". A space at index 0, or none at all, falls back to a hard cut.
            var lastSpaceIdx = inputString.LastIndexOf(" ", maxChars);
            var cutIdx = lastSpaceIdx > 0 ? lastSpaceIdx : maxChars;
            return inputString.Substring(0, cutIdx).Trim() + postfix;
        }

        private static bool IsValidNumber(this double value)
        {
            var bits = BitConverter.DoubleToInt64Bits(value);
            // Keeps only the 11 exponent bits. All zeros means zero or subnormal, all ones means
            // infinity or NaN, and both count as invalid.
            bits &= 0x7FF0000000000000L;
            return bits != 0L && bits != 0x7FF0000000000000L;
        }
    }
}
