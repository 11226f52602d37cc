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
}
