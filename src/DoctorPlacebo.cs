/// <summary>
/// A CritChanceUp variant that swaps in a 12% additive crit mod. Every time the mod is switched on
/// or off, it also records that state for the owning player in a static array indexed by player ID.
/// </summary>
public class DoctorPlacebo : CritChanceUp {
  public static string staticID = "DoctorPlacebo";
  /// <summary>
  /// Has one slot per possible player and is shared by all instances.
  /// </summary>
  public static bool[] placeboStatus = new bool[GameController.maxPlayerCount];

  public DoctorPlacebo() {
    ID = DoctorPlacebo.staticID;

    category = Item.Category.Offense;
    combineOnly = true;

    // Base stat value percentage increments
    critMod = new NumVarStatMod(/* givenID = */ ID, 0.12f,
        /* givenPriority = */ 10, VarStatModType.Additive);
  }

  protected override string ExtraInfo {
    get { return PercentToStr(critMod, "+"); }
  }

  public override void SetModStatus(bool givenStatus) {
    base.SetModStatus(givenStatus);

    if (SetParentAsPlayer()) {
      // Updated only when the holder is a player. The base mod change has already happened by this
      // point.
      DoctorPlacebo.placeboStatus[parentPlayer.playerID] = givenStatus;
    }
  }
}
