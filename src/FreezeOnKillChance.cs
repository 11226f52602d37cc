using UnityEngine;

/// <summary>
/// On each kill, has a 50% chance of spawning a new frost nova at the victim's position. The nova
/// is attributed to the parent player's skill category under FrostNovaWithOverdrive.skillID, and
/// ice-break particles are shown. Kill events arrive through ModWithKills.HandleKillEvent.
/// </summary>
public class FreezeOnKillChance : ModWithKills {
    public static string staticID = "FreezeOnKillChance";

    private float freezeChance = 0.5f;

    public FreezeOnKillChance() {
        ID = FreezeOnKillChance.staticID;
        category = Category.Offense;
    }

    // extra info -------------------------------------------------------------

    protected override string ExtraInfo { get { return(PercentToStr(freezeChance, "+")); }}

    // methods ----------------------------------------------------------------

    public override void HandleKillEvent(Entity givenEntity, AttackInfo givenInfo) {
        // A roll of 0.3 freezes and 0.7 does not.
        if (UnityEngine.Random.value < freezeChance) {
            FreezeEntity(givenEntity.transform.position);
        }
    }

    private void FreezeEntity(Vector2 givenPosition) {
        // Each success instantiates a new nova with no parent transform. The Vector3 position was
        // converted to Vector2, which drops z.
        FrostNova newNova = Globals.ChaosInst<FrostNova>(FrostNova.Prefab, null, givenPosition);
        newNova.Activate(givenPosition, 6.0f);
        // This is the same skill ID that FrostNovaWithOverdrive uses for its own nova.
        newNova.attack.SetAttackInfo(parentPlayer.skillCategory, FrostNovaWithOverdrive.skillID, 1, false);
        PoolManager.GetPoolItem<ParticleEffect>("IcicleFloorBreakEffect").Emit(200, givenPosition);
        PoolManager.GetPoolItem<ParticleEffect>("IcicleBreakEffect").Emit(50, givenPosition + Vector2.up);
    }
}
