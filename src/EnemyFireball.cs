/*
 * Fire-coloured enemy projectile. On Start it caches its sprite material and samples a palette
 * colour for its light. On reset it spawns one small explosion tinted by its element, plays an
 * impact sound, and then runs the base reset.
 */
using Chaos;
using UnityEngine;

public class EnemyFireball : Projectile
{
    private static GameObject prefab;

    public static GameObject Prefab => prefab ?? (prefab = ChaosBundle.Get("Assets/Prefabs/Projectiles/EnemyFireball.prefab"));

    public Light projLight;

    private bool exploded;

    private Color fireColor;
    private Material spriteMaterial;

    public override void Start()
    {
        base.Start();
        spriteMaterial = projectileSpriteRenderer.material;
        InitColor();
    }

    public override void ResetProjectile()
    {
        // The flag limits each instance to one explosion, even if reset runs more than once.
        if (!exploded)
        {
            exploded = true;

            SpawnExplosion(transform);
        }

        base.ResetProjectile();
    }

    public void InitColor()
    {
        // The row is ceil(height * index / count); a height of 8 with index 3 of 4 gives ceil(6) =
        // 6, so pixel (0, 6) is read. This relies on Start having cached spriteMaterial first.
        fireColor = ((Texture2D)spriteMaterial.GetTexture("_Palette")).GetPixel(0, Mathf.CeilToInt(spriteMaterial.GetTexture("_Palette").height * spriteMaterial.GetFloat("_PaletteIndex") / spriteMaterial.GetFloat("_PaletteCount")));
        if (projLight != null)
            projLight.color = fireColor * 2;
    }

    public void SpawnExplosion(Transform parentTrans)
    {
        if (parentTrans == null || projectileStatData == null)
            return;

        ElementType element = Globals.StrToElement(projectileStatData.GetValue<string>("elementType", -1));
        PoolManager.GetPoolItem<SmallFireballExplosion>("SmallFireballExplosion").EmitSingle(20, parentTrans.position, null, null, 0.0f, null, element);
        SoundManager.PlayAudioWithDistance(impactAudioID, (Vector2)transform.position, null, 24f, -1f, SoundManager.StandardPitchRange, false);
    }

    public void SetColor(int colorIndex)
    {
        // fireColor and the light only change when InitColor runs again.
        projectileSpriteRenderer.material.SetFloat("_PaletteIndex", colorIndex);
    }
}
