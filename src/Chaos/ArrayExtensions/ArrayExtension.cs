namespace Chaos.ArrayExtensions
{
    public static class ArrayExtension
    {
        /// <summary>
        /// A random element from startIndex up to, not including, endIndex; -1 means the end of the
        /// array. An empty range gives the default value.
        /// </summary>
        public static T GetRandomValue<T>(this T[] array, int startIndex = 0, int endIndex = -1)
        {
            if (array == null) { return default(T); }
            if (endIndex < 0 || endIndex > array.Length) { endIndex = array.Length; }
            if (startIndex < 0) { startIndex = 0; }
            if (startIndex >= endIndex) { return default(T); }
            return array[UnityEngine.Random.Range(startIndex, endIndex)];
        }

        /// <summary>
        /// A random index from startIndex to the end of the array that differs from excludeIndex
        /// (e.g. the one in use now), so a new pick always changes. When only one index is left,
        /// that index is returned.
        /// </summary>
        public static int GetRandomIndex<T>(this T[] array, int startIndex = 0, int excludeIndex = -1)
        {
            if (array == null || array.Length == 0) { return -1; }
            if (startIndex < 0) { startIndex = 0; }
            if (startIndex >= array.Length) { startIndex = array.Length - 1; }

            bool excludeInRange = excludeIndex >= startIndex && excludeIndex < array.Length;
            int choices = array.Length - startIndex - (excludeInRange ? 1 : 0);
            if (choices <= 0) { return excludeInRange ? excludeIndex : startIndex; }

            int index = startIndex + UnityEngine.Random.Range(0, choices);
            if (excludeInRange && index >= excludeIndex) { index++; }
            return index;
        }

        /// <summary>
        /// Puts the elements in a random order in place (Fisher-Yates, on the engine's random).
        /// </summary>
        public static void Shuffle<T>(this T[] array)
        {
            if (array == null) { return; }
            for (int i = array.Length - 1; i > 0; i--)
            {
                int j = UnityEngine.Random.Range(0, i + 1);
                T temp = array[i];
                array[i] = array[j];
                array[j] = temp;
            }
        }

        /// <summary>
        /// Whether the array holds the value (compared by Equals); a null array holds nothing.
        /// </summary>
        public static bool Contains<T>(this T[] array, T value)
        {
            if (array == null) { return false; }
            return System.Array.IndexOf(array, value) >= 0;
        }
    }
}
