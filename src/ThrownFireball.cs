/*
 * A thrown fireball that can show a casting circle of atkRadius at its target, bursts fire and
 * plays a cast sound at launch, and mirrors its sprite when atkVector points left. While high in
 * its arc it draws on the UI layer. On landing it removes its circle, spawns an explosion and a
 * FirePillar that carries the skill data, radius, duration and atkVector knockback.
 */
using UnityEngine;

public class ThrownFireball : ThrownItem
{
    public Vector2 atkVector;
    public float atkRadius = 2f;
    public float atkDuration = 0.5f;
    public bool useCastCircle = true;

    private static GameObject prefab = null;
    public static GameObject Prefab
    {
        get
        {
            if (prefab == null)
            { prefab = ChaosBundle.Get("Assets/Prefabs/ThrownItems/ThrownFireball.prefab"); }
            return prefab;
        }
    }

    private bool initialized = false;
    private string skillCat;
    private string skillID;
    private int skillLv;
    private Vector3 landPosition;
    private Vector3 startAngleVec;
    private Vector3 endAngleVec;
    private CastingCircle currentCC;

    public void Initialize(string givenCat, string givenID, int givenLv, Vector3 givenRoteVec)
    {
        initialized = true;
        skillCat = givenCat;
        skillID = givenID;
        skillLv = givenLv;

        // The end angle mirrors the start angle across the vertical while keeping its sign. For
        // example, z 30 gives 150 and z -30 gives -150. A z of 0 counts as non-positive and gives
        // -180.
        startAngleVec = givenRoteVec;
        endAngleVec = startAngleVec;
        endAngleVec.z = (180f - Mathf.Abs(startAngleVec.z)) *
            (startAngleVec.z > 0f ? 1f : -1f);
    }

    public override void Awake()
    {
        base.Awake();
        // This replaces the base class choice of the SpriteRenderer's transform. The base
        // FixedUpdate then moves the child named ItemSprite.
        spriteTrans = transform.Find("ItemSprite");
    }

    public override void Start()
    {
        base.Start();

        if (useCastCircle)
        { currentCC = CastingCirclePool.Spawn("Draw", targetPosition,
            true, gameObject, false, false, 0f, atkRadius, 0f,
            CastingCircle.enemyColor, 0.05f); }

        PoolManager.GetPoolItem<FireBurst>()
            .EmitSingle(3, transform.position, null, Vector3.up);

        if (Globals.GetPrimaryDirection((Vector3)atkVector) == FacingDirection.Left)
        { spriteRenderer.transform.localScale = Globals.ScaleVecFlipX; }

        SoundManager.PlayWithDistAndSPR("FireballCast", transform.position, 1.1f);
    }

    private void LateUpdate()
    {
        //fix sorting layer
        if (spriteRenderer != null)
        {
            // heightLerpValue is the sprite's current height offset from the base flight step.
            // Above 3 units the fireball draws over other sprites.
            spriteRenderer.sortingLayerName = heightLerpValue > 3f ? "UI" : "Actor";
        }

    }

    public override void OnLanding()
    {
        base.OnLanding();

        landPosition = transform.position;

        // The circle is reset on landing and the reference cleared, so a later landing call does
        // not reset it again.
        if (currentCC != null)
        {
            currentCC.Reset(false);
            currentCC = null;
        }

        FireExplosion.SpawnExplosion(landPosition, 1f, 1f, 40, 40);

        FirePillar firePillar = Globals.ChaosInst<FirePillar>(FirePillar.Prefab,
            null, landPosition);
        firePillar.attack.SetAttackInfo(skillCat, skillID, skillLv, false);
        firePillar.attack.knockbackOverwriteVector = atkVector;
        firePillar.attackRadius = atkRadius;
        // The pillar skips its own delay and casting circle, so it strikes at once where the
        // fireball landed.
        firePillar.delay = 0f;
        firePillar.duration = atkDuration;
        firePillar.useCastingCircle = false;
    }

}
