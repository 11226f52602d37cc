/// <summary>
/// Applies an override mod of 99 to the damage-taken stat of every active player, every existing
/// enemy and every enemy spawned while active. It also scales overdrive progress and overrides the
/// camera shake multiplier. SetModStatus handles both directions with the same mod objects, so
/// removal matches what was added.
/// </summary>
public class FlatDamage : Item { // useless item for testing purposes!
    public static string staticID = "FlatDamage";

    /// <summary>
    /// The mod is static, so one object is attached to every health stat and also used to detach
    /// it.
    /// </summary>
    public static NumVarStatMod damageMod = new NumVarStatMod(staticID, 99.0f, 0, 
                                                              VarStatModType.Override, false);

    private NumVarStatMod camShakeMod;
    private NumVarStatMod odBuildMod;

    public FlatDamage() {
        ID = staticID;
        category = Category.Offense;
        isCursed = true;
        hubOnly = true;

        odBuildMod = new NumVarStatMod(ID, -0.9f, 0, VarStatModType.Multiplicative, false);
        camShakeMod = new NumVarStatMod(ID, 0.01f, 0, VarStatModType.Override, false);
    }

    public override void Activate() { SetModStatus(true); }
    public override void Deactivate() { SetModStatus(false); }

    private void SetModStatus(bool givenStatus) {
        // This covers only players in activePlayers when the call runs.
        foreach (Player player in GameController.activePlayers) {
            if(player == null) { continue; }
            player.health.damageTakenStat.Modify(damageMod, givenStatus);

            StatManager.ModifyAllStatData(odBuildMod, player.skillCategory, 
                                          "overdriveProgressMultiplier", IgnoreStatusConditional, 
                                          givenStatus);
        }

        // Removing before adding keeps one spawn subscription. New enemies get the mod through
        // OnEnemySpawn only while the item is active.
        Enemy.enemySpawnEventHandlers -= OnEnemySpawn;
        if (givenStatus == true) { Enemy.enemySpawnEventHandlers += OnEnemySpawn; }

        // Enemies that already exist are handled here. A missing Enemy component gives null, which
        // ApplyEnemyMods skips.
        for (int i = 0; i < GameController.enemies.Count; i++) {
            if (GameController.enemies[i] == null) { continue; }
            ApplyEnemyMods(GameController.enemies[i].GetComponent<Enemy>(), givenStatus);
        }

        Attack.CamShakeMultiplier.Modify(camShakeMod, givenStatus);
    }

    /// <summary>
    /// Spawns always apply; the handler is detached on Deactivate, so this never runs afterwards.
    /// </summary>
    private void OnEnemySpawn(Enemy givenEnemy) { ApplyEnemyMods(givenEnemy, true); }

    private void ApplyEnemyMods(Enemy givenEnemy, bool givenStatus) {
        if (givenEnemy == null) { return; }
        if (givenEnemy.health == null) { return; }
        givenEnemy.health.damageTakenStat.Modify(damageMod, givenStatus);
    }
}
