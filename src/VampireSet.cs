/*
 * Combined headgear that, while worn, recolors the player's outfit through an override mod and
 * heals on two events. It restores 5 health for each qualifying enemy kill and 1 health for each
 * crit from the player's skill category. The crit handler sits on a global static event and the
 * kill handler on the player's own event list.
 */
using System;
using System.Linq;

public class VampireSet : HeadgearItem
{
    public static string staticID = "VampireSet";
    private Enemy currentEnemy;
    private NumVarStatMod outfitPaletteMod;

    public VampireSet()
    {
        ID = staticID;
        category = Item.Category.Defense;
        combineOnly = true;
        headgearPrefab = ChaosBundle.Get("Assets/Prefabs/Headgear/VampHat.prefab");
        outfitPaletteMod = new NumVarStatMod(ID, 22.0f, 3, VarStatModType.Override);
    }

    public override void Activate()
    {

        base.Activate();
        SetModStatus(true);
    }

    public override void Deactivate()
    {

        base.Deactivate();
        SetModStatus(false);
    }

    private void SetModStatus(bool givenStatus)
    {
        if (!SetParentAsPlayer())
        {
            return;
        }
        parentPlayer.SetPlayerOutfitColor(outfitPaletteMod, givenStatus);
        // Detaching first keeps this instance subscribed at most once to each event, however often
        // this runs.
        Attack.globalCritEventHandlers -= new Attack.CritEventHandler(OnCritEvent);
        parentPlayer.absEnemyKillEventHandlers -= new Player.AbsEnemyKillEventHandler(OnKillEvent);
        if (givenStatus)
        {
            Attack.globalCritEventHandlers += new Attack.CritEventHandler(OnCritEvent);
            parentPlayer.absEnemyKillEventHandlers += new Player.AbsEnemyKillEventHandler(OnKillEvent);
        }
    }

    private bool IsValidKill(Entity givenEntity, AttackInfo givenInfo)
    {
        // The cast is also kept in currentEnemy. Mini blobs, summoned enemies and enemies with a
        // summoner are rejected, so they give no kill heal.
        this.currentEnemy = (givenEntity as Enemy);
        if (this.currentEnemy == null || (this.currentEnemy is Blob && (this.currentEnemy as Blob).isMini) || this.currentEnemy.summoned || this.currentEnemy.parentSummoner != null)
        {
            return false;
        }
        return true;
    }

    private void OnKillEvent(Entity givenEntity, AttackInfo givenInfo)
    {
        if (this.IsValidKill(givenEntity, givenInfo))
        {
            this.HandleKillEvent(givenEntity, givenInfo);
        }
    }

    private void HandleKillEvent(Entity givenEntity, AttackInfo givenInfo)
    {
        this.parentPlayer.health.RestoreHealth(5, true, true, false, true);
    }

    private void OnCritEvent(AttackInfo atkInfo, Entity atkEntity = null, Entity hurtEntity = null)
    {
        // Pinatas and destructibles give no heal.
        if (atkInfo == null || atkInfo.skillCategory != this.parentSkillCategory || hurtEntity is Pinata || hurtEntity is Destructible)
        {
            return;
        }
        // The dead-state name check and positive health together keep a crit from healing a wearer
        // who has already died.
        if (this.parentEntity != null && !this.parentEntity.fsm.currentStateName.Contains("Dead") && this.parentEntity.health.CurrentHealthValue > 0)
        {
            this.parentEntity.health.RestoreHealth(1, true, true, false, true);
        }
    }
}
