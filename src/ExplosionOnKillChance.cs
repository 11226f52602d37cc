/*
 * Rolls once per kill against explosionChance (0.5 here, so roughly half of kills). On success it
 * spawns a flame burst at the dead enemy's hurt box, along with a sound, smoke and a camera shake.
 * Subclasses reuse CreateExplosion and change the chance and the radius.
 */
using UnityEngine;

public class ExplosionOnKillChance : ModWithKills
{
    public static string staticID = "ExplosionOnKillChance";

    protected float explosionChance = 0.5f;
    protected float explosionRadius = 2.5f;

    public ExplosionOnKillChance()
    {
        ID = staticID;
        category = Item.Category.Offense;
    }

    protected override string ExtraInfo
    {
        get { return PercentToStr(explosionChance, "+"); }
    }

    public override void HandleKillEvent(Entity givenEntity, AttackInfo givenInfo)
    {
        if(UnityEngine.Random.value < explosionChance)
        {
            CreateExplosion(FlameBurst.burnSkillID, givenEntity.hurtBoxTransform.position);
        }
    }

    public void CreateExplosion(string skillID, Vector2 givenPosition)
    {
        // The burst size comes from explosionRadius, which subclasses may set.
        FlameBurst.CreateBurst(givenPosition, parentSkillCategory, skillID, 1, explosionRadius, true);

        SoundManager.PlayWithDistAndSPR("BlazingBlitzEnd", givenPosition, 1);
        PoolManager.GetPoolItem<ParticleEffect>("SmokeEmitter").Emit(6, givenPosition);

        CameraController.ShakeCamera(0.25f);
    }
}
