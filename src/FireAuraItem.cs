/// <summary>
/// Spawns a fire aura that follows the parent player. It also hides and shows the aura with that
/// player and refreshes the aura's attack info whenever the skill's damage stat changes. Activate
/// creates the aura and attaches three handlers: two static hide/show events and the damage stat's
/// change event. Deactivate disables the aura and detaches the same handlers. When a group item is
/// created instead, nothing here is set up.
/// </summary>
public class FireAuraItem : Item {
    public static string staticID = "FireAura";

    private FireAura curFireAura;
    private StatData dmgStatData;
    private SyncedNumVarStat dmgVarStat;
    private bool lockDmgUpdate;

    public FireAuraItem() {
        ID = FireAuraItem.staticID;
        category = Category.Offense;
        parentGroupID = AuraGroupItem.staticID;
    }

    public override void Activate() {
        // When GroupItemCreated reports true, no aura, handlers or stat link are created on this
        // activation.
        if (GroupItemCreated(AuraGroupItem.staticID)) { return; }
        if (!SetParentAsPlayer()) { return; }

        // The aura is parented under playerObjTrans and starts at skill level 1 for this item's
        // ID.
        curFireAura = Globals.ChaosInst<FireAura>(FireAura.Prefab, parentPlayer.playerObjTrans, 
                      parentPlayer.transform.position);
        curFireAura.attack.SetAttackInfo(parentPlayer.skillCategory, ID, 1, false);
        curFireAura.followScript.followTransform = parentPlayer.transform;

        // cannot possibly have delegates already attached, but just in case
        Player.playerHideEventHandlers -= HideEventHandler;
        Player.playerShowEventHandlers -= ShowEventHandler;
        Player.playerHideEventHandlers += HideEventHandler;
        Player.playerShowEventHandlers += ShowEventHandler;

        // If the skill data, its dictionary or its "damage" entry is missing, the aura still works
        // but never refreshes. dmgVarStat then stays null, which Deactivate checks before
        // detaching.
        dmgStatData = StatManager.GetSkillData(parentPlayer.skillCategory, ID);
        if (dmgStatData == null) { return; }
        if (dmgStatData.numVarStatDict == null) { return; }
        if (dmgStatData.numVarStatDict.ContainsKey("damage")) {
            dmgVarStat = dmgStatData.numVarStatDict["damage"];
            dmgVarStat.statChangedEventHandlers += OnDmgChange;
        }        
    }

    public override void Deactivate() {
        // The aura is only disabled here, and each Activate instantiates a fresh one.
        if (parentPlayer != null && curFireAura != null) { curFireAura.Disable(); }

        Player.playerHideEventHandlers -= HideEventHandler;
        Player.playerShowEventHandlers -= ShowEventHandler;
        if (dmgVarStat != null) { dmgVarStat.statChangedEventHandlers -= OnDmgChange; }
    }

    private void OnDmgChange() {
        // A nested call made while SetAttackInfo is still running returns at once because the lock
        // is set.
        if (lockDmgUpdate == true) { return; }
        if (curFireAura == null) { return; }
        if (curFireAura.attack == null) { return; }

        // why? the DoT effects have their own damage stats - if we don't do this, they can
        // get into a loop with each other, causing unique skill levels to scale out of control
        lockDmgUpdate = true;
        curFireAura.attack.SetAttackInfo(parentPlayer.skillCategory, ID, 1, false);
        lockDmgUpdate = false;
    }

    // local methods ----------------------------------------------------------

    private void HideEventHandler(Player givenPlayer) {
        // The hide/show events are static and fire for every player, so only the owner's events
        // toggle this aura.
        if (givenPlayer == null) { return; }
        if (givenPlayer != parentPlayer) { return; }
        if (curFireAura == null) { return; }
        curFireAura.gameObject.SetActive(false);
    }

    private void ShowEventHandler(Player givenPlayer) {
        if (givenPlayer == null) { return; }
        if (givenPlayer != parentPlayer) { return; }
        if (curFireAura == null) { return; }
        curFireAura.gameObject.SetActive(true);
    }
}
