/// <summary>
/// Raises all damage stats of the holder's skill category by a multiplicative amount equal to a
/// quarter of the player's health percentage. The amount is recomputed whenever the health stat
/// changes.
/// </summary>
public class DoctorHpDamage : Item {
  public static string staticID = "DoctorHpDamage";

  private NumVarStatMod damageMod;

  public DoctorHpDamage() {
    ID = DoctorHpDamage.staticID;

    category = Item.Category.Offense;
    combineOnly = true;

    // Base stat value percentage increments
    damageMod = new NumVarStatMod(/* givenID = */ ID, 0.0f,
        /* givenPriority = */ 10, VarStatModType.Multiplicative);
  }

  private float DamageValue {
    get {
      // For example, if HealthPercentage returns 0.8, the bonus is 0.2. Without a player, the
      // bonus is 0.
      return parentPlayer == null ? 0.0f :
             parentPlayer.health.HealthPercentage * 0.25f;
    }
  }

  protected override string ExtraInfo {
    get { return PercentToStr(DamageValue, "+"); }
  }

  public override void Activate() {
    SetEventHandlers(true);
  }

  public override void Deactivate() {
    SetEventHandlers(false);
  }

  private void SetEventHandlers(bool givenStatus) {
    // A holder that is not a player gets no handler and no damage mod.
    if (!SetParentAsPlayer())
      return;

    parentPlayer.health.healthStat.statChangedEventHandlers -=
        UpdateModValue;

    if (givenStatus == true) {
      parentPlayer.health.healthStat.statChangedEventHandlers +=
        UpdateModValue;
    }

    // The value is refreshed before ModifyAllStatData, so the mod is applied or removed with the
    // current health-based amount.
    UpdateModValue();
    StatManager.ModifyAllStatData(damageMod, parentSkillCategory, "damage",
                                  IgnoreStatusConditional,  givenStatus);
  }

  private void UpdateModValue() {
    if (parentPlayer != null)
      damageMod.modValue = DamageValue;
  }
}
