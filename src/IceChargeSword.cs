/*
 * Handles the sword used by an ice charge skill: Init applies skill data and the empowered
 * scaling, Swing plays the cut and records whether it was charged, and CreateIceBurst places a
 * burst along the attack vector. CreateIceBurst does nothing unless Swing(true) ran first.
 * EndAttack and Reset end or detach the sword, and EndAttack shatters at whichever blade is
 * active.
 */
using UnityEngine;
using UnityEngine.UI;

public class IceChargeSword : MeleeAttackObject
{
    private static float empScale = 1.25f;
    private static GameObject prefab = null;
    /// <summary>
    /// Loaded from the bundle on first access and then cached in the static field; `new` hides the
    /// base class Prefab.
    /// </summary>
    public static new GameObject Prefab
    {
        get { return prefab ?? (prefab = ChaosBundle.Get("Assets/Prefabs/PlayerSkills/IceChargeSword.prefab")); }
    }

    // Variables - Public
    public Transform baseSwordTrans;
    public Transform chargeSwordTrans;

    // Variables - Private
    private string skillCat = string.Empty;
    private string skillID = string.Empty;
    private int burstLevel = 4;
    private float burstRadius = 2.0f;
    private float rangeMultiplier = 1.0f;
    private bool isEmpowered = false;
    private bool isPrimary = false;
    private bool isCharged = false;
    private Vector2 currentPosition;

    /// <summary>
    /// Multipliers compound from their field values, so this expects a freshly created sword.
    /// Example: empowered and primary gives rangeMultiplier 1.0 → 1.25, burstRadius 2.0 → 2.5, and
    /// burstLevel 4 → 5.
    /// </summary>
    public void Init(string givenCat, string givenID, int givenLevel, Vector2 givenVector, bool givenEmp, bool givenPrimary, bool isDouble)
    {
        skillCat = givenCat;
        skillID = givenID;
        attackVec = givenVector;
        attack.SetAttackInfo(skillCat, skillID, givenLevel);
        attack.knockbackOverwriteVector = attackVec;
        isEmpowered = givenEmp;
        isPrimary = givenPrimary;

        if (isEmpowered && isPrimary)
        {
            rangeMultiplier *= empScale;
            burstRadius     *= empScale;
            burstLevel = 5;
        }
        // isDouble decides only whether the second blade is shown at first; Swing sets it again
        // from the charge flag.
        chargeSwordTrans.gameObject.SetActive(isDouble);
    }

    public void OnCharged()
    {
        anim.Play("FullCharge");

        SoundManager.PlayWithDistAndSPR("IceFormQuick", transform.position);
    }
    /// <summary>
    /// Empowered swings grow the current scale, by 1.125 when charged and 1.25 when not. A charged
    /// swing sets isCharged, which CreateIceBurst requires, and sets endAnimTime to 1.25.
    /// </summary>
    public void Swing(bool givenCharge)
    {
        useAnimTime = true;
        anim.Play("Swing", -1, 0.0f);

        if (isEmpowered)
        {
            transform.localScale *= givenCharge ? 1.125f : 1.25f;

            SoundManager.PlayWithDistAndSPR("IceSwordSwing", currentPosition);
        }
        else
            SoundManager.PlayWithDistAndSPR("IceDaggerBasic", transform.position, 0.85f);

        chargeSwordTrans.gameObject.SetActive(givenCharge);

        if (givenCharge)
        {
            isCharged   = true;
            endAnimTime = 1.25f;
        }
    }
    /// <summary>
    /// forceEnd runs the full EndAttack with its shatter effect; otherwise the sword is only
    /// unparented.
    /// </summary>
    public void Reset(bool forceEnd)
    {
        if (forceEnd)
            EndAttack();
        else
            transform.SetParent(null);
    }

    public override void EndAttack()
    {
        // The shatter comes from the charged blade's position once a charged swing has happened,
        // and from the base blade otherwise.
        PoolManager.GetPoolItem<ParticleEffect>("IcicleBreakEffect").Emit(5, (isCharged ? chargeSwordTrans.position : baseSwordTrans.position));
        SoundManager.PlayAudioWithDistance("IceBreak", transform.position, null);

        base.EndAttack();
    }
    /// <summary>
    /// Only a charged, primary sword makes a burst. The linecast stops at upper walls and
    /// obstacles. Example: givenRange 4 on an empowered primary sword aims 4 × 1.25 = 5 units along
    /// attackVec. currentPosition keeps the final point.
    /// </summary>
    public void CreateIceBurst(float givenRange)
    {
        if (!isCharged)
            return;

        if (isPrimary)
        {
            currentPosition = Globals.GetLinecastVector(transform.position, (Vector2)transform.position + (attackVec * givenRange * rangeMultiplier), ChaosCollisions.layerUpperWallAndObst);
            IceBurst burst  = IceBurst.CreateBurst(currentPosition, skillCat, skillID, burstLevel, burstRadius);

            burst.attack.knockbackOverwriteVector   = attackVec;
            // The burst's attack object gets a NegateProjectiles component tagged with the same
            // skill category.
            burst.attack.gameObject.AddComponent<NegateProjectiles>().skillCategory = skillCat;

            SoundManager.PlayWithDistAndSPR("IceSolidify", currentPosition, 0.9f);
        }
    }
}
