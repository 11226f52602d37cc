/*
 * Summon states for the mini-boss. The general state spawns up to spawnCountPerWave minions spread
 * around the boss's origin, with each point pulled in to the first wall or obstacle. It keeps its
 * own cooldown: a full one after a summon, and half of it while the minion cap is full. The laser
 * variant instead kills its current orbs and respawns five one-HP laser orbs around the origin,
 * stored on the boss so its death clears them.
 */
using UnityEngine;
using System;

public class MiniBossSummonState : Enemy.SummonState {
    public int healthAdded;
    public int spawnCountPerWave = 1;

    public MiniBoss parent;

    float baseCDValue = 0f;

    public MiniBossSummonState(string newName, FSM newFSM, MiniBoss newEnt, int newReq, int newPriority, float newMin, float newMax, float newCD, bool newAuto = true) : 
        base(newName, newFSM, newEnt, newReq, newPriority, newMin, newMax, 0f, newAuto) {
        parent = newEnt;
        disablePowerUpEffect = true;
        spawnRange = 4f;
        // healthAdded is still 0 here; OnEnter copies its current value into the modifier before
        // each summon.
        healthMod = new NumVarStatMod(newName, healthAdded, 10, VarStatModType.Additive, true);
        baseCDValue = newCD;
        cdResetTime = newCD * 0.5f;

        if(!parent.isFinalRoom) {
            // Outside the final room the first summon is held back by half the cooldown.
            StartCooldown(cdResetTime);
        }
    }

    public override bool IsReady() {
        if(base.IsReady()) {
            // A ready state with no free minion slots is refused and checked again after the
            // shorter reset time.
            if(minions.Count < maxMinionCount) {
                StartCooldown(baseCDValue);
                return true;
            }
            else {
                StartCooldown(cdResetTime);
            }
        }

        return false;
    }

    public override void OnEnter() {
        healthMod.modValue = healthAdded;
        base.OnEnter();
    }
    
    public override void SummonEnemies() {
        // The wave is limited to the free slots; for example, 1 per wave with max 3 and 3 alive
        // gives 0 spawns.
        spawnCount = Mathf.Min(spawnCountPerWave, maxMinionCount - curMinionCount);

        for(int i = 0; i < spawnCount; i++) {
            SummonEnemy(Globals.GetLinecastVector(parent.myOrigin, 
                                                  (Vector2)parent.myOrigin + spawnRange * Globals.GetCirclePositionVector(spawnCount + 1, i + 1), 
                                                  ChaosCollisions.layerAllWallAndObst));
        }

        SoundManager.PlayAudioWithDistance("EnemyCast", parent.transform.position);
    }
}


public class MiniBossLaserSummonState : MiniBossSummonState {
    Vector2 currentOri;
    Vector2 offsetVec;

    public MiniBossLaserSummonState(FSM newFSM, MiniBoss newEnt, string newAnimStr) : base("LaserSummon", newFSM, newEnt, 0, 10, 0f, 30f, 60f) {
        // Orbs go into the boss's own list, so MiniBossDeadState also kills them.
        parentSummonsList = parent.summonedLaserOrbs;
        enemyPrefabKey = "LaserOrb";

        maxMinionCount = 5;
        spawnCountPerWave = 5;
        spawnRange = 20f;

        healthMod = new NumVarStatMod("1HPOverride", 1f, 10, VarStatModType.Override, true);
        healthAdded = 1;
        castingAnimName = newAnimStr;
        // The first laser summon is delayed by 30 s regardless of room.
        StartCooldown(30f);
    }

    public override void OnEnter() {
        parent.AllowHurtState(false);
        base.OnEnter();
    }
    
    public override void SummonEnemies() {
        //Destroy all summons first.
        foreach(Entity ent in parentSummonsList) {
            if(ent == null) continue;
            ent.health.CurrentHealthValue = -1;
            ent.fsm.QueueChangeState("Dead");
        }

        currentOri = parent.myOrigin;

        for(int i = 0; i < maxMinionCount; i++) {
            // Orbs use the odd slots of a circle with twice as many positions; the linecast end is
            // pulled back by one offset so an orb stopped by a wall spawns short of it.
            offsetVec = Globals.GetCirclePositionVector(maxMinionCount * 2, i * 2 + 1);
            SummonEnemy(Globals.GetLinecastVector(currentOri, (currentOri + offsetVec * spawnRange), ChaosCollisions.layerAllWallAndObst) - offsetVec);
        }

        SoundManager.PlayAudioWithDistance("EnemyCast", parent.transform.position);
    }
}
