/*
 * A trigger that negates or reflects other projectiles entering it. OnTriggerEnter2D finds the
 * Projectile on the collider's parent and skips ones that opt out, share this parentObject or
 * share this skill category. It then either forces the projectile to return or, when reflect is
 * on, reflects it and takes it over. Static handlers hear about events from every instance,
 * instance handlers only from this one. Triggers are ignored until Start has filled in
 * skillCategory.
 */
using UnityEngine;
using System.Collections.Generic;

public class NegateProjectiles : MonoBehaviour 
{
    public delegate void GlobalNegateEventHandler(NegateProjectiles negate, Collider2D other, Projectile otherProjectile, string negateSkillCategory);
    public delegate void GlobalReflectEventHandler(NegateProjectiles negate, Collider2D other, Projectile otherProjectile, string reflectSkillCategory);
    public delegate void NegateEventHandler(Collider2D other, Projectile otherProjectile);
    public delegate void ReflectEventHandler(NegateProjectiles negate, Collider2D other);

    public string skillCategory = string.Empty;

    public bool reflect;
    public float damageModifier = 1.0f;

    /// <summary>
    /// Only used when reflect is on: the share of overlaps that are handled at all; 1 or more
    /// handles every one.
    /// </summary>
    public float reflectChance = 1.0f;

    private Attack attack;
    private Projectile otherScript;
    private Attack otherAttack;
    private List<string> incomingTargetList;

    [HideInInspector]
    public GameObject parentObject;
    [HideInInspector]
    public Animator parentAnim;

    public static GlobalNegateEventHandler globalNegateEventHandlers;
    public NegateEventHandler negateEventHandlers;
    public static GlobalReflectEventHandler globalReflectEventHandlers;
    public ReflectEventHandler reflectEventHandlers;

    [HideInInspector]
    public Vector2 givenNormal;

    private bool initialized;

    private void Awake()
    {
        attack = GetComponent<Attack>();

        givenNormal = Vector2.zero;
    }

    private void Start()
    {
        // An empty category falls back to the one on this object's Attack info.
        if (skillCategory == string.Empty && attack != null && attack.atkInfo != null)
        {
            skillCategory = attack.atkInfo.skillCategory;
        }

        initialized = true;
	}
    
    private void OnTriggerEnter2D(Collider2D other)
    {
        // The projectile script is looked up on the collider's parent, so parentless colliders are
        // skipped.
        if (!initialized || other.transform.parent == null)
            return;
        
        otherScript = other.transform.parent.GetComponent<Projectile>();

        if (otherScript == null || otherScript.ignoreNegate || otherScript.forcedReturn || (otherScript.parentObject != null && otherScript.parentObject == parentObject) || otherScript.attackBox == null || otherScript.attackBox.atkInfo == null)
            return;

        // With reflectChance 0.25, about three in four overlaps leave the projectile untouched,
        // neither reflected nor negated.
        if (reflect && reflectChance < 1.0f && Random.value > reflectChance)
            return;

        otherAttack = otherScript.attackBox;
        incomingTargetList = otherAttack.atkInfo.targetNames;

        // A projectile from the same category is left alone.
        if (skillCategory == otherAttack.atkInfo.skillCategory)
            return;

        // A Player-category negator acts only on projectiles that target ally hurtboxes or
        // colliders.
        if (skillCategory.Contains("Player") && !incomingTargetList.Contains(Globals.allyHBStr) && !incomingTargetList.Contains(Globals.allyFCStr))
            return;

        CameraController.ShakeCamera(0.25f);

        // This fires before the negate or reflect choice, so it runs for both outcomes.
        if (reflectEventHandlers != null)
        {
            reflectEventHandlers(this, other);
        }

        // Negate path, also taken when the projectile refuses reflection via ignoreReflect.
        if (!reflect || otherScript.ignoreReflect)
        {
            PoolManager.GetPoolItem<HitSparkEmitter>().EmitSingle(HitSparkType.Large, other.transform.position, other.transform.position);
            SoundManager.PlayAudioWithDistance("ImpactNegate", transform.position);

            otherScript.ForceProjectileToReturn();
            
            if (globalNegateEventHandlers != null)
            {
                globalNegateEventHandlers(this, other, otherScript, skillCategory);
            }

            if (negateEventHandlers != null)
            {
                negateEventHandlers(other, otherScript);
            }

            return;
        }

		// Ownership changes only if OnReflect succeeds; afterwards the projectile carries this
		// category and targets both ally and enemy hurtboxes.
		if (otherScript.OnReflect(GetReflectedMoveVector(otherScript), damageModifier))
        {
            otherAttack.parentObject = parentObject;
            otherScript.parentObject = parentObject;

            otherAttack.atkInfo.skillCategory = skillCategory;
            otherAttack.atkInfo.targetNames.Add(Globals.allyHBStr);
            otherAttack.atkInfo.targetNames.Add(Globals.enemyHBStr);

            PoolManager.GetPoolItem<ParticleEffect>("ReflectEffect").Emit(particleCount: 1, position: otherScript.transform.position - ((Vector3)otherScript.moveVector * 0.66f), overrides: new ParticleSystemOverride(){ localEulerAngles = Globals.GetRotationVector(otherScript.moveVector) });
            SoundManager.PlayAudioWithDistance("ImpactReflect", transform.position);

            if (globalReflectEventHandlers != null)
            {
                globalReflectEventHandlers(this, other, otherScript, skillCategory);
            }
		}
	}
    
    /// <summary>
    /// givenNormal is kept after its first use, so later reflections reuse it unless it is reset to
    /// zero. A projectile at (1,0) from here moving (-1,0) gets normal (1,0) and leaves at (1,0).
    /// </summary>
    private Vector2 GetReflectedMoveVector(Projectile other)
    {
		// Store the given normal for the reflection, if it hasn't been given yet
		if (givenNormal == Vector2.zero)
		{
			givenNormal = (other.transform.position - transform.position).normalized;
		}

		return Vector2.Reflect(other.moveVector, givenNormal).normalized;
    }
}
