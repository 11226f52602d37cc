/// <summary>
/// Gives an 8% chance of spawning a fire bomb when one of the parent player's basic skills deals
/// damage. The bomb uses the hit's knockback vector. Activate and Deactivate share SetModStatus,
/// which detaches the global handler and then reattaches it only when enabling. This keeps at most
/// one subscription per instance.
/// </summary>
public class FireBombChanceOnBasic : Item {
    public static string staticID = "FireBombChanceOnBasic";
    private const float BombChance = 0.08f;
    
    public FireBombChanceOnBasic() {
        ID = FireBombChanceOnBasic.staticID;
        category = Category.Offense;
    }

    // extra info -------------------------------------------------------------

    protected override string ExtraInfo { get { return(PercentToStr(BombChance, "+")); } }

    // methods ----------------------------------------------------------------

    public override void Activate() { SetModStatus(true); }
    public override void Deactivate() { SetModStatus(false); }

    private void SetModStatus(bool givenStatus) {
        SetParentAsPlayer();

        // Removing first means that repeated Activate calls never stack the handler, and that
        // Deactivate only needs this line.
        Health.globalTakeDamageActualHandlers -= OnTakeDamage;
        if (givenStatus == true) { Health.globalTakeDamageActualHandlers += OnTakeDamage; }
    }

    private void OnTakeDamage(AttackInfo givenAtkInfo, Entity attackEntity = null, 
                              Entity hurtEntity = null) {
        // Hits from another skill category are dropped before the skill dictionary lookups.
        if (givenAtkInfo.skillCategory != parentPlayer.skillCategory) { return; }
        // is this a basic of this player?
        if (parentPlayer.skillsDict.ContainsKey(givenAtkInfo.skillID) == false) { return; }
        if (parentPlayer.skillsDict[givenAtkInfo.skillID].isBasic == false) { return; }

        // With a threshold of 0.08, a roll of 0.05 spawns a bomb and 0.3 does not. The bomb is
        // attributed to this item's own ID.
        if (UnityEngine.Random.value > BombChance) { return; }
        FireBomb.SpawnFireBomb(hurtEntity.hurtBoxTransform.position, parentPlayer.skillCategory,
                               staticID, hurtEntity, 0.5f, false, givenAtkInfo.knockbackVector);
    }
}
