/// <summary>
/// Creates a frost field parented to the parent player and configures it directly. The field uses
/// the player's health, skips the player's summons and carries this item's ID at level 1 with a 0.2
/// freeze chance and 0.4 freeze delay. Deactivate destroys the field's game object. Nothing is
/// created when a group item was created or there is no parent player.
/// </summary>
public class FrostAura : Item {
    public static string staticID = "FrostAura";
    
    private FrostField currentFF;

    public FrostAura() {
        ID = FrostAura.staticID;
        category = Category.Offense;
        parentGroupID = AuraGroupItem.staticID;
    }

    public override void Activate() {
        if (GroupItemCreated(AuraGroupItem.staticID)) { return; }
        if (SetParentAsPlayer() == false) { return; }

        currentFF = Globals.ChaosInst<FrostField>(FrostField.Prefab, parentPlayer.transform, 
                                                   parentPlayer.transform.position);
        currentFF.parentEntity = parentPlayer;
        currentFF.parentHealth = parentPlayer.health;

        // The player's summons list is used as the field's do-not-target list.
        currentFF.doNotTargetList = parentPlayer.playerSummonsList;

        currentFF.skillCategory = parentSkillCategory;
        currentFF.skillID = ID;
        currentFF.skillLevel = 1;

        currentFF.freezeChance = 0.2f;
        currentFF.freezeDelay = 0.4f;
    }

    public override void Deactivate() {
        // The whole game object is destroyed, so each Activate builds a new field.
        if(currentFF != null && currentFF.gameObject != null) { 
            UnityEngine.Object.Destroy(currentFF.gameObject);
        }
    }
}
