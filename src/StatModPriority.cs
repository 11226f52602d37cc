/// <summary>
/// Priority values for stat mods set by status effects and enemy skills. Mods of one type are
/// applied in order of priority, lower first, and the one applied last decides a bool or override
/// value, so a higher value wins over the default (Globals.varStatDefaultPriority, 10).
/// </summary>
public static class StatModPriority
{
    /// <summary>
    /// Status-effect mods (e.g. a slow) that swap a stat's speed for a while; after the default
    /// mods, below skill mods.
    /// </summary>
    public const int SWAP = 20;
    /// <summary>
    /// Mods held by an ultimate skill for its duration; they win over every lower mod of their type.
    /// </summary>
    public const int Ultimate = 90;
}
