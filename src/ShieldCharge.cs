/*
 * Places a rock shield offset by atkVector from a followed transform, with its attack child on the
 * opposite side, and keeps it attached in LateUpdate. Start picks a sprite from the angle of
 * atkVector and fires a small EarthBurst; ExplodeShield fires a larger one at a given level. Both
 * the explosion and the five-second lifetime end through Reset, which runs at most once, hides the
 * sprite and destroys the object shortly after.
 */
using UnityEngine;

using Chaos;

public class ShieldCharge : MonoBehaviour
{
    private static GameObject prefab;
    public static GameObject Prefab
    {
        get
        {
            if (prefab == null)
                prefab = ChaosBundle.Get("Assets/Prefabs/PlayerSkills/ShieldCharge.prefab");
            return prefab;
        }
    }

    public Sprite[] spriteVars;
    SpriteRenderer spriteRenderer;
    public Attack attack;
    CircleCollider2D attackCol;

    ChaosQuickStopwatch lifeStopwatch = new ChaosQuickStopwatch(5F);

    string skillCat;
    string skillID;
    public Vector2 atkVector;
    public Transform followTrans;
    Vector3 followOffset;

    Vector2 currentPosition;
    bool resetQueued;

    void Awake()
    {
        spriteRenderer = transform.Find("Sprite").GetComponent<SpriteRenderer>();
        attack = transform.Find("Attack").GetComponent<Attack>();

        attackCol = attack.GetComponent<CircleCollider2D>();
    }

    void Start()
    {
        lifeStopwatch.IsRunning = true;
        // The attack child is rotated toward -atkVector and placed at 1.5 times that vector,
        // opposite the shield's offset from followTrans.
        attack.transform.localEulerAngles = Globals.GetRotationVector(-atkVector);
        attack.transform.localPosition = -atkVector * 1.5F;
        followOffset = atkVector;

        if (atkVector.x < 0)
            spriteRenderer.transform.localScale = new Vector3(-1F, 1F, 1F);

        // Buckets the angle from straight up into 0 to 6. Up (0°) gives 6.43, so 6; sideways (90°)
        // gives 3.46, so 3; down (180°) gives 0.49, so 0. spriteVars therefore needs five entries.
        switch (Mathf.Clamp((int)((195 - Vector2.Angle(Vector2.up, atkVector)) * 0.033F), 0, 6))
        {
            case 0: spriteRenderer.sprite = spriteVars[0]; break;
            case 1: spriteRenderer.sprite = spriteVars[1]; break;
            case 2: spriteRenderer.sprite = spriteVars[1]; break;
            case 3: spriteRenderer.sprite = spriteVars[2]; break;
            case 4: spriteRenderer.sprite = spriteVars[3]; break;
            case 5: spriteRenderer.sprite = spriteVars[3]; break;
            case 6: spriteRenderer.sprite = spriteVars[4]; break;
        }

        currentPosition = transform.position;
        CreateBurst(currentPosition, 1, 1.5F);
        SoundManager.PlayAudioWithDistance("BoulderShield", currentPosition);
        PoolManager.GetPoolItem<ParticleEffect>("RockFormEffect").Emit(10, currentPosition, RockFormEffect.SmallSettings);
    }

    void LateUpdate()
    {
        // Once a reset is queued, the shield stops following and timing out while it waits to be
        // destroyed.
        if (resetQueued)
            return;

        if (!lifeStopwatch.IsRunning)
            Reset();

        if (followTrans != null)
            transform.position = followTrans.position + followOffset;
    }

    /// <summary>
    /// Start's burst reads skillCat and skillID, so this is expected to run before Start.
    /// </summary>
    public void SetAttackVars(string givenCat, string givenID)
    {
        skillCat = givenCat;
        skillID = givenID;
        attack.SetAttackInfo(skillCat, skillID, 2, false);
    }
    public void SetAttackStatus(bool givenStatus)
    {
        attackCol.enabled = givenStatus;
    }
    public void ExplodeShield(int givenAtkLevel)
    {
        if (resetQueued)
            return;

        attackCol.enabled = false;

        currentPosition = transform.position;
        CreateBurst(currentPosition, givenAtkLevel, 2);
        SoundManager.PlayAudioWithDistance("EarthExplosionShort", currentPosition, null, 24F, -1F, 0.9F);
        SoundManager.PlayAudioWithDistance("EarthPebble", currentPosition, null, 24F);
        CameraController.ShakeCamera(0.25F, false);
        // Reset(false) leaves the attack object active; its collider was already disabled above.
        Reset(false);
    }

    public void Reset(bool disableAttack = true)
    {
        if (resetQueued)
            return;

        resetQueued = true;

        currentPosition = transform.position;
        PoolManager.GetPoolItem<RockBurstDirectionalEffect>("RockBurstDirectionalEffect")
            .EmitSingle(RockDebrisType.Default, 4, currentPosition, null, Globals.GetRotationVector(atkVector));
        PoolManager.GetPoolItem<RockDebrisEmitter>().EmitSingle
            (RockDebrisType.Default, 6, currentPosition, RockDebrisEmitter.SmallCircleFastExplosionOverride);

        spriteRenderer.gameObject.SetActive(false);
        if (disableAttack)
            attack.gameObject.SetActive(false);
        if (gameObject != null)
            Destroy(gameObject, 0.125F);
    }

    void CreateBurst(Vector2 givenPosition, int givenLevel, float givenScale)
    {
        EarthBurst burst = EarthBurst.CreateBurst(currentPosition, skillCat, skillID, givenLevel, givenScale);
        // The knockback is replaced by atkVector, so the burst pushes in the shield's direction.
        burst.attack.knockbackOverwriteVector = atkVector;
    }
}
