/*
 * A planter that throws dark rock debris and green leaves from per-type offsets when broken, and a
 * small leaf burst each time it is hurt. The offset tables are static, built by the first Awake
 * and shared by all planters. Leaf bursts are skipped when the plant sprite is empty, and a type
 * missing from a table emits nothing from it.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

public class Planter : Destructible
{
    private static GameObject _prefab;
    public static GameObject Prefab
    {
        get
        {
            // Loads the prefab on first access and keeps it in _prefab for later calls.
            if (_prefab == null)
            {
                _prefab = ChaosBundle.Get("Assets/Prefabs/Environment/CastleBase/Planter.prefab");
            }
            return _prefab;
        }
    }

    public PlanterType planterType;
    private static Dictionary<PlanterType, Vector3[]> leafEmitPos;
    private static Dictionary<PlanterType, Vector3[]> stoneEmitPos;
    private SpriteRenderer plantSprite;

    public override void Awake() 
    {
        base.Awake();

        // Builds the tables only once; later planters reuse them.
        if (leafEmitPos == null || stoneEmitPos == null)
        {
            InitEmitDicts();
        }

        // PlantSprite must exist as a child, since EmitLeaves reads its sprite.
        plantSprite = transform.Find("PlantSprite").GetComponent<SpriteRenderer>();
    }

    public override void InitFSM()
    {
        base.InitFSM();
        // Swaps in the hurt state that adds the leaf burst.
        fsm.ReplaceState(new PlanterHurtState("Hurt", fsm, this));
    }

    public override void Break()
    {
        EmitRocks(8);
        EmitLeaves(14);
        base.Break();
    }

    private void EmitRocks(int particleCount = 8)
    {
        // Two bursts fire for each offset: particleCount fast-exploding pieces plus two more.
        // LargeRound has three offsets, so Break's call with 8 makes six calls and 30 pieces.
        if (stoneEmitPos.ContainsKey(planterType) && stoneEmitPos[planterType] != null)
        {
            for (int i = 0; i < stoneEmitPos[planterType].Length; i++)
            {
                PoolManager.GetPoolItem<RockDebrisEmitter>().EmitSingle(RockDebrisType.Dark, particleCount, transform.position + stoneEmitPos[planterType][i], RockDebrisEmitter.SmallCircleFastExplosionOverride);
                PoolManager.GetPoolItem<RockDebrisEmitter>().EmitSingle(RockDebrisType.Dark, 2, transform.position + stoneEmitPos[planterType][i]);
            }
        }
    }

    private void EmitLeaves(int particleCount = 14)
    {
        // A planter with no plant sprite emits no leaves.
        if (plantSprite.sprite != null && leafEmitPos.ContainsKey(planterType) && leafEmitPos[planterType] != null)
        {
            for (int i = 0; i < leafEmitPos[planterType].Length; i++)
            {
                // LargeRound has one offset 1.25 units up, so Break emits 14 leaves and each hit
                // 4.
                PoolManager.GetPoolItem<LeafEmitter>("FallingLeafBurstEmitter").EmitSingle(particleCount, transform.position + leafEmitPos[planterType][i], leafColor: LeafEmitter.LeafColor.Green);
            }
        }
    }

    private void InitEmitDicts()
    {
        // Only LargeRound has entries; other types fail ContainsKey and emit nothing.
        leafEmitPos = new Dictionary<PlanterType, Vector3[]>();
        leafEmitPos[PlanterType.LargeRound] = new Vector3[] { new Vector3(0, 1.25f, 0) };

        stoneEmitPos = new Dictionary<PlanterType, Vector3[]>();
        stoneEmitPos[PlanterType.LargeRound] = new Vector3[] { new Vector3(-0.33f, 0.5f, 0), new Vector3(0.33f, 0.5f, 0), new Vector3(0, 1, 0) };
    }

    public class PlanterHurtState : DestructibleHurtState
    {
        public Planter parent;

        public PlanterHurtState(string stateName, FSM parentFSM, Planter parentEntity) : base(stateName, parentFSM, parentEntity)
        {
            parent = parentEntity;
        }

        public override void OnEnter()
        {
            base.OnEnter();
            // Runs after base.OnEnter, adding four leaves per hit.
            parent.EmitLeaves(4);
        }
    }

    public enum PlanterType
    {
        LargeRound,
    }
}
