using System;
using System.Collections.Generic;

namespace Chaos.EnumExtensions
{
    public static class EnumExtension
    {
        /// <summary>
        /// Every declared value of the flags enum that is set in the given value. Zero (None) is
        /// always among them, and a combined name (Everything) is when all its bits are set; the
        /// callers skip those two themselves.
        /// </summary>
        public static IEnumerable<T> GetActiveFlags<T>(this T value) where T : struct, Enum
        {
            foreach (T flag in Enum.GetValues(typeof(T)))
            {
                if (value.HasFlag(flag)) { yield return flag; }
            }
        }

        /// <summary>
        /// True when every bit of flag is set in value.
        /// </summary>
        public static bool HasFlag<T>(T value, T flag) where T : struct, Enum
        {
            ulong bits = Convert.ToUInt64(value);
            ulong flagBits = Convert.ToUInt64(flag);
            return (bits & flagBits) == flagBits;
        }
    }
}
