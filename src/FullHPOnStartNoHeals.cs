using UnityEngine;

/// <summary>
/// Lowers every active player's health by a -0.2 multiplicative mod and zeroes every heal that
/// passes through their heal-enter event. On each loading-screen completion, it instead calls
/// RestoreHealth on every active player and spawns the health powerup effect on them.
/// SetEventHandlers applies and removes the mod and both subscriptions together.
/// </summary>
public class FullHPOnStartNoHeals : Item {
    public static string staticID = "FullHPOnStartNoHeals";

    private NumVarStatMod healthMod;

    public FullHPOnStartNoHeals() {
        ID = FullHPOnStartNoHeals.staticID;
        category = Category.Defense;
        isCursed = true;
        hubOnly = true;
        healthMod = new NumVarStatMod(ID, -0.2f, 10, VarStatModType.Multiplicative, false);
    }

    public override void Activate() { SetEventHandlers(true); }
    public override void Deactivate() { SetEventHandlers(false); }

    private void SetEventHandlers(bool givenStatus) {
        foreach (Player player in GameController.activePlayers) {
            if (player == null) { continue; }
            player.health.healthStat.Modify(healthMod, givenStatus);
            // Removing first keeps one heal handler per player across repeated activation.
            player.health.healEnterEventHandlers -= OnHealEnter;
            if (givenStatus == true) { player.health.healEnterEventHandlers += OnHealEnter; }
        }

        // The load-complete event lives on the shared loading screen, so one subscription covers
        // all players.
        GameController.loadingScreen.loadCompleteEventHandlers -= OnLoadComplete;
        if (givenStatus == true) {GameController.loadingScreen.loadCompleteEventHandlers += OnLoadComplete;}
    }

    /// <summary>
    /// The amount comes by ref, so setting it to 0 cancels the heal for the caller.
    /// </summary>
    private void OnHealEnter(ref int healAmount) { healAmount = 0; }

    private void OnLoadComplete() {
        // The loop runs over the players active at load time, not those present when the item was
        // activated.
        foreach (Player player in GameController.activePlayers) {
            if (player == null) { continue; }
            player.health.RestoreHealth(1, true, true, true, false);
            Globals.ChaosInst<Transform>(HealthPowerup.EffectPrefab, player.transform, player.transform.position);
        }
    }
}
