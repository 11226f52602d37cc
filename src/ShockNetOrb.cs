/*
 * Drives a shock orb that, after its throw, strikes each point in targetLocList in order with a
 * LightningStream. The first strike waits for the flight time plus initDelay counted from Start,
 * and each later strike waits attackDelay. Each target is removed once struck. After the last one,
 * the orb is destroyed after atkHitCount × atkHitInterval, which is 5 × 0.1 = 0.5 s with the
 * defaults. The caller fills the list and calls SetSkillVars before the first strike.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class ShockNetOrb : ThrownItem {
    private static GameObject prefab;
    public static GameObject Prefab {
        get {
            return prefab ??= ChaosBundle.Get("Assets/Prefabs/ThrownItems/ShockNetOrb.prefab");
        }
    }

    [HideInInspector] public List<Vector2> targetLocList = new List<Vector2>();
    [HideInInspector] public float initDelay = 1;
    [HideInInspector] public float attackDelay = 1;

    [HideInInspector] public int atkHitCount = 5;
    [HideInInspector] public float atkHitInterval = 0.1f;

    //Variables
    private int attackStopwatchID;
    private bool attackComplete;

    private string skillCategory;
    private string skillID;
    private int skillLevel;

    //--UNITY METHODS--//
    public override void Start() {
        base.Start();

        // The timer starts at spawn, so its span has to cover the flight as well as initDelay.
        attackStopwatchID = ChaosStopwatch.Begin(GetFlightTime + initDelay);

        //Play sound
        SoundManager.PlayAudioWithDistance("StaticCrackle", transform.position, overridePitch: SoundManager.StandardPitchRange);
    }

    public override void Update() {
        //Handle Throw
        if (!throwComplete)
            return;

        //Fire Attack Stream
        if (!attackComplete && ChaosStopwatch.Check(attackStopwatchID)) {
            // The list must hold at least one point once the throw completes, because indexing an
            // empty List throws.
            FireLightningStream(targetLocList[0]);
            targetLocList.RemoveAt(0);

            //Check Complete
            attackComplete = targetLocList.Count <= 0;
            if (attackComplete)
                Destroy(gameObject, atkHitCount * atkHitInterval);
            else
                attackStopwatchID = ChaosStopwatch.Begin(attackDelay);
        }
    }

    //Setters
    public void SetSkillVars(string givenCategory, string givenID, int givenLevel = 1) {
        skillCategory = givenCategory;
        skillID = givenID;
        skillLevel = givenLevel;
    }

    private void FireLightningStream(Vector2 givenLocation) {
        CameraController.ShakeCamera();

        //Spawn Striking Bolt
        LightningStream boltStream = Globals.ChaosInst<LightningStream>(LightningStream.Prefab, transform.parent, spriteTrans.position);
        boltStream.hitCount = atkHitCount;
        boltStream.hitInterval = atkHitInterval;
        boltStream.targetLocation = givenLocation;
        boltStream.attack.SetAttackInfo(skillCategory, skillID, skillLevel);
    }
}
