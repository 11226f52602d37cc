/*
 * Timed area bomb. Awake looks up its child colliders, sprites, particles and light by child name.
 * Start plays a sound, launches the Fuse coroutine and may spawn a casting circle that shows the
 * blast radius. Fuse calls Explode once the fuse runs out, disables the attack collider after the
 * explosion window, fades the blast sprite and destroys the object. The animator speed is set to
 * 1/fuseDuration, so a 1.5 s fuse gives a speed of about 0.667.
 */
using System.Collections;
using UnityEngine;

public class IceBomb : MonoBehaviour
{
    public bool startHidden;
    [HideInInspector]
    public bool attackAllies;
    static GameObject prefab;
    CircleCollider2D attackCollider;
    CircleCollider2D bombCollider;
    SpriteRenderer bombSprite;
    SpriteRenderer bombBlastSprite;
    ParticleSystem particleSystem;
    GameObject particleSystemObj;
    CastingCircle castingCircle;
    Light bombLight;
    Animator anim;
    public Attack attackBox;
    // The delay time in seconds before bomb explodes
    public float fuseDuration = 1.5f;
    // Time in seconds for the explosion of the bomb
    public float explosionDuration = 0.1f;
    // Spawn a circle around the bomb indicating the bomb's blast area
    public bool spawnCastingCircle = true;


    public static GameObject Prefab
    {
        get
        {
            return prefab ?? (prefab = ChaosBundle.Get("Assets/Prefabs/Items/IceBomb.prefab"));
        }
    }

    void Awake()
    {
        // The child names must match exactly. If Find returns null, reading .gameObject throws.
        attackCollider = transform.Find("BombAttackBox").gameObject.GetComponent<CircleCollider2D>();
        bombCollider = transform.Find("BombCollider").gameObject.GetComponent<CircleCollider2D>();
        attackBox = transform.Find("BombAttackBox").GetComponent<Attack>();
        bombSprite = gameObject.GetComponent<SpriteRenderer>();
        bombBlastSprite = transform.Find("BombBlastSprite").gameObject.GetComponent<SpriteRenderer>();
        particleSystemObj = transform.Find("SnowParticleSystem").gameObject;
        particleSystem = particleSystemObj.GetComponent<ParticleSystem>();
        // Emission stays off until Explode, so no snow appears during the fuse.
        particleSystem.enableEmission = false;
        anim = GetComponent<Animator>();
        bombLight = transform.Find("BombLight").GetComponent<Light>();
    }

    void Start()
    {
        SoundManager.PlayAudioWithDistance("IceForm2", transform.position);
        StartCoroutine(Fuse(fuseDuration, explosionDuration));
        anim.speed = 1f / fuseDuration;
        // The circle's radius is the attack collider's radius times the x scale; for example,
        // radius 2 at scale 1.5 gives 3. The circle uses the enemy color when the bomb can hit
        // allies. Hidden bombs get no circle.
        if (spawnCastingCircle && !startHidden)
        {
            castingCircle = CastingCirclePool.Spawn("Draw", transform.position, true, gameObject,
                true, false, 0, transform.localScale.x * ((CircleCollider2D)attackBox.collider).radius, 0,
                attackAllies ? CastingCircle.enemyColor : CastingCircle.defaultColor, fuseDuration);
        }
        if (startHidden)
        {
            bombSprite.enabled = false;
        }
    }

    public void Explode()
    {
        bombSprite.enabled = false;
        bombBlastSprite.enabled = true;
        // The attack collider is switched on only here, so the bomb can deal damage only between
        // Explode and the end of the explosion window.
        attackCollider.enabled = true;
        particleSystemObj.SetActive(true);
        particleSystem.enableEmission = true;
        particleSystem.Emit(150);
        SoundManager.PlayAudioWithDistance("IceBlast", transform.position);
        SoundManager.PlayAudioWithDistance("BlizzardShort", transform.position, overridePitch: Random.Range(1.1f, 1.2f));
        PoolManager.GetPoolItem<ParticleEffect>("IcicleBreakEffect").Emit(50, transform.position);

        bombLight.intensity = 1.5f;
        CameraController.ShakeCamera();
        // The preview circle is reset here because the blast it showed has now happened.
        if (castingCircle != null)
        {
            castingCircle.Reset();
        }
    }

    public IEnumerator Fuse(float fuseDuration, float explosionDuration)
    {
        // These parameters shadow the fields, so the durations used are the ones Start passes in.
        yield return new WaitForSeconds(fuseDuration);
        Explode();
        yield return new WaitForSeconds(explosionDuration);
        attackCollider.enabled = false;
        anim.Play("Exploded");
        // Fade the sprite out slowly
        float fadeTime = 1;
        // Alpha drops linearly from 0.05 toward zero over one second of frame time, and then the
        // object is destroyed.
        while (fadeTime > 0)
        {
            fadeTime -= Time.deltaTime;
            bombBlastSprite.color = new Color(bombBlastSprite.color.r, bombBlastSprite.color.g, bombBlastSprite.color.b, fadeTime * 0.05f);
            yield return null;
        }
        Destroy(gameObject);
    }
}
