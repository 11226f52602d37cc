/// <summary>
/// Collects small shared enums for elements, room and chest kinds, facing, emotes, input directions
/// and stat modifier modes, plus a flag set of map directions. Most use default numbering from
/// zero, while a few pin explicit values.
/// </summary>
public enum ElementType { Fire = 0, Water = 1, Air = 2, Lightning = 3, Earth = 4, Neutral = 5, Chaos = 6, Ice = 7, Plant = 8, Poison = 9 }
public enum RoomType { Standard, Survival, Challenge, Treasure, Start, Exit, ItemStore, SkillStore, RandomSurvival, FloorPlan, Hallway, End, Misc, Party }
public enum TreasureChestType { Standard, Mini, MiniBoss, Boss, Elemental, Party }
public enum StopwatchState { Done = -1, Running = 0, Ready = 1, NotRunning = 2 }
public enum DecorationMode { Room, Global }
public enum CritType { Default, Heal }
public enum FacingDirection { Up, Right, Down, Left, Neutral }
public enum EmoteType { EvilLaugh, AwwYis, Alert, Laugh, Hmm, Aaahh, Hum, Urgh, OMG, No, None, Woo, Heart, Correct, Wrong, Reward, MenuError, Charm, Idle, Happy, Sad, Idea, Story, Scientific, Warning }
public enum RockDebrisType { Default, Light, Dark }
public enum OverheadNumberIcon { None, DamageUp, DamageDown }
public enum CoinPickupState {NONE, START, WAIT, MAIN, END}
/// <summary>
/// Values are spaced by ten, running down from Default at 60 to Debug at 0.
/// </summary>
public enum EmpowerModPriority {  Default = 60, Item1 = 50, Item0 = 40, ItemNegative = 20, Override = 10, Debug = 0 }
public enum PoisonType { Green, DarkGreen, Purple }
public enum FloorCrackEffectType { Default, Medium, Small }
public enum InputDirection { None, Up, Down, Left, Right }
public enum HitSparkType { Small, Medium, Large }
/// <summary>
/// Custom is pinned at 8, so the values between LateMultiplicative (4) and it are unused.
/// </summary>
public enum VarStatModType { Override, OverrideWithMods, Multiplicative, Additive, LateMultiplicative, Custom = 8 }

/// <summary>
/// West, East, South and North take one bit each, and Everything (15) is all four of them ORed
/// together.
/// </summary>
[System.Flags]
public enum MapDirections
{
    None = 0,
    West = 1,
    East = 2,
    South = 4,
    North = 8,
    Everything = 15
}
