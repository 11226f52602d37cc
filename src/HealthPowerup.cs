/*
 * Health pickup that heals 25 when a player's AllyHurtBox touches it, if that player is below full
 * health or may overheal. It then plays a sound and effect and disables itself. FixedUpdate
 * enables auto pickup for the nearest player in range under the same condition. Activation adds a
 * compass indicator that follows the pickup, and Reset, also run from Awake, destroys it.
 */
using Chaos;
using UnityEngine;

public class HealthPowerup : PickupItem
{
    /// <summary>
    /// Loaded once on first use and shared with the other heal items that spawn this effect.
    /// </summary>
    public static GameObject EffectPrefab
    {
        get
        {
            if (effectPrefab == null)
            {
                effectPrefab = ChaosBundle.Get("Assets/Prefabs/Effects/HealEffect.prefab");
            }
            return effectPrefab;
        }
    }

    private static GameObject effectPrefab;

    private int healAmount = 25;
    private Player player;
    private FollowTransform compassFollowTrans;
    //---------------------------------------------------------------------------
    public override void Awake()
    {
        base.Awake();
        Reset();
    }

    public override void FixedUpdate()
    {
        targetPlayerInfo = Entity.GetClosestTarget(GameController.players, transform.position, autoPickupRange);
        // When no player is in range, autoPickup keeps its previous value.
        if (targetPlayerInfo != null && targetPlayerInfo.entity is Player)
        {
            // Auto pickup applies when overheal is allowed or when the current value differs from
            // the modified value.
            autoPickup = targetPlayerInfo.entity.health.allowOverheal.CurrentValue || targetPlayerInfo.entity.health.healthStat.CurrentValue != targetPlayerInfo.entity.health.healthStat.ModifiedValue;
        }
        base.FixedUpdate();
    }
    private void OnTriggerEnter2D(Collider2D other)
    {
        if (other.gameObject.name == "AllyHurtBox" && other.transform.parent != null && other.transform.parent.GetComponent<Player>() != null)
        {
            player = other.transform.parent.GetComponent<Player>();

            if (player.health.HealthPercentage < 1 || player.health.allowOverheal.CurrentValue)
            {
                player.health.RestoreHealth(healAmount, true, true);
                SoundManager.PlayAudio("Powerup");
                Instantiate(EffectPrefab, player.transform.position, Quaternion.identity, player.transform);
                // The pickup is disabled only after a successful heal; a full-health player
                // without overheal leaves it in place.
                Disable();
            }
        }
    }
    //---------------------------------------------------------------------------
    public override void Activate(bool disableActivationSFX = false)
    {
        base.Activate();
        CreateMinimapIndicator();
        SoundManager.PlayAudioWithDistance("HealSpawn", transform.position);
        PoolManager.GetPoolItem<ParticleEffect>("SparkleAura").Emit(4, transform.position, SparkleOverride);
    }

    public override void Reset()
    {
        base.Reset();
        DestroyMinimapIndicator();
    }
    private void CreateMinimapIndicator()
    {
        // This guard keeps a repeated Activate from spawning a second indicator.
        if (compassFollowTrans != null)
        {
            return;
        }
        compassFollowTrans = CompassIndicatorTrigger.Spawn(Compass.CompassIndicatorType.HealthPowerup, transform.position, null, 8f).gameObject.AddComponent<FollowTransform>();
        compassFollowTrans.followTransform = transform;
        compassFollowTrans.followOffset = Vector3.forward * CompassIndicatorTrigger.cameraZPos;
    }
    private void DestroyMinimapIndicator()
    {
        if (compassFollowTrans != null && compassFollowTrans.gameObject != null)
        {
            Destroy(compassFollowTrans.gameObject);
        }
        // Cleared even if the object was already gone, so the next Activate builds a new
        // indicator.
        compassFollowTrans = null;
    }
}
