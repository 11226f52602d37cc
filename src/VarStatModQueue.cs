/// <summary>
/// Named priority levels for the mods that a VarStat layers. The stat sorts its mods by type and
/// then by priority, lower first, and of several mods of one type the one applied last decides
/// (see VarStat.cs, BoolVarStatMod.cs), so the highest priority value wins.
/// </summary>
public static class VarStatModQueue
{
    public static class Priority
    {
        /// <summary>
        /// The highest level a mod takes: applied after every other mod of its type (the default
        /// is Globals.varStatDefaultPriority, 10).
        /// </summary>
        public const int Max = 99;
    }
}
