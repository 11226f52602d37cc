/*
 * Runs a timed loop that, while the item is active, drops a random hazard near the camera every
 * 2.5 to 4 seconds. Activate starts the SpawnDisasters coroutine on the parent entity and
 * Deactivate clears the flag that keeps it looping. Each pass waits on a shared stopwatch, re-arms
 * it with a new delay, and calls SpawnDisaster only when DiasterAllowed holds. SpawnDisaster takes
 * one camera position and picks one of five hazards. Each hazard coroutine offsets that position
 * randomly, often shows a casting circle or floor crack first, then creates the hazard and tags
 * its attack with its own ID.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Chaos;

public class RandomDisasters : Item
{
    public static string staticID = "RandomDisasters";
    /// <summary>
    /// Each hazard has its own ID string, passed to SetAttackInfo or SetSkillData, so its hits are
    /// tagged apart from the others.
    /// </summary>
    static readonly string meteorID = "RandomDisastersMeteor";
    static readonly string pressureID = "RandomDisastersPressure";
    static readonly string boulderID = "RandomDisastersBoulder";
    static readonly string thunderID = "RandomDisastersThunder";
    static readonly string blizzardID = "RandomDisastersBlizzard";

    /// <summary>
    /// Set by Activate and cleared by Deactivate, or by SpawnDisaster when the parent is gone; the
    /// spawn loop checks it once per pass.
    /// </summary>
    private bool disasterRunning;
    /// <summary>
    /// Gates the spawn loop. It starts with a 1 second delay, and SpawnDisasters re-arms it after
    /// every wait.
    /// </summary>
    private ChaosQuickStopwatch disasterStopwatch;
    /// <summary>
    /// Taken once per roll, so delayed extra spawns from the same roll aim at where the camera was
    /// when the roll happened, not where it is later.
    /// </summary>
    private Vector2 parentPosition;

    // Generic Decorations
    private CastingCircle currentCircle;

    // Disaster Decorations
    private MeteorStrike currentMS;
    private PressureWave currentPW;
    private BoulderDrop currentBD;
    private ThunderBlast currentTB;
    private Blizzard currentBL;

    /// <summary>
    /// Override mod set to 6, added to each blizzard's move speed stat so every blizzard moves at
    /// one fixed speed.
    /// </summary>
    private NumVarStatMod blizMoveMod;

    /// <summary>
    /// Read anew on each access, so every cooldown is an independent roll between 2.5 and 4
    /// seconds.
    /// </summary>
    private float CooldownDelay { get { return UnityEngine.Random.Range(2.5f, 4f); } }
    /// <summary>
    /// Spawns are skipped while a loading screen is up or outside a tier scene. The timer still
    /// re-arms, so the next try comes one cooldown later.
    /// </summary>
    private bool DiasterAllowed { get { return !LoadingScreen.loading && NextLevelLoader.InTierScene(string.Empty); } }

    public RandomDisasters()
    {
        ID = staticID;
        category = Item.Category.Misc;
        isCursed = true;
        hubOnly = true;

        disasterStopwatch = new ChaosQuickStopwatch(1f);
        blizMoveMod = new NumVarStatMod(ID, 6f, 10, VarStatModType.Override, false);
    }

    public override void Activate()
    {
		// Without a parent there is no MonoBehaviour to run the coroutine on, so the item stays
		// idle.
		if (parentEntity == null)
			return;

        disasterRunning = true;
        parentEntity.StartCoroutine(SpawnDisasters());
    }

    public override void Deactivate()
    {
        disasterRunning = false;
    }

    IEnumerator SpawnDisasters()
    {
        // Built once and reused. WaitWhile re-checks the lambda on every frame, so each yield
        // lasts until the stopwatch stops running.
        WaitWhile waitWhileStopwatch = new WaitWhile(() => disasterStopwatch.IsRunning);

        // Deactivate ends the loop only at this check, after the current wait finishes. Hazards
        // that are already spawned or delayed still go ahead.
        while (disasterRunning == true)
        {
            yield return waitWhileStopwatch;

            disasterStopwatch.SetDelay(CooldownDelay, false, true);

            if (DiasterAllowed)
                SpawnDisaster();

            // Yields one frame so the new delay is in effect before the next wait.
            yield return null;
        }
    }

    void SpawnDisaster()
    {
        if (parentEntity == null)
        {
            // A lost parent also stops the loop at its next check.
            disasterRunning = false;
            return;
        }

        parentPosition = CameraController.V2Position;

        // The integer Range excludes its upper bound, so results run from 0 to 4 and each has a
        // one-in-five chance. The value 4 lands in default and gives the thunder blast.
        switch (UnityEngine.Random.Range(0, 5))
        {
            case 0: parentEntity.StartCoroutine(SpawnBlizzard(parentPosition)); break;
            case 1:
                parentEntity.StartCoroutine(SpawnBoulderDrop(parentPosition));
                // One roll starts two or three boulder coroutines at 0, 0.25 and sometimes 0.75
                // seconds. Each one picks its own random offset.
                parentEntity.StartCoroutine(SpawnBoulderDrop(parentPosition, 0.25f));

                if  (Globals.RandBool == true)
                    parentEntity.StartCoroutine(SpawnBoulderDrop(parentPosition, 0.75f));

                break;
            case 2:
                parentEntity.StartCoroutine(SpawnMeteor(parentPosition));

                if (Globals.RandBool == true)
                    parentEntity.StartCoroutine(SpawnMeteor(parentPosition, 0.75f));

                break;
            case 3:
                parentEntity.StartCoroutine(SpawnPressureWave(parentPosition));

                if (Globals.RandBool == true)
                    parentEntity.StartCoroutine(SpawnPressureWave(parentPosition, 1f));

                break;
            default: SpawnThunderBlast(parentPosition); break;
        }
    }

    IEnumerator SpawnMeteor(Vector2 givenPosition, float givenDelay = 0f)
    {
        if (givenDelay > 0f)
            yield return new WaitForSeconds(givenDelay);

        // Lands anywhere within ±10 by ±6 units of the captured camera position.
        givenPosition += new Vector2(UnityEngine.Random.Range(-10f, 10f), UnityEngine.Random.Range(-6f, 6f));

        currentMS = PoolManager.GetPoolItem<MeteorStrike>();
        currentMS.Initialize(givenPosition, true, true);        
        currentMS.attack.SetAttackInfo(Enemy.globalEnemySkillCategory, meteorID, 1, false);
        // Animation speed is rolled between 1 and 2, so the time before impact varies from meteor
        // to meteor.
        currentMS.anim.speed = UnityEngine.Random.Range(1f, 2f);
        currentMS.shakeIntensity = 0.1f;
    }

    IEnumerator SpawnBlizzard(Vector2 givenPosition)
    {
        // Starts 8 to 10 units away horizontally and 4 to 6 vertically, each with a random sign,
        // so it comes from one of four diagonal corners.
        Vector2 spawnVec = givenPosition + new Vector2(UnityEngine.Random.Range(8f, 10f) * (Globals.RandBool ? 1f : -1f), UnityEngine.Random.Range(4f, 6f) * (Globals.RandBool ? 1f : -1f));
        // The circle appears at the spawn point, stays for the wait below, and is then handed to
        // the blizzard.
        currentCircle = CastingCirclePool.Spawn("Draw", spawnVec, false, null, true, true, 4.75f, 0f, 0f, CastingCircle.enemyColor, 0.75f);
        yield return Globals.waitForThreeQts;

        currentBL = Globals.ChaosInst<Blizzard>(Blizzard.Prefab, null, (Vector3)spawnVec);
        currentBL.attackBox.SetAttackInfo(Enemy.globalEnemySkillCategory, blizzardID, 1, false);
        currentBL.maxHitCount = 16;
        currentBL.duration = 4f;
        currentBL.useMovement = true;
        currentBL.movement.moveSpeedStat.AddMod(blizMoveMod);
        // Points from the spawn point toward a target up to 3 units from the camera position. For
        // example, spawning at (9,-5) and aiming at (1,0) gives (-8,5), which normalizes to about
        // (-0.85,0.53).
        currentBL.movement.moveVector = (givenPosition + UnityEngine.Random.insideUnitCircle * 3f - spawnVec).normalized;
        currentBL.castingCircle = currentCircle;
    }

    IEnumerator SpawnBoulderDrop(Vector2 givenPosition, float givenDelay = 0f)
    {
        if (givenDelay > 0f)
            yield return new WaitForSeconds(givenDelay);

        givenPosition += new Vector2(UnityEngine.Random.Range(-9f, 9f), UnityEngine.Random.Range(-6f, 6f));
        // The warning circle and floor crack mark the exact landing spot for the one-second wait
        // before the boulder is created.
        currentCircle = CastingCirclePool.Spawn("Draw", givenPosition, false, null, true, true, 1.75f, 2.25f, 0f, CastingCircle.enemyColor, 1f);
        PoolManager.GetPoolItem<FloorCrackEffect>().Crack(givenPosition, 0.5f, 1f, 0f, FloorCrackEffectType.Small);
        yield return Globals.waitForOne;

        currentBD = Globals.ChaosInst<BoulderDrop>(BoulderDrop.Prefab, null, (Vector3)givenPosition);
        currentBD.attack.SetAttackInfo(Enemy.globalEnemySkillCategory, boulderID, 1, false);
    }

    IEnumerator SpawnPressureWave(Vector2 givenPosition, float givenDelay = 0f)
    {
        if (givenDelay > 0f)
            yield return new WaitForSeconds(givenDelay);

        // Starts farther out than the blizzard, 12 to 14 units by 8 to 10 units, and travels back
        // across the camera area.
        Vector2 spawnVec = givenPosition + new Vector2(UnityEngine.Random.Range(12f, 14f) * (Globals.RandBool ? 1f : -1f), UnityEngine.Random.Range(8f, 10f) * (Globals.RandBool ? 1f : -1f));
        currentPW = Globals.ChaosInst<PressureWave>(PressureWave.Prefab, null, (Vector3)spawnVec);
        // Passes -1 where the other hazards pass 1, and useMaxHitCount is turned off below.
        currentPW.SetSkillData(Enemy.globalEnemySkillCategory, pressureID, -1, false, false);
        currentPW.maxWaveCount = 40;
        currentPW.maxSpeed = 1f;
        currentPW.moveVector = (givenPosition + UnityEngine.Random.insideUnitCircle * 3f - spawnVec).normalized;
        currentPW.useMaxHitCount = false;
    }

    /// <summary>
    /// Not a coroutine: the circle and blast are created in the same frame, and the blast's 0.8
    /// second delayTime matches the circle's 0.8 value.
    /// </summary>
    void SpawnThunderBlast(Vector2 givenPosition)
    {
        givenPosition += new Vector2(UnityEngine.Random.Range(-9f, 9f), UnityEngine.Random.Range(-6f, 6f));

        currentCircle = CastingCirclePool.Spawn("Draw", givenPosition, false, null, true, true, 0.8f, 4.25f, 0f, CastingCircle.enemyColor, 0.8f);
        currentTB = Globals.ChaosInst<ThunderBlast>(ThunderBlast.Prefab, null, (Vector3)givenPosition);
        currentTB.SetSkillData(Enemy.globalEnemySkillCategory, thunderID, 1, false);
        currentTB.delayTime = 0.8f;
    }
}
