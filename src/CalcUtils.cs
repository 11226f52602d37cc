/// <summary>
/// Calculation helpers for stats.
/// </summary>
public static class CalcUtils
{
    /// <summary>
    /// Priority values for stat mods. Mods of one type are applied in order of priority, lower
    /// first, and an override applied later replaces the value set before it.
    /// </summary>
    public static class CalcPriorities
    {
        /// <summary>
        /// An override that is applied after every other override of its type, so its value is
        /// the one the stat takes (mods of the later types still apply on top).
        /// </summary>
        public const int overrideAbsolute = 99;
    }
}
