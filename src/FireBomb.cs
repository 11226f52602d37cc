/*
 * A fuse bomb that sticks to a target entity and explodes when its fuse stopwatch runs out.
 * SpawnFireBomb creates it and sets the follow target, offset, attack info and fuse, and Start
 * then starts the fuse. FixedUpdate switches to a faster idle at 70% of the fuse, then fires the
 * attack, explosion and sound. The object is destroyed one step after it is marked; a null or dead
 * target also marks it, with no explosion.
 */
using UnityEngine;

public class FireBomb : MonoBehaviour
{
    bool markedForDestroy;

    static GameObject _prefab;
    public Attack attack;
    public FollowTransform followTransform;
    public Animator anim;
    ChaosQuickStopwatch fuseTimer;

    public Transform targetTrans;
    public Entity targetEntity;
    public bool fastAnimPlayed;

    public float fuseTime = 0.75f;

    public static GameObject Prefab
    {
        get
        {
            if (_prefab == null)
            {
                _prefab = ChaosBundle.Get("Assets/Prefabs/Effects/Fire/FireBomb.prefab");
            }
            return _prefab;
        }
    }

    void Start()
    {
        anim.Play("Idle");
        fuseTimer = new ChaosQuickStopwatch(fuseTime);
        fuseTimer.IsRunning = true;

        if (targetTrans != null)
        {
            followTransform.followTransform = targetTrans;
        }
    }

    void FixedUpdate()
    {
        // Cleanup
        if (markedForDestroy)
        {
            Destroy(gameObject);
        }
        else if (targetEntity == null || targetEntity.fsm.currentStateName.Contains("Dead"))
        {
            markedForDestroy = true;
        }
        else
        {
            // Delay the explosion for max animation smoothness
            if (fuseTimer.IsRunning)
            {
                // With the 1-second default fuse from SpawnFireBomb, this switches to IdleFast
                // after about 0.7 seconds.
                if (!fastAnimPlayed && fuseTimer.TimePercentage >= 0.7f)
                {
                    fastAnimPlayed = true;
                    anim.Play("IdleFast");
                }
                return;
            }

            // Explode!
            markedForDestroy = true;

            if (targetTrans != null)
            {
                attack.EnableForOneFrame(false);
                FireExplosion.SpawnExplosion(transform.position, 0.25f, 0.5f);
                SoundManager.PlayAudioWithDistance("ImpactFire", transform.position, null, 24, -1, 1.2f);
            }
        }
    } // END FixedUpdate()

    public static void SpawnFireBomb(Vector3 spawnPos, string skillCategory, string skillID, Entity entity = null, float fuseTime = 1f, bool isEmpowered = false, Vector3? knockbackOverwriteVector = null)
    {
        // Without an entity, no bomb is created.
        if (entity == null)
            return;

        FireBomb bomb = Globals.ChaosInst<FireBomb>(Prefab, null, spawnPos);
        bomb.targetTrans = entity.hurtBoxTransform;

        // Adjust position based on entity?
        bomb.followTransform.followOffset = Vector3.up * 0.25f;
        if (entity is MovingStatue)
        {
            bomb.followTransform.followOffset = Vector3.up * 0.5f;
        }

        // Empowered bombs pass 3 to SetAttackInfo instead of 2.
        bomb.attack.SetAttackInfo(skillCategory, skillID, isEmpowered ? 3 : 2);
        if (knockbackOverwriteVector != null)
        {
            bomb.attack.knockbackOverwriteVector = knockbackOverwriteVector.Value;
        }
        // Assigned before Start reads it, so it replaces the 0.75 field default; SpawnFireBomb's
        // own default is 1.
        bomb.fuseTime = fuseTime;
        bomb.targetEntity = entity;
    }
}
