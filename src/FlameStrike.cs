/*
 * Flame melee strike with two modes, chosen in Start. A charged strike spawns a FlameBurst 2.75
 * attack vectors ahead that uses this attack's info. That info then gets doubled damage, 1.5 times
 * hit stun and 2.5 times knockback, and empowerment adds a certain burn and projectile negation.
 * An uncharged strike shows the normal or final flame effect, enables the attack collider and
 * starts a 0.125 s window. Update closes that window by turning the collider off once.
 */
using UnityEngine;

#pragma warning disable 1591

public class FlameStrike : MeleeAttackObject
{
    private static GameObject            prefab;
    public static GameObject             Prefab => prefab ?? (prefab = ChaosBundle.Get("Assets/Prefabs/PlayerSkills/FlameStrikeBasic.prefab"));

    public ParticleSystem                flameSys;
    public ParticleSystem                finalSys;
    public ParticleSystem                burstSys;
    public bool                          isFinal;
    public bool                          isCharged;
    public bool                          isEmpowered;

    private FlameBurst                   currentFB;
    private ChaosQuickStopwatch          atkStopwatch = new ChaosQuickStopwatch(.125f);
    private bool                         atkActive;

    public override void Start()
    {
        base.Start();
        
        if (isCharged)
        {
            burstSys.gameObject.SetActive(true);

            // Example: attackVec (1,0) places the burst 2.75 units ahead. The multipliers below
            // act on the burst attack's atkInfo, not on this strike's collider.
            currentFB                                        = FlameBurst.CreateBurst((Vector2)transform.position + attackVec * 2.75f, attack.atkInfo, 3.25f);
            currentFB.attack.knockbackOverwriteVector        = attackVec;
            currentFB.attack.atkInfo.damage                 *= 2;
            currentFB.attack.atkInfo.hitStunDurationModifier *= 1.5f;
            currentFB.attack.atkInfo.knockbackMultiplier    *= 2.5f;

            if (isEmpowered)
            {
                currentFB.attack.atkInfo.burnChance = 1;
                // The negation component takes this strike's skill category, so it acts with the
                // same category as the source skill.
                currentFB.attack.gameObject.AddComponent<NegateProjectiles>().skillCategory = attack.atkInfo.skillCategory;
            }
            
            SoundManager.PlayWithDistAndSPR("BlazingBlitzEnd", transform.position, 1f);
            CameraController.ShakeCamera(.35f);
        }
        else
        {
            if (isFinal)
            {
                finalSys.gameObject.SetActive(true);
                // A final hit is drawn 25 percent larger, and this also grows its collider area.
                transform.localScale *= 1.25f;
            }
            else
            {
                flameSys.gameObject.SetActive(true);
            }

            // Only the uncharged path turns this collider on, so a charged strike deals its damage
            // only through the burst.
            attackCol.enabled = true;
            
            CameraController.ShakeCamera(.25f);
            atkStopwatch.IsRunning = true;
            atkActive              = true;
        }
    }
    
    public override void Update()
    {
        base.Update(); 
        
        // atkActive makes the shutdown run once, after the 0.125 s stopwatch stops. Charged
        // strikes never set it.
        if (atkActive && !atkStopwatch.IsRunning)
        {
            atkActive = false;
            attackCol.enabled = false;
        }
    }
}
