/// <summary>
/// Adds a temporary 20% additive armor bonus whenever the holder takes real, non-zero damage. The
/// bonus lasts while a stopwatch runs, and the item bar switches between Active during the buff and
/// Ready otherwise.
/// </summary>
public class DefenseUpOnTakeDamage : OnTakeDamageItem {
  public static string staticID = "DefenseUpOnTakeDamage";

  private NumVarStatMod armorMod;
  private ChaosQuickStopwatch durationStopwatch = new ChaosQuickStopwatch(
      /* givenMaxTime = */ 3.0f);

  public DefenseUpOnTakeDamage() {
    ID = DefenseUpOnTakeDamage.staticID;

    category = Item.Category.Defense;
    activateOnActual = true;

    // Base stat value percentage increments
    armorMod = new NumVarStatMod(/* givenID = */ ID, 0.2f,
        /* givenPriority = */ 10, VarStatModType.Additive);
  }

  /// <summary>
  /// Shows the armor bonus as a percentage with a plus sign.
  /// </summary>
  protected override string ExtraInfo {
    get { return PercentToStr(armorMod, "+"); }
  }

  public override void Activate() {
    base.Activate();
    UpdateItemBar(ItemStatusBar.ItemState.Ready);
  }

  public override void Deactivate() {
    base.Deactivate();
    RemoveFromItemBar();
  }

  public override void OnTakeDamageActual(AttackInfo givenAtkInfo,
                                          Entity givenEnt) {
    // Attacks that deal zero damage, or that have no attack info, never start the buff.
    if (parentEntity != null && givenAtkInfo != null &&
        givenAtkInfo.damage > 0)
      parentEntity.StartCoroutine(StartArmorBuff());
  }

  private System.Collections.IEnumerator StartArmorBuff() {
    // While a buff is already running, this only sets the stopwatch running again and exits. The
    // mod is therefore applied once, by the first coroutine, and removed once when that coroutine
    // finishes.
    if (durationStopwatch.IsRunning == true) {
      durationStopwatch.IsRunning = true;
      yield break;
    }

    durationStopwatch.IsRunning = true;
    UpdateItemBar(ItemStatusBar.ItemState.Active);
    ApplyMod(true);

    while (durationStopwatch.IsRunning == true)
      yield return null;

    UpdateItemBar(ItemStatusBar.ItemState.Ready);
    ApplyMod(false);
  }

  private void ApplyMod(bool givenStatus) {
    // This relies on parentEntity having a health component. Only the parent itself is checked for
    // null.
    if (parentEntity != null)
      parentEntity.health.armorStat.Modify(armorMod, givenStatus);
  }
}
