/*
 * Builds an earth projectile that rides along with a followed transform, latches onto the first
 * entity its Attack reports, and crumbles when its target is lost or its timers run out. Awake
 * subscribes OnTargetHit to the Attack's entity collision event. Each LateUpdate places the object
 * at followTrans plus an offset lerped from followStart toward followOffset by lerpStopwatch. A
 * hit moves followTrans to the entity's hurt box and stops the lerp stopwatch. Detonate and
 * Crumble both pass through the shared destroyQueued flag, so any call after the first is a no-op.
 */
using UnityEngine;

#pragma warning disable 1591

public class EarthRebound : MonoBehaviour
{
    private static GameObject                            prefab;
    [HideInInspector] public Attack                      attack;
    private SpriteRenderer                               spriteRenderer;
    private ParticleSystem                               earthPartSys;
    [HideInInspector] public bool                        targetHit;
    public Transform                                     followTrans;
    public Vector3                                       followOffset;
    /// <summary>
    /// Start point of the offset lerp, relative to followTrans; it stays zero here, so the offset
    /// grows out from the followed position.
    /// </summary>
    private Vector3                                      followStart     = Vector3.zero;
    private bool                                         destroyQueued;
    
    public ChaosQuickStopwatch                           lerpStopwatch   = new ChaosQuickStopwatch(1f);
    private ChaosQuickStopwatch                          lifeStopwatch   = new ChaosQuickStopwatch(2.5f);
    
    /// <summary>
    /// Loaded once on first access and cached in a static field that every instance shares.
    /// </summary>
    public static GameObject                             Prefab => prefab ?? (prefab = ChaosBundle.Get("Assets/Prefabs/PlayerSkills/EarthRebound.prefab"));
    
    private void Awake()
    {
        attack            = transform.Find("Attack").GetComponent<Attack>();
        attack.entityCollisionEventHandlers += OnTargetHit;
        spriteRenderer    = transform.Find("Sprite").GetComponent<SpriteRenderer>();
        earthPartSys      = transform.Find("EarthPartSys").GetComponent<ParticleSystem>();
    }
    
    private void Start()
    {
        lifeStopwatch.IsRunning = true;
        SoundManager.PlayAudioWithDistance("EarthDust", transform.position, null, 24f, 0.125f, SoundManager.StandardPitchRange);
    }
    
    private void LateUpdate()
    {
        if (destroyQueued) { return; }
        // Unity's null check is also true for a destroyed transform, so losing the followed object
        // ends the rebound.
        if (followTrans == null)
        {
            Crumble();
        }
        else
        {
            transform.position = followTrans.position + Vector3.Lerp(followStart, followOffset, lerpStopwatch.TimePercentage);
        }
        
        // With the 1 s lerp and 2.5 s life timers, an unhit rebound crumbles after the lerp
        // finishes. A hit stops the lerp stopwatch but sets targetHit, so only the life timer
        // applies after that. If Crumble already ran above, this second call returns at once.
        if (!lifeStopwatch.IsRunning || (!targetHit && !lerpStopwatch.IsRunning))
        {
            Crumble();
        }
    }
    
    private void OnTargetHit(Entity givenEntity)
    {
        // Only the first non-null entity counts, and later collisions are ignored.
        if (targetHit || givenEntity == null) { return; }
        
        targetHit              = true;
        lerpStopwatch.IsRunning = false;
        followTrans            = givenEntity.hurtBoxTransform;
        // Picks a random point within 0.35 units of the hurt box, so several rebounds on one
        // target do not stack exactly.
        followOffset           = Random.insideUnitCircle * 0.35f;
        // Turning off the attack object stops it from dealing more hits while it rides on the
        // target.
        attack.gameObject.SetActive(false);
    }
    
    public void Detonate()
    {
        if (destroyQueued) { return; }
        
        if (followTrans != null)
        {
            // The burst spawns only when something is still followed. It sits 0.125 knockback
            // vectors back from the followed position and gets the result of switching the attack
            // to level 2.
            EarthBurst.CreateBurst(followTrans.position - (Vector3)attack.knockbackOverwriteVector * 0.125f, attack.ChangeAttackInfoLevel(2), 2.5f);
        }
        
        SoundManager.PlayAudioWithDistance("EarthExplosionShort", transform.position, null, 24f, -1f,
                                           Random.Range(.85f, .95f));
        Crumble();
    }
    
    public void Crumble()
    {
        if(destroyQueued) { return; }
        destroyQueued = true;
        
        // The component checks let Crumble run even if a child is missing or already destroyed.
        if (attack) { attack.gameObject.SetActive(false); }
        if (spriteRenderer) { spriteRenderer.enabled = false; }
        if (earthPartSys)
        {
            // Releases a final puff of 10 particles, then stops emitting so the existing particles
            // can play out during the 0.5 s destroy delay.
            earthPartSys.Emit(10);
            earthPartSys.Stop();
        }
        
        SoundManager.PlayAudioWithDistance("EarthPebble", transform.position, null, 24f, -1f, SoundManager.StandardPitchRange);
        Destroy(gameObject, .5f);
    }
}
