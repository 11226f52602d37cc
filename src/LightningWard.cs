/*
 * A lightning ward plays a burst, a LightningStrike and a sound when it appears, and again on each
 * pulse after the first. Each override calls the Ward base version first, so base behaviour always
 * runs before the lightning effects. Strikes are spawned under the ward's parent at spawnPosition.
 */
using UnityEngine;
// This is the core script for the lightning ward.
public class LightningWard : Ward
{
    #region Static Variables

    private static GameObject prefab;

    #endregion

    #region Static Properties

    public static GameObject Prefab =>
        prefab ?? (prefab = ChaosBundle.Get("Assets/Prefabs/AreaEffects/LightningWard.prefab"));

    #endregion

    #region Ward Methods

    public override void Awake()
    {
        base.Awake();
        // Set after base.Awake, so this element stands over any value the base assigns.
        element = ElementType.Lightning;
    }

    public override void Start()
    {
        base.Start();
        LightningBurst.CreateBurst((Vector3)spawnPosition, string.Empty, string.Empty, 1, attackCollider.radius,
            false);
        Globals.ChaosInst<LightningStrike>(LightningStrike.Prefab, transform.parent,
            (Vector3)spawnPosition);
        SoundManager.PlayAudioWithDistance("BoltClaymore", spawnPosition, overrideVol: 1.25f);
    }

    /// <summary>
    /// The first pulse returns before base.OnPulseActivate, so the base pulse logic is also skipped
    /// once, since Start has already shown the opening effects.
    /// </summary>
    public override void OnPulseActivate()
    {
        // Don't do an entire attack cycle on the initial frame.
        if (isFirstAtk)
        {
            isFirstAtk = false;
            return;
        }

        base.OnPulseActivate();
        LightningBurst.CreateBurst((Vector3)spawnPosition, string.Empty, string.Empty, 1, attackCollider.radius,
            false);
        Globals.ChaosInst<LightningStrike>(LightningStrike.Prefab, transform.parent,
            (Vector3)spawnPosition);
        PoolManager.GetPoolItem<ParticleEffect>("LightningAuraEffect").Emit(3,
            (Vector3)(spawnPosition + Vector2.up), LightningAuraEffect.SmallLongAuraOverride);
        SoundManager.PlayWithDistAndSPR("StaticCrackle", spawnPosition, 1f);
    }

    public override void DestroyWard()
    {
        base.DestroyWard();
        SoundManager.PlayWithDistAndSPR("LightningBurst", spawnPosition, 1f);
    }

    #endregion

    /// <summary>
    /// Starts true and is cleared by the first pulse.
    /// </summary>
    private bool isFirstAtk = true;
}
