/// <summary>
/// Base for items that break after maxHits hits or after maxDamage total damage taken.
/// </summary>
public class GlassItem : Item { // this class is abstract, but want to be able to instantiate in asset bundles
    protected int curHits;
    protected float curDamage;
    protected bool useMaxDamage; // for breaking after taking damage - instead of number of hits
    
    protected int maxHits = 10;
    protected float maxDamage = 100;

    public GlassItem() {}

    public override void Activate() {
        if(SetParentAsPlayer() == false) { return; }
        parentPlayer.health.takeDamageActualHandlers -= OnTakeDamage;
        parentPlayer.health.takeDamageActualHandlers += OnTakeDamage;
    }

    public override void Deactivate() {
        if(SetParentAsPlayer() == false) { return; }        
        parentPlayer.health.takeDamageActualHandlers -= OnTakeDamage;        
    }

    public virtual void OnTakeDamage(AttackInfo atkInfo, Entity atkEntity) {
        if(useMaxDamage) {
            // Damage taken is accumulated across hits. For example, ten 10-damage hits reach 100
            // and break the item.
            curDamage += atkInfo.damage;
            if(curDamage >= maxDamage) { Break(); }
        }
        else {
            curHits++;
            if(curHits >= maxHits) { Break(); }
        }
    }

    public virtual void Break() {
        if(parentEntity == null || parentEntity.inventory == null) { return; }

        // this should take care of deactivate in transition
        parentEntity.inventory.RemoveItem(ID, true, true);
    }
}
