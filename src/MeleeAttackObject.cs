/*
 * Base class for short-lived melee skill objects. Awake finds the optional Sprite and AttackBox
 * children, subscribes CheckCollision to the attack's collision event, and starts a ChaosStopwatch
 * timer for lifeTime when useLifeTime is set. Start plays audioID, and Update ends the attack once
 * the animation reaches endAnimTime or the lifetime timer fires, depending on which flags are on.
 * Subclasses override these virtual steps and mostly call the base versions to keep the flow.
 */
using Chaos.AnimatorExtensions;
using UnityEngine;

#pragma warning disable 1591

public class MeleeAttackObject : MonoBehaviour
{
          public  float                       endAnimTime = 1f, lifeTime = 1f;
    [HideInInspector] public Animator         anim;
    [HideInInspector] public SpriteRenderer   sprite;
    [HideInInspector] public Attack           attack;
    [HideInInspector] public Collider2D       attackCol;
    
    [HideInInspector] public Vector2          attackVec;
    public                   string           audioID = "";

    public                   bool             useAnimTime;
    public                   bool             useLifeTime;

    [HideInInspector] public NegateProjectiles negateScript;
    
    [HideInInspector]
    public int                            lifeStopwatchID;
    [HideInInspector] public bool         collisionOccurred;

    public virtual void Awake()
    {
        anim = GetComponent<Animator>();
        
        if (transform.Find("Sprite")) { sprite        = transform.Find("Sprite").GetComponent<SpriteRenderer>(); }
        if (transform.Find("AttackBox"))
        {
            attack      = transform.Find("AttackBox").GetComponent<Attack>();
            // Removing before adding keeps a single subscription. Removing a handler that is not
            // subscribed does nothing.
            attack.attackCollisionEventHandlers -= CheckCollision;
            attack.attackCollisionEventHandlers += CheckCollision;
            attackCol   = attack.gameObject.GetComponent<Collider2D>();
            negateScript = attack.transform.GetComponent<NegateProjectiles>();
        }
        
        // useLifeTime is read here in Awake, so it has to be set on the prefab. Setting it later
        // in code never starts the timer.
        if (useLifeTime)
        {
            lifeStopwatchID = ChaosStopwatch.Begin(lifeTime);
        }

        collisionOccurred = false;
    }

    public virtual void Start()
    {
        // An empty audioID means no sound plays.
        if (audioID != "") { SoundManager.PlayWithDistAndSPR(audioID, transform.position); }
    }
    
    public virtual void Update()
    {
        // If useAnimTime is set, the object needs an Animator, because anim comes from
        // GetComponent in Awake.
        if ((useAnimTime && anim.AnimPlayed(endAnimTime)) || (useLifeTime && ChaosStopwatch.Check(lifeStopwatchID)))
        {
            EndAttack();
        }
    }
    
    /// <summary> Unbinds this from the attack object's collision delegate and destroys it. </summary>
    public virtual void EndAttack()
    {
        if(attack != null) { attack.attackCollisionEventHandlers -= CheckCollision; }
        if(gameObject != null) { Destroy(gameObject); }
    }
    
    public virtual void CheckCollision(Collider2D col)
    {
        // Only the first collision flips the flag, and later calls leave it unchanged.
        if(collisionOccurred) { return; }
        
        collisionOccurred = true;
    }
    
    public void ChangeAttackLevel(int newLevel)
    {
        if (attack != null) { attack.ChangeAttackInfoLevel(newLevel); }
    }

    public void IncrementAttackLevel()
    {
        // Example: skillLevel 2 becomes level 3. The call is skipped when there is no attack or no
        // atkInfo.
        if (attack != null && attack.atkInfo != null) { ChangeAttackLevel(attack.atkInfo.skillLevel + 1); }
    }
}
