/*
 * Cursed, hub-only version of the kill explosion in which every enemy kill by any active player
 * sets off a blast after a short delay, at the cost of more damage taken. SetModStatus applies the
 * damage-taken modifier and the kill subscription to all active players. Each kill then starts
 * DelayedExplosion on the parent entity.
 */
using System.Collections;

public class ExplosionOnKill : ExplosionOnKillChance
{
    public static string staticID = "ExplosionOnKill";
    private NumVarStatMod hurtMod;

    public ExplosionOnKill()
    {
        ID = staticID;
        category = Item.Category.Misc;

        isCursed = true;
        hubOnly = true;

        explosionChance = 1;
        explosionRadius = 2.5f;

        hurtMod = new NumVarStatMod(ID, 0.25f, 10, VarStatModType.Multiplicative);
    }

    protected override string ExtraInfo
    {
        get { return PercentToStr(hurtMod, "+"); }
    }

    public override void SetModStatus(bool givenStatus)
    {
        foreach(Player player in GameController.activePlayers)
        {
            if(player == null)
            {
                continue;
            }

            player.health.damageTakenStat.Modify(hurtMod, givenStatus);
            // Unsubscribing first keeps a repeated enable from attaching the handler twice, and
            // when disabling this is the only step taken.
            player.absEnemyKillEventHandlers -= OnKillEvent;

            if (givenStatus)
            {
                player.absEnemyKillEventHandlers += OnKillEvent;
            }
        }
    }

    public override void HandleKillEvent(Entity givenEntity, AttackInfo givenInfo)
    {
        if(parentEntity != null)
        {
            parentEntity.StartCoroutine(DelayedExplosion(givenEntity.hurtBoxTransform, givenEntity.hurtBoxTransform.position));
        }
    }

    private IEnumerator DelayedExplosion(UnityEngine.Transform givenTrans, UnityEngine.Vector3 givenPosition)
    {
        yield return Globals.waitFor0p15;
        // Uses the captured position when the hurt box was destroyed during the delay, and the
        // live transform position otherwise.
        CreateExplosion(ID, givenTrans == null ? givenPosition : givenTrans.position);
    }
}
