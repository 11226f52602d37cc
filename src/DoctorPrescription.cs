/// <summary>
/// Applies a 0.5 multiplicative mod to the holder's heal modifier stat while the item is held, and
/// removes it again when the item is let go.
/// </summary>
public class DoctorPrescription : Item {
  public static string staticID = "DoctorPrescription";

  private NumVarStatMod healMod;

  public DoctorPrescription() {
    ID = DoctorPrescription.staticID;

    category = Item.Category.Defense;
    combineOnly = true;

    // Base stat value percentage increments
    healMod = new NumVarStatMod(/* givenID = */ ID, 0.5f,
        /* givenPriority = */ 10, VarStatModType.Multiplicative);
  }

  protected override string ExtraInfo {
    get { return PercentToStr(healMod, "+"); }
  }

  public override void Activate() {
    SetModStatus(true);
  }

  public override void Deactivate() {
    SetModStatus(false);
  }

  private void SetModStatus(bool givenStatus) {
    // With no parent entity, nothing is applied. The health component is assumed to exist.
    if (parentEntity != null)
      parentEntity.health.healModifierStat.Modify(healMod, givenStatus);
  }
}
