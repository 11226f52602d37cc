using System.Collections.Generic;

namespace Chaos.DictionaryExtensions
{
    public static class DictionaryExtension
    {
        /// <summary>
        /// The value stored under key, cast to T; a missing key gives the default value. A stored
        /// value of another type throws InvalidCastException (StatData relies on this to tell a
        /// per-level list from a single value).
        /// </summary>
        public static T GetValue<T>(this Dictionary<string, object> dict, string key)
        {
            object value;
            if (dict == null || !dict.TryGetValue(key, out value))
            {
                return default(T);
            }
            return (T)value;
        }
    }
}
