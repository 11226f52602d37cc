using System.Collections.Generic;

namespace Chaos
{
    /// <summary>
    /// The list and array helpers for files that import only the Chaos namespace. Where a file also
    /// imports Chaos.ListExtensions or Chaos.ArrayExtensions, their List/array versions are the
    /// closer match and are the ones used; these give the same results.
    /// </summary>
    public static class CollectionExtension
    {
        /// <summary>
        /// A random entry from startIndex up to, not including, endIndex; -1 means the end. An empty
        /// range gives the default value.
        /// </summary>
        public static T GetRandomValue<T>(this IList<T> list, int startIndex = 0, int endIndex = -1)
        {
            if (list == null) { return default(T); }
            if (endIndex < 0 || endIndex > list.Count) { endIndex = list.Count; }
            if (startIndex < 0) { startIndex = 0; }
            if (startIndex >= endIndex) { return default(T); }
            return list[UnityEngine.Random.Range(startIndex, endIndex)];
        }

        /// <summary>
        /// Drops the entries that are null, including engine objects that have been destroyed.
        /// </summary>
        public static void RemoveNullValues<T>(this IList<T> list)
        {
            if (list == null) { return; }
            for (int i = list.Count - 1; i >= 0; i--)
            {
                T value = list[i];
                UnityEngine.Object unityObject = value as UnityEngine.Object;
                if (value == null || (!ReferenceEquals(unityObject, null) && unityObject == null))
                {
                    list.RemoveAt(i);
                }
            }
        }
    }
}
