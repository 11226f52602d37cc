using UnityEngine;

/// <summary>
/// Fires a frost nova at the parent player whenever that player's overdrive becomes ready. Activate
/// subscribes to the overdrive event, creates the nova once and parents it under playerObjTrans.
/// Later activations reuse the same nova. Deactivate unsubscribes and disables the nova without
/// dropping the reference.
/// </summary>
public class FrostNovaWithOverdrive : Item {
    public static string staticID = "FrostNovaWithOverdrive";
    /// <summary>
    /// This string equals FrostAura.staticID, so novas from this item and FreezeOnKillChance use
    /// the FrostAura skill ID.
    /// </summary>
    public static string skillID = "FrostAura"; // used by FreezeOnKillChance

    private ParticleSystem pSys;
    private FrostNova frostNova;

    public FrostNovaWithOverdrive() {
        ID = "FrostNovaWithOverdrive";
        category = Category.Misc;
    }

    public override void Activate() {
        SetParentAsPlayer();
        if (parentPlayer != null) { parentPlayer.overdriveEventHandlers += OverdriveEvent;}
        // The nova is instantiated only on the first activation and reused afterwards.
        if (frostNova == null) { 
            frostNova = Globals.ChaosInst<FrostNova>(FrostNova.Prefab);
        }
        // Skipped when parentPlayer is null, as no handler was subscribed.
        if (parentPlayer != null) { frostNova.transform.SetParent(parentPlayer.playerObjTrans); }
    }

    public override void Deactivate() {
        if (parentPlayer != null) { parentPlayer.overdriveEventHandlers -= OverdriveEvent; }
        frostNova.Disable();
    }

    public void OverdriveEvent(bool ready, bool timedOut = false) {
        // Only a transition to ready fires the nova; timedOut is ignored.
        if (ready == false) { return; }

        frostNova.SetAttackInfo(parentPlayer.skillCategory, skillID, 1);
        frostNova.Activate(parentPlayer.transform.position, 6.0f);
    }
}
