/*
 * Base for short elemental bursts. At Start the attack child's circle collider takes scaleValue as
 * its radius, and the object is scheduled for destruction after destroyDelay seconds. The attack
 * child is deactivated once the 0.125 s stopwatch ends. The protected CreateBurst helpers
 * instantiate a prefab and set its attack info and scale before Start runs.
 */
using UnityEngine;

public class ElementalBurst : MonoBehaviour

{
    public Attack attack;

    protected CircleCollider2D atkCollider;

    public float scaleValue = 1, destroyDelay = 1;

    protected bool atkCompleted;
    protected ChaosQuickStopwatch atkStopwatch = new ChaosQuickStopwatch(0.125f);

    public virtual void Awake()
    {
        attack = transform.Find("Attack").GetComponent<Attack>();
        atkCollider = attack.GetComponent<CircleCollider2D>();
    }

    public virtual void Start()
    {
        atkStopwatch.IsRunning = true;

        // scaleValue must be set before Start, which CreateBurst does right after instantiating.
        atkCollider.radius = scaleValue;

        Destroy(gameObject, destroyDelay);
    }

    public virtual void FixedUpdate()
    {
        if (atkCompleted) return;

        if (!atkStopwatch.IsRunning)
        {
            atkCompleted = true;
            attack.gameObject.SetActive(false);
        }
    }

    protected static ElementalBurst CreateBurst(GameObject givenPrefab, Vector2 givenPosition, string skillCategory = "", string skillID = "", int skillLevel = 1, float givenScale = 1, bool isUltimate = false)
    {
        ElementalBurst newBurst = Globals.ChaosInst<ElementalBurst>(givenPrefab, null, givenPosition);
        newBurst.attack.SetAttackInfo(skillCategory, skillID, skillLevel, isUltimate);
        newBurst.scaleValue = givenScale;
        return newBurst;
    }

    protected static ElementalBurst CreateBurst(GameObject givenPrefab, Vector2 givenPosition, AttackInfo givenAtkInfo, float givenScale = 1)
    {
        ElementalBurst newBurst = Globals.ChaosInst<ElementalBurst>(givenPrefab, null, givenPosition);
        // A null AttackInfo leaves the prefab's existing attack info in place.
        if (givenAtkInfo != null) newBurst.attack.SetAttackInfo(givenAtkInfo);
        newBurst.scaleValue = givenScale;
        return newBurst;
    }
}
