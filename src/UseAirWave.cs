/*
 * On execution, spawns an AirWave aimed along the input vector and configures its wave count, pool
 * size, spawn rate and lifetime. Lifetime is a stopwatch the wave object holds. SetEmpowered
 * switches these settings between a normal set (10 waves, 0.03 s, 2 s) and an empowered set (12
 * waves, 0.025 s, 2.5 s). A dust burst and a camera shake go with the cast.
 */
using UnityEngine;

public partial class Player
{
    public class UseAirWave : SkillState
    {
        public static string staticID = "UseAirWave";

        AirWave currentAW;

        int waveCount = 10;
        float spawnRate = 0.03f;
        float duration = 2f;

        public UseAirWave(FSM parentFSM, Player parentEntity) :
            base(
                staticID,
                parentFSM,
                parentEntity)
        {
            SetAnimTimes(0.1f, 0.2f, 0.3f, 0.6f, 0.8f, 1f);
        }

        public override void SetEmpowered(
            bool givenStatus, BoolVarStatMod givenMod)
        {
            base.SetEmpowered(givenStatus, givenMod);
            if (IsEmpowered)
            {
                waveCount = 12;
                spawnRate = 0.025f;
                duration = 2.5f;
            }
            else
            {
                waveCount = 10;
                spawnRate = 0.03f;
                duration = 2f;
            }
        }

        #region StateMethods
        public override void ExecuteSkill()
        {
            base.ExecuteSkill();

            currentAW = this.ChaosInst<AirWave>(AirWave.Prefab);
            currentAW.SetSkillData(parent.skillCategory, skillID);
            currentAW.moveVector = inputVector;
            currentAW.maxWaveCount = waveCount;
            // The pool is sized to the maximum wave count, so one pooled instance exists for each
            // wave.
            currentAW.wavePoolSize = waveCount;
            currentAW.spawnRate = spawnRate;
            // PvP cuts the lifetime to 65 %: an empowered PvP cast lasts 2.5 × 0.65 = 1.625 s.
            currentAW.durationStopwatchID = ChaosStopwatch.Begin(
                duration * (GameController.pvpOn ? 0.65f : 1f));

            DustEmitter tempEmitter = PoolManager.GetPoolItem<DustEmitter>();
            // Eighteen dust particles burst at the angle of the reversed input vector, from half a
            // unit ahead of the player.
            tempEmitter.EmitDirBurst(
                18,
                Globals.GetRotationVector(
                    -inputVector).z,
                16f,
                emitPosition: (parent.transform.position + 
                    ((Vector3)inputVector * 0.5f)));

            CameraController.ShakeCamera(0.25f);
        }
        #endregion
    }
}
