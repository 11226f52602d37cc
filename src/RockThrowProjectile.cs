/*
 * Rock projectile that bursts into debris and plays a dust sound wherever it ends; SetSprite picks
 * the visual, and index 1 marks the rock as large, which adds a second wave of debris on reset.
 */
using UnityEngine;

public class RockThrowProjectile : Projectile
{

    bool isLarge = false;

    public Sprite[] spriteVars;

    private Vector2 resetPosition;

    private static GameObject prefab;
    public static GameObject Prefab {
        get
        {
            return prefab ?? (prefab = ChaosBundle.Get("Assets/Prefabs/Projectiles/RockThrowProjectile.prefab"));
        }
    }

    public override void ResetProjectile() {
        base.ResetProjectile();

        // Read after the base reset; deactivation doesn't move the transform, so this is still
        // where the rock stopped.
        resetPosition = this.transform.position;

        PoolManager.GetPoolItem<RockMedDebrisEmitter>().EmitSingle(1, resetPosition);
        PoolManager.GetPoolItem<RockDebrisEmitter>().EmitSingle(2, resetPosition, RockDebrisEmitter.SmallCircleFastExplosionOverride);

        SoundManager.PlayWithDistAndSPR("EarthDust", resetPosition, 1f);
        

        if (isLarge) {
            PoolManager.GetPoolItem<RockMedDebrisEmitter>().EmitSingle(2, resetPosition, RockDebrisEmitter.SmallCircleFastExplosionOverride);
            PoolManager.GetPoolItem<RockDebrisEmitter>().EmitSingle(2, resetPosition, RockDebrisEmitter.SmallCircleFastExplosionOverride);
        }

    }
    public void SetSprite(int spriteIndex = 0)
    {
        // spriteIndex must be within spriteVars; the large flag is only set here, never cleared.
        projectileSpriteRenderer.sprite = spriteVars[spriteIndex];

        if (spriteIndex == 1)
            isLarge = true;
    }
    
}
