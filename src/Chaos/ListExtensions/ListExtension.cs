using System.Collections.Generic;

namespace Chaos.ListExtensions
{
    public static class ListExtension
    {
        /// <summary>
        /// Puts the entries in a random order in place (Fisher-Yates, on the engine's random so a
        /// seeded run repeats).
        /// </summary>
        public static void Shuffle<T>(this List<T> list)
        {
            if (list == null) { return; }
            for (int i = list.Count - 1; i > 0; i--)
            {
                int j = UnityEngine.Random.Range(0, i + 1);
                T temp = list[i];
                list[i] = list[j];
                list[j] = temp;
            }
        }

        /// <summary>
        /// A random entry from startIndex up to, not including, endIndex; -1 means the end of the
        /// list. An empty range gives the default value.
        /// </summary>
        public static T GetRandomValue<T>(this List<T> list, int startIndex = 0, int endIndex = -1)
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
        public static void RemoveNullValues<T>(this List<T> list)
        {
            if (list == null) { return; }
            list.RemoveAll(IsNull);
        }

        private static bool IsNull<T>(T value)
        {
            if (value == null) { return true; }
            UnityEngine.Object unityObject = value as UnityEngine.Object;
            return !ReferenceEquals(unityObject, null) && unityObject == null;
        }
    }
}
