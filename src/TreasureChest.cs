/*
 * A treasure chest that, on Start, derives its type from the loot table and may replace itself
 * with a party chest, an elemental chest or a mimic enemy before any base setup runs. A chest that
 * stays plays a spawn or open-idle animation for its type and registers a compass indicator. Death
 * goes through TreasureDeadState, which calls Break to drop loot with confetti and sound and
 * schedules removal, while Update plays the opened animation once destroyed is set.
 */
using System.Linq;
using UnityEngine;

public class TreasureChest : Destructible
{
    /// <summary>
    /// Each chance is rolled at most once per Start, in the order below.
    /// </summary>
    private static float elementalChance = 0.1f;
    private static float mimicChance = 0.13f;
    private static float partyChance = 0.02f;

    public static GameObject confettiExplosionPrefab;

    public TreasureChestType chestType;

    public bool opened;
    public bool preventElemental;
    public bool preventMimic;

    protected Vector2 spawnLocation;

    private static GameObject prefab;
    public static GameObject Prefab
    {
        get
        {
            return prefab ?? (prefab = ChaosBundle.Get("Assets/Prefabs/Environment/Destructibles/TreasureChest.prefab"));
        }
    }

    private CompassIndicatorTrigger compassTrigger;

    public override void InitFSM()
    {
        base.InitFSM();
        fsm.ReplaceState(new TreasureDeadState("Dead", fsm, this));
    }

    public override void Start()
    {
        // Empty or generic loot tables become TreasureChest, which SetChestType maps to Standard.
        if (lootTableName == string.Empty || lootTableName == "Destructible")
        {
            lootTableName = "TreasureChest";
        }

        //determine chest type based on loot table
        SetChestType();

        if (!opened)
        {
            // Party and elemental swaps apply only to unopened Standard chests that do not prevent
            // elemental.
            if (!preventElemental && chestType == TreasureChestType.Standard)
            {
                //test for Treasure Chest Party
                if (Random.value < partyChance)
                {
                    // Destroy is deferred to the end of the frame, so the transform is still
                    // readable for placing the replacement; returning skips base.Start.
                    Destroy(gameObject);
                    Globals.ChaosInst<TreasureChestParty>(givenPrefab: TreasureChestParty.Prefab, parentTransform: transform.parent, givenPosition: transform.position);
                    return;
                }

                //test for Elemental Treasure Chest
                if (Random.value < elementalChance)
                {
                    Destroy(gameObject);
                    Globals.ChaosInst<TreasureChestElemental>(givenPrefab: TreasureChestElemental.Prefab, parentTransform: transform.parent, givenPosition: transform.position);
                    return;
                }
            }

            //test for mimic
            if (Globals.InGameScene() && !preventMimic && Random.value < mimicChance)
            {
                // Mini and Standard chests become mimics of matching size; other types stay chests
                // even when the roll succeeds.
                if (chestType == TreasureChestType.Mini || chestType == TreasureChestType.Standard)
                {
                    Destroy(gameObject);

                    switch (chestType)
                    {
                        case TreasureChestType.Mini:
                            Enemy.Spawn(Enemy.EName.MimicEnemy, transform.position, transform.parent, true);
                            break;
                        case TreasureChestType.Standard:
                            Enemy.Spawn(Enemy.EName.MimicEnemyLarge, transform.position, transform.parent, true);
                            break;
                    }
                    return;
                }
            }
        }

        base.Start();

        if (opened)
        {
            // Animation names join a prefix with the enum name, for example SpawningMini or
            // OpenIdleBoss.
            anim.Play("OpenIdle" + chestType, -1, 0f);
        }
        else
        {
            anim.Play("Spawning" + chestType, -1, 0f);
            SoundManager.PlayAudioWithDistance("StandardChestSpawn", transform.position, maxDistFromListener: 24f);
        }

     // Only one compass indicator is spawned per chest.
     if (compassTrigger == null)
     {
         compassTrigger = CompassIndicatorTrigger.Spawn(Compass.CompassIndicatorType.TreasureChest, transform.position, transform, 3, -1);
     }
    }

    public void SetChestType()
    {
        // MiniBoss is checked before Boss because any name containing MiniBoss also contains Boss;
        // a table named ForestMiniBoss yields MiniBoss, not Boss.
        if (lootTableName.Contains("MiniBoss"))
        {
            chestType = TreasureChestType.MiniBoss;
        }
        else if (lootTableName.Contains("Boss"))
        {
            chestType = TreasureChestType.Boss;
        }
        else if (lootTableName == "TreasureChestSmall")
        {
            chestType = TreasureChestType.Mini;
        }
        else if (lootTableName == "TreasureChestElemental")
        {
            chestType = TreasureChestType.Elemental;
        }
        else
        {
            // Any other name, including TreasureChest, falls back to Standard.
            chestType = TreasureChestType.Standard;
        }
    }

    public override void Update()
    {
        // Opened chests skip base.Update entirely and keep the animation Start chose.
        if (opened)
        {
            return;
        }

        base.Update();

        // After Break sets destroyed, the opened animation is played again every frame.
        if (destroyed)
        {
            anim.Play("Opened" + chestType);
        }
    }

    //trigger collisions are ignored
    public override void OnTriggerEnter2D(Collider2D col)
    {
    }

    /// <summary>
    /// Replaces the base break: marks the chest destroyed even when dropLoot is off, and only then
    /// drops loot, confetti and sound.
    /// </summary>
    public override void Break()
    {
        destroyed = true;

        if (!dropLoot)
        {
            return;
        }

        spawnLocation = transform.position;

        //drop loot
        LootManager.DropLoot(lootTableName, spawnLocation);

        // Confetti and sound start 1.2 units above the drop point.
        spawnLocation.y += 1.2f;
        PoolManager.GetPoolItem<ConfettiEffect>().EmitSingle(50, spawnLocation);
        SoundManager.PlayAudioWithDistance("StandardChestOpen", spawnLocation, maxDistFromListener: 24f);
    }

    public void PlaySpawnEffect()
    {
        // Sparkles appear half a unit below the sprite.
        PoolManager.GetPoolItem<ParticleEffect>("SparkleAura").Emit(10, spriteRenderer.transform.position - Vector3.up * 0.5f, ParticleEffectOverrides.Radius1p5);
    }

    public class TreasureDeadState : DestructibleDeadState
    {
        public TreasureDeadState(string stateName, FSM parentFSM, TreasureChest parentEntity) : base(stateName, parentFSM, parentEntity) { }

        /// <summary>
        /// Replaces the base Dead behaviour: breaks the chest, then schedules destruction after
        /// autoDestroyDelay when autoDestroyOnDeath is set.
        /// </summary>
        public override void OnEnter()
        {
            parent.Break();
            if (parent.autoDestroyOnDeath && parent.gameObject != null)
            {
                Destroy(parent.gameObject, parent.autoDestroyDelay);
            }
        }
    }
}
