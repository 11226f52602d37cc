using UnityEngine;

public partial class Player : Entity {
    /// <summary>
    /// The combo set-up shared by the basics that fire projectiles on each of three hits
    /// (AirSpinBasic, AquaCrestBasic, AirDartBasic), with the timings of ThunderOrbBasic: the
    /// attack object is neither parented to the hero nor destroyed on exit.
    /// </summary>
    static void SetProjectileBasicCombo(MeleeAttackState state) {
        state.isBasic = true;
        state.isProjectileSkill = true;

        state.setParent = false;
        state.destroyAttackObjectOnExit = false;

        state.maxComboCount = 3;
        state.animStartTime = 0.2f;
        state.animExecTime = 0.3f;

        state.baseCancelThreshold = 0.45f;
        state.finalCancelThreshold = 0.55f;
        state.baseRunThreshold = 0.65f;
        state.finalRunThreshold = 0.7f;
        state.baseExitThreshold = 1;
        state.finalExitThreshold = 1;
    }

    /// <summary>
    /// Fires one of such a combo's projectiles from givenPosition along givenVector: a quarter unit
    /// ahead, turned along it, knocking back along it, and hitting harder on the final hit.
    /// </summary>
    static T FireComboProjectile<T>(MeleeAttackState state, GameObject prefab, Vector2 givenPosition, Vector2 givenVector) where T : Projectile {
        T projectile = (T)Projectile.CreateProjectile(state.parent, prefab,
            givenPosition + givenVector * 0.25f, Globals.GetRotationQuaternion(givenVector));

        projectile.attackBox.SetAttackInfo(state.parent.skillCategory, state.skillID, state.calcComboCounter == 0 ? 2 : 1);
        projectile.attackBox.knockbackOverwriteVector = givenVector;
        projectile.moveVector = givenVector;
        projectile.UpdateCalculatedDamage();
        return projectile;
    }
}
