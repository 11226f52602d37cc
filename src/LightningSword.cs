/*
 * On its first hit against a suitable entity, a sword-shaped attack spawns a LightningBurst and
 * LightningSwordSummon blades around that entity's hurt box. SetVars must run before Start,
 * because Start reads isUltimate to scale the sword, and the hit handler reads the direction and
 * count. The ultimate creates four summons per slot with rising range and speed, while the normal
 * version creates one per slot. Summons are spaced in time by the accumulated delay field.
 */
using UnityEngine;
// This is the core script for the Lightning Sword object.
// On its first hit it spawns "LightningSwordSummon" objects around the struck target.
public class LightningSword : MonoBehaviour
{
    #region Static Variables

    private static GameObject prefab;

    #endregion

    #region Static Properties

    public static GameObject Prefab =>
        prefab ?? (prefab = ChaosBundle.Get("Assets/Prefabs/AreaEffects/LightningSword.prefab"));

    #endregion

    #region Public Variables

    public Attack attack;
    public Transform spriteTrans;

    #endregion

    #region Private Variables

    private bool isUltimate;
    private Vector2 spawnPos;
    private Vector2 offset;
    private Vector2 atkVec;
    private Transform targetTrans;
    private LightningSwordSummon currentLS;
    private AttackInfo summonAtkInfo;
    /// <summary>
    /// Grows with each summon and is never reset: normal summons get 0.125, 0.1875 and so on, while
    /// the ultimate's first four get 0.0925, 0.1225, 0.1525 and 0.1825.
    /// </summary>
    private float delay = 0.0625f;
    private int spawnCount = 1;
    
    #endregion

    #region Unity Methods
    
    private void Start()
    {
        // Removing before adding keeps at most one subscription from this instance.
        attack.entityCollisionEventHandlers -= OnEntityHit;
        attack.entityCollisionEventHandlers += OnEntityHit;
        PoolManager.GetPoolItem<ParticleEffect>("LightningHitEffect").Emit(5, attack.transform.position);
        SoundManager.PlayWithDistAndSPR("IonSpike", transform.position, 1f);
        
        if (isUltimate)
        {
            transform.localScale = new Vector3(1.5f,2f,1f);
        }
    }

    #endregion

    #region EntityHit

    private void OnEntityHit(Entity givenEnt)
    {
        // Null entities, entities without a hurt box and Destructibles are ignored without
        // unsubscribing, so the sword keeps waiting for a real target.
        if (givenEnt == null || givenEnt.hurtBoxTransform == null ||
            givenEnt is Destructible)
        {
            return;
        }
        
        // Unsubscribing here makes the summon spawn a one-time reaction.
        attack.entityCollisionEventHandlers -= OnEntityHit;
        targetTrans = givenEnt.hurtBoxTransform;
        spawnPos = targetTrans.position;
        
        // Prepare the summon attack with the correct skill level.
        summonAtkInfo = attack.GetAtkInfoAtLevel(2);
        
        // Each slot gets four summons, alternating base direction between -atkVec and atkVec, with
        // ranges 2 to 3.5, dash speeds 20 to 35 and orbit speeds 3 to 3.75.
        if (isUltimate)
        {
            LightningBurst.CreateBurst(spawnPos, string.Empty, string.Empty, 1, 3.5f, false);
            
            for (int i = 1; i <= spawnCount; ++i)
            {
                delay += 0.03f;
                // Each summon sits at the target plus offset, so -offset is the direction from the
                // summon back to the target; it is used both as the summon's facing and as its
                // knockback.
                offset = Globals.GetRotatedCircleVector(spawnCount, i, -atkVec);
                CreateSummon(spawnPos + offset, -offset, targetTrans, delay, 2f, 20f, 3f);
                
                delay += 0.03f;
                offset = Globals.GetRotatedCircleVector(spawnCount, i, atkVec);
                CreateSummon(spawnPos + offset, -offset, targetTrans, delay, 2.5f, 25f, 3.25f);
                
                delay += 0.03f;
                offset = Globals.GetRotatedCircleVector(spawnCount, i, -atkVec);
                CreateSummon(spawnPos + offset, -offset, targetTrans, delay, 3f, 30f, 3.5f);
                
                delay += 0.03f;
                offset = Globals.GetRotatedCircleVector(spawnCount, i, atkVec);
                CreateSummon(spawnPos + offset, -offset, targetTrans, delay, 3.5f, 35f, 3.75f);
            }
        }
        else
        {
            LightningBurst.CreateBurst(spawnPos, string.Empty, string.Empty, 1, 1.625f, false);
            
            for (int i = 1; i <= spawnCount; ++i)
            {
                delay += 0.0625f;
                offset = Globals.GetRotatedCircleVector(spawnCount, i, -atkVec);
                CreateSummon(spawnPos + offset, -offset, targetTrans, delay, 2f, 20f, 5f);
            }
        }
    }

    #endregion

    #region Utility Methods

    /// <summary>
    /// The sword direction, slot count and ult flag used by Start and OnEntityHit; call this right
    /// after instantiating.
    /// </summary>
    public void SetVars(Vector2 givenVec, int givenCount, bool givenUlt)
    {
        atkVec = givenVec;
        spawnCount = givenCount;
        isUltimate = givenUlt;
    }
    
    private void OnDestroy()
    {
        attack.entityCollisionEventHandlers -= OnEntityHit;
        atkVec *= isUltimate ? 2.75f : 1.25f;
    }

    /// <summary>
    /// Overwrites spawnPos with a point 2.5 direction-lengths ahead of the sprite and emits
    /// particles there.
    /// </summary>
    public void PlayEffects()
    {
        spawnPos = (Vector2)spriteTrans.position + (atkVec * 2.5f);
        PoolManager.GetPoolItem<ParticleEffect>("LightningHitEffect").Emit(2, (Vector3)spawnPos);
    }

    /// <summary>
    /// Spawns an unparented summon facing givenVec, copies the level-2 attack info into it, and
    /// passes on the orbit target, delay, range, dash speed and orbit speed.
    /// </summary>
    private void CreateSummon(Vector2 givenPos, Vector2 givenVec, Transform givenTrans,
        float givenTime, float givenRange, float givenSpeed, float givenOSpeed)
    {
        currentLS = Globals.ChaosInst<LightningSwordSummon>(LightningSwordSummon.Prefab, null,
            (Vector3)givenPos, Globals.GetRotationQuaternion(givenVec));
        currentLS.attack.SetAttackInfo(summonAtkInfo, -1);
        currentLS.attack.knockbackOverwriteVector = givenVec;
        currentLS.SetVars(givenTrans, givenVec, givenTime, givenRange, givenSpeed, givenOSpeed, isUltimate);
    }

    #endregion
}
