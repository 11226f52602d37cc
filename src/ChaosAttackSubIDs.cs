/// <summary>
/// Attack levels used as sub-IDs by the chaos skills' summons (phantoms), cast to int and passed
/// as the skill level of Attack.SetAttackInfo / ChangeAttackInfoLevel. BASE is the default level 1.
/// </summary>
public enum ChaosAttackSubIDs { BASE = 1, BASE_PLUS_TWO = 3, DELAYED_ONE = 4 }
