/// <summary>
/// Named skill levels for Attack.SetAttackInfo / ChangeAttackInfoLevel / GetAtkInfoAtLevel, which
/// count from 1 (the default level of a skill's attack info).
/// </summary>
public static class AtkLevel
{
    public const int Level2 = 2;
    public const int Level3 = 3;
}
