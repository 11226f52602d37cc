/*
 * Fades the projectile's knockback over its flight, then plays a fade before the base reset. Start
 * saves the initial knockback multiplier. The first ResetProjectile starts a 0.25-second
 * stopwatch, plays Fade and cuts speed to one eighth. Only a later call reaches the base reset.
 */
using UnityEngine;

public class AeroRipple : Projectile {
    private static GameObject prefab;
    public static GameObject Prefab {
        get {
            return prefab ?? (prefab = ChaosBundle.Get("Assets/Prefabs/Projectiles/AeroRipple.prefab"));
        }
    }

    private float initKBMulti;
    private float lerpValue;
    private bool lerpCompleted;
    private bool fadeCalled;

    public override void Start() {
        base.Start();
        if (attackBox.atkInfo != null) {
            initKBMulti = attackBox.atkInfo.knockbackMultiplier;
        }
    }

    public override void ResetProjectile() {
        if (fadeCalled == false) {
            fadeCalled = true;
            flyStopwatchID = ChaosStopwatch.Begin(0.25f, false);
            anim.Play("Fade", -1, 0);
            moveSpeed *= 0.125f;
        } else {
            base.ResetProjectile();
        }
    }

    private void LateUpdate() {
        if (lerpCompleted == true) {
            return;
        }

        // At 50% elapsed, (1 − 0.5)³ − 0.125 = 0, so knockback reaches zero halfway and LateUpdate
        // stops adjusting it.
        lerpValue = Mathf.Pow(1f - ChaosStopwatch.GetTimePercentage(flyStopwatchID), 3f) - 0.125f;
        if((attackBox != null) && (attackBox.atkInfo != null)) {
            attackBox.atkInfo.knockbackMultiplier = Mathf.Lerp(0f, initKBMulti, lerpValue);
        }

        lerpCompleted = (lerpValue <= 0f);
    }
}
