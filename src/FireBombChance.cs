/// <summary>
/// Gives a 10% chance of spawning a fire bomb on an enemy whenever the parent player's skill
/// category damages it. The handler hangs on the global actual-damage event, so it sees every hit
/// in the game and filters down to the owner's hits. Bombs are spawned under the explosive-charge
/// skill ID.
/// </summary>
public class FireBombChance : Item {
    public static string staticID = "FireBombChance";

    private float fireBombChance = 0.1f;

    public FireBombChance() {
        ID = FireBombChance.staticID;
        category = Category.Offense;
    }

    public override void Activate() {        
        SetParentAsPlayer();
        if (parentPlayer == null) { return; }

        Health.globalTakeDamageActualHandlers += OnTakeDamage;
    }

    public override void Deactivate() {
        // Activate only subscribes when a parent player exists, so there is nothing to remove
        // otherwise.
        if(parentPlayer == null) { return; }
        Health.globalTakeDamageActualHandlers -= OnTakeDamage;
    }

    public void OnTakeDamage(AttackInfo givenAtkInfo, Entity attackEntity = null, 
                             Entity hurtEntity = null) {

        // Bomb damage carries this explosive-charge ID, so this check stops bombs from rolling for
        // further bombs.
        if (givenAtkInfo.skillID == Player.UseExplosiveCharge.staticID) { return; }
        // only want to explode on own hits
        if (!(hurtEntity is Enemy)  || !(attackEntity is Player) ||
            parentPlayer == null    || parentPlayer.skillCategory != givenAtkInfo.skillCategory) { return; }            
        
        // Random.value lies in [0, 1], so about 10% of hits pass. For example, 0.07 spawns a bomb
        // and 0.4 does not.
        if (UnityEngine.Random.value > fireBombChance) { return; }
        FireBomb.SpawnFireBomb(hurtEntity.hurtBoxTransform.position, parentPlayer.skillCategory,
                               Player.UseExplosiveCharge.staticID, hurtEntity, 0.8f, false);
    }
}
