/// <summary>
/// A base item that hooks into the owning player's status apply and remove events. Subclasses
/// choose which events to use through the two flags and override the matching virtual handlers.
/// </summary>
public class DotEventItem : Item {
  /// <summary>
  /// The flags are read only inside SetEventHandlers, so they must be set before activation to take
  /// effect.
  /// </summary>
  public bool activateOnApply = false;
  public bool activateOnRemove = false;

  public DotEventItem() : base() {}

  public override void Activate() {
    SetEventHandlers(true);
  }

  public override void Deactivate() {
    SetEventHandlers(false);
  }

  public virtual void SetEventHandlers(bool givenStatus) {
    // Non-player holders, and players without a dot manager, are left unsubscribed on both
    // activation and deactivation.
    if (!SetParentAsPlayer() || parentPlayer.dotManager == null)
      return;

    // Both handlers are always removed first, so a flag that has been turned off takes effect on
    // the next activation.
    parentPlayer.statusApplyEventHandlers -= OnDotApply;
    parentPlayer.statusRemoveEventHandlers -= OnDotRemove;

    if (givenStatus == true) {
      if (activateOnApply)
        parentPlayer.statusApplyEventHandlers += OnDotApply;

      if (activateOnRemove)
        parentPlayer.statusRemoveEventHandlers += OnDotRemove;
    }
  }

  public virtual void OnDotApply(ElementType givenElement) {}

  public virtual void OnDotRemove(ElementType givenElement) {}
}
