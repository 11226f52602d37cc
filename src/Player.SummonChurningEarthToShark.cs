/*
 * Implements the player's summon skills as nested skill states run by the player's FSM, each
 * mostly spawning and configuring a world object when the skill executes. Constructors set cancel
 * thresholds, animation timing and preloaded prefabs. SetEmpowered, OnEnter and the ultimate or
 * signature flags swap tuning values before ExecuteSkill reads them, so that order matters. Each
 * spawned object is given the skill category, skill ID and often the current level and aim vector.
 * Work that spans frames runs as coroutines on the parent player: the stealth fade, the homing
 * missile cloud and the meteor storm. The lightning storm instead keeps one storm object alive
 * across state entries.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Chaos.ListExtensions;
using Chaos.AnimatorExtensions;
using UnityEngine.SceneManagement;

public partial class Player : Entity
{
    #region Skills

#region - Skill.SummonChurningEarth -

    public partial class SummonChurningEarth : SkillState
    {
        public static string staticID = "SummonChurningEarth";

        /// <summary>
        /// Also sets how long the earth lasts: destroyDelay is hitCount × hitInterval, so 4 hits
        /// give 4 × 0.5 = 2.
        /// </summary>
        private static float hitInterval = 0.5f;

        public override void ExecuteSkill()
        {
            base.ExecuteSkill();

            // The position is captured once so the spawned earth and every burst effect below line
            // up on the same point.
            currentPosition = parent.transform.position;
            currentCE = this.ChaosInst<ChurningEarth>(ChurningEarth.Prefab, currentPosition);
            currentCE.SetSkillData(parent.skillCategory, skillID);
            currentCE.moveVector = inputVector;
            // The pool size and the maximum wave count both take waveCount, so they always stay
            // equal.
            currentCE.wavePoolSize = waveCount;
            currentCE.maxWaveCount = waveCount;
            currentCE.hitCount = hitCount;
            currentCE.hitInterval = hitInterval;
            // Ties the lifetime to the hit schedule, so the object lives exactly as long as its
            // hits need.
            currentCE.destroyDelay = (hitCount * hitInterval);

            PoolManager.GetPoolItem<DustEmitter>().EmitCircle(80, 0.25f, -1, -1, currentPosition);
            PoolManager.GetPoolItem<RockDebrisEmitter>().EmitSingle(4, currentPosition, RockDebrisEmitter.FloorExplosionOverride);
            PoolManager.GetPoolItem<RockMedDebrisEmitter>().EmitSingle(2, currentPosition, RockDebrisEmitter.FloorExplosionOverride);
            PoolManager.GetPoolItem<FloorCrackEmitter>().Emit(1, currentPosition);
            CameraController.ShakeCamera(0.5f, false);
        }
    }

#endregion

#region - Skill.SummonDecoyDash -

    public class SummonDecoyDash : SkillState
    {
        public static string staticID = "SummonDecoy";

        private GameObject decoyDashPrefab;
        private GameObject currentDecoy;

        /// <summary>
        /// Reassigned on every stealth call; the waiting loop reads this field each frame, so a
        /// newer stopwatch replaces the older one.
        /// </summary>
        private int stealthStopwatchID;
        /// <summary>
        /// True while the invisibility timer runs; a recast that finds it set only restarts the
        /// timer instead of starting a second wait loop.
        /// </summary>
        private bool isStealthed;

        /// <summary>
        /// Seconds of invisibility given to the player on each cast.
        /// </summary>
        private float stealthDuration = 1.5f;

        public SummonDecoyDash(FSM parentFSM, Player parentEntity)
            :base (staticID, parentFSM, parentEntity)
        {
            cancelThreshold = 0.5f;

            // The decoy prefab is loaded once per state object here, not on every cast.
            decoyDashPrefab = ChaosBundle.Get("Assets/Prefabs/PlayerSkills/DecoyDash.prefab");
        }
        public override void OnEnter()
        {
            BaseOnEnter();

            // The aim is read on entry because the decoy is spawned right away, offset from the
            // player by inputVector, and dashes along the same vector.
            inputVector = GetInputVector();

            parent.CleanUpPlayerSummonsList();
            currentDecoy = UnityEngine.Object.Instantiate(decoyDashPrefab, parent.transform.position + (Vector3)inputVector, Quaternion.identity);
            // The category suffix gives decoys from different skill categories distinct names.
            currentDecoy.name = decoyDashPrefab.name + parent.skillCategory;
            DecoyDash tempDecoy = currentDecoy.GetComponent<DecoyDash>();
            tempDecoy.parentPlayer = parent;
            tempDecoy.paletteIndex = parent.outfitColorIndex;
            tempDecoy.dashVector = inputVector;
            // Lifetime and base health come from the skill data keys "duration" and "baseHealth",
            // not from fields of this state.
            tempDecoy.summonDuration = skillData.GetValue<float>("duration");
            tempDecoy.health.healthStat.BaseValue = skillData.GetValue<int>("baseHealth");
            tempDecoy.attack.SetAttackInfo(parent.skillCategory, skillID, currentLevel, isUltimate);

            // Runs on the parent player because the stealth outlives this state, which leaves as
            // soon as Update lets it.
            parent.StartCoroutine(StealthPlayer(parent, stealthDuration));
        }
        public override void Update()
        {
            ExitToSkillOrRunOrIdle();
        }
        /// <summary>
        /// Hides the player at once: light intensity goes to 0 and sprite alpha to 0. It then
        /// (re)starts the stopwatch. A second call while already stealthed only restarts the timer
        /// and ends, leaving the first coroutine's loop waiting on the new ID. During stealth the
        /// player is out of GameController.allies. Afterwards the player is re-added unless the FSM
        /// state name contains "Dead", and then fades back in.
        /// </summary>
        private IEnumerator StealthPlayer (Player player, float stealthDur)
        {
            // White is kept as the fallback when there is no sprite renderer, so the fade loop is
            // never reached with an unread colour.
            Color spriteColor = Color.white;

            if (parent.playerLight != null)
            {
                parent.playerLight.intensity = 0;
            }
            if (parent.spriteRenderer != null)
            {
                spriteColor = parent.spriteRenderer.color;
                spriteColor.a = 0;
                parent.spriteRenderer.color = spriteColor;
            }

            stealthStopwatchID = ChaosStopwatch.Begin(stealthDur);

            if (isStealthed)
            {
                yield break;
            }

            isStealthed = true;
            GameController.allies.Remove(player.gameObject);

            while(!ChaosStopwatch.Check(stealthStopwatchID))
            {
                yield return null;
            }

            isStealthed = false;
            // The check against "Dead" keeps a player who died during stealth out of the allies
            // list.
            if (player.gameObject != null && !player.fsm.currentStateName.Contains("Dead"))
            {
                GameController.allies.Add(player.gameObject);
            }
            // The gradual fade needs both the light and the renderer; if either is missing, the
            // block below snaps the visible one straight back.
            if (parent.playerLight != null && parent.spriteRenderer != null)
            {
                // Light rises 5 per second and alpha 2 per second. With a target intensity of 1
                // the loop runs about 0.2 s, leaving alpha near 0.4, so the snap below finishes
                // the fade.
                while (!isStealthed && parent.playerLight.intensity <= parent.currentLightIntensity)
                {
                    parent.playerLight.intensity += Time.deltaTime * 5f;
                    spriteColor.a += Time.deltaTime * 2;
                    parent.spriteRenderer.color = spriteColor;

                    yield return null;
                }
            }
            // Skipped when a new stealth began during the fade, so full visibility is not forced
            // onto a player who should be hidden.
            if (!isStealthed)
            {
                if (parent.playerLight != null)
                {
                    parent.playerLight.intensity = parent.currentLightIntensity;
                }
                if (parent.spriteRenderer != null)
                {
                    spriteColor.a = 1;
                    parent.spriteRenderer.color = spriteColor;
                }
            }

            yield break;
        }
    }

#endregion

#region - Skill.SummonFireWall -

    public class SummonFireWall : SkillState
    {
        public static string staticID = "SummonFireWall";
        /// <summary>
        /// Distance between neighbouring fire waves; also used to offset and centre the walls in
        /// ExecuteSkill.
        /// </summary>
        private static float waveSpacing = 0.75f;

        private int waveCount = 5;
        private float waveDuration = 3;
        private FireWall currentFW;
        private Vector2 spawnPosition;
        private Vector2 perpendVec;
        private Vector2 empOffset;
        public SummonFireWall(FSM parentFSM, Player parentEntity)
            :base (staticID, parentFSM, parentEntity)
        {
            SetAnimTimes(0.15f, 0.2f, 0.25f, 0.6f, 0.8f, 1);
        }
        public override void SetEmpowered(bool givenStatus, BoolVarStatMod givenMod)
        {
            base.SetEmpowered(givenStatus, givenMod);
            // Empowered casts make two walls, so they use 4 waves each lasting 3.5 instead of one
            // wall of 5 waves lasting 3.
            if (IsEmpowered)
            {
                waveCount = 4;
                waveDuration = 3.5f;
            }
            else
            {
                waveCount = 5;
                waveDuration = 3;
            }
        }
        public override string OnEnterAnimStr
        {
            get
            {
                // Empowered uses the point-blank AoE animation; otherwise the forehand plays when
                // facing right and the backhand when facing left.
                return IsEmpowered ? parent.PBAoEAnimStr : parent.isFacingRight ? parent.ForehandAnimStr : parent.BackhandAnimStr;
            }
        }
        public override void ExecuteSkill()
        {
            base.ExecuteSkill();
            CameraController.ShakeCamera(0.25f, false);

            // The aim point is found by GetSafeLinecastVector, up to 2.25 along inputVector and
            // tested against the wall and obstacle layers.
            spawnPosition = Globals.GetSafeLinecastVector((Vector2)parent.transform.position, inputVector, 2.25f, ChaosCollisions.layerAllWallAndObst);
            // Walls travel sideways to the aim, along this perpendicular rather than along
            // inputVector.
            perpendVec = Globals.GetPerpendicular(inputVector, true);
            if (IsEmpowered)
            {
                // Two walls start half a spacing (0.375) either side of the aim point and head
                // outward in opposite directions. Each is tilted back by 0.125 of inputVector and
                // renormalised.
                empOffset = perpendVec * waveSpacing * 0.5f;

                CreateFireWall(spawnPosition + empOffset, (perpendVec - (inputVector * 0.125f)).normalized);
                CreateFireWall(spawnPosition - empOffset, (-perpendVec - (inputVector * 0.125f)).normalized);
            }
            else
            {
                // Moves the start back by floor(waveCount / 2) spacings so the wall spans the aim
                // point. With 5 waves that is 2 × 0.75 = 1.5, giving wave offsets of −1.5 to +1.5.
                spawnPosition -= perpendVec * (Mathf.FloorToInt(waveCount * 0.5f) * waveSpacing);
                CreateFireWall(spawnPosition, perpendVec);
            }
        }
        private void CreateFireWall (Vector2 givenPosition, Vector2 givenDirection)
        {
            // currentFW only keeps the last wall made; the empowered path overwrites it with the
            // second wall.
            currentFW = this.ChaosInst<FireWall>(FireWall.Prefab, givenPosition);
            currentFW.wavePoolSize = waveCount;
            currentFW.maxWaveCount = waveCount;
            currentFW.moveVector = givenDirection;
            currentFW.spawnRate = 0.05f;
            currentFW.spacing = waveSpacing;
            currentFW.SetSkillData(parent.skillCategory, skillID);
            currentFW.stopLayerMask = ChaosCollisions.layerAllWallAndObst;
            currentFW.ignoreSoundTimeRestriction = false;
            currentFW.destroyDelay = waveDuration;
            currentFW.lowParticleMode = true;
        }
    }

#endregion

#region - Skill.SummonHomingMissiles -

    public class SummonHomingMissilesState : ProjectileAttackState
    {
        public static string staticID = "SummonHomingMissiles";

        private HomingMissile currentHM;

        private Vector2 currentPosition;
        private Vector2 seedVector;

        /// <summary>
        /// Index of the next point on a SeedMax-point circle where a replacement missile spawns; it
        /// starts random in 0–5 and goes up by one per interval.
        /// </summary>
        private int seedValue;
        private const int SeedMax = 6;

        private int spawnCount = 7;
        private float duration = 2.75f;
        private float homingRadius = 5f;

        /// <summary>
        /// Holds only missiles from the ultimate cloud, so the coroutine can count how many are
        /// still orbiting.
        /// </summary>
        private List<HomingMissile> hmList = new List<HomingMissile>();

        /// <summary>
        /// durationStopwatch bounds the whole cloud and drives the cast bar; intervalStopwatch
        /// limits replacement spawns to one per 0.125 interval.
        /// </summary>
        private ChaosQuickStopwatch durationStopwatch = new ChaosQuickStopwatch(3);
        private ChaosQuickStopwatch intervalStopwatch = new ChaosQuickStopwatch(0.125f);

        public SummonHomingMissilesState (FSM parentFSM, Player parentEntity)
            :base (staticID, parentFSM, parentEntity)
        {
            hasSignatureVariant = true;
            SetAnimTimes(0.1f, 0.2f, 0.3f, 0.6f, 0.8f, 1);
        }
        public override string OnEnterAnimStr
        {
            get
            {
                return parent.PBAoEAnimStr;
            }
        }
        public override void SetEmpowered(bool givenStatus, BoolVarStatMod givenMod)
        {
            base.SetEmpowered(givenStatus, givenMod);
            // Empowered casts fire 10 missiles that orbit for 4 instead of 7 for 2.75.
            if (IsEmpowered)
            {
                spawnCount = 10;
                duration = 4;
            }
            else
            {
                spawnCount = 7;
                duration = 2.75f;
            }
        }
        public override void OnEnter()
        {
            base.OnEnter();
            // Set on entry from the ultimate flag, so missiles created in this cast use a radius
            // of 7 for ultimates and 5 otherwise.
            homingRadius = isUltimate ? 7 : 5;
        }
        public override void ExecuteSkill()
        {
            base.ExecuteSkill();

            SoundManager.PlayWithDistAndSPR("HomingMissile", parent.transform.position, 1f);
            CameraController.ShakeCamera(0.25f, false);

            // Ultimates skip the one-off ring and run the sustained cloud on the parent player.
            if (isUltimate)
            {
                parent.StartCoroutine(CreateHomingCloud());
                return;
            }

            CreateHomingRing(spawnCount);
        }
        /// <summary>
        /// A random unit seed rotates the evenly spaced pattern, so each cast's ring sits at a
        /// different angle; all missiles start from attackOriginTrans.
        /// </summary>
        private void CreateHomingRing (int givenCount, bool addToList = false)
        {
            currentPosition = parent.attackOriginTrans.position;
            seedVector = UnityEngine.Random.insideUnitCircle.normalized;
            for (int i = 0; i < givenCount; i++)
            {
                CreateHomingMissile(currentPosition, Globals.GetRotatedCircleVector(givenCount, i, seedVector), addToList);
            }
        }
        private void CreateHomingMissile(Vector2 givenPosition, Vector2 givenVector, bool addToList = false)
        {
            // The missile spawns one direction vector away from the origin, and the same vector
            // seeds its orbit with the current duration and homingRadius.
            currentHM = (HomingMissile)CreateProjectile(HomingMissile.Prefab, givenPosition + givenVector);
            currentHM.InitOrbitVars(givenVector, duration, homingRadius);

            // Only cloud missiles are tracked, and they are also flagged as ultimate in their
            // attack info.
            if (addToList)
            {
                hmList.Add(currentHM);
                currentHM.attackBox.atkInfo.isUltimate = true;
            }
        }
        /// <summary>
        /// Walks backwards so RemoveAt does not shift unvisited entries. It drops missiles that are
        /// gone or no longer in orbit mode, so Count reflects only active orbiters.
        /// </summary>
        private void CleanUpList()
        {
            for (int i = hmList.Count - 1; i >= 0; i--)
            {
                if (hmList[i] == null || !hmList[i].orbitMode)
                {
                    hmList.RemoveAt(i);
                }
            }
        }
        /// <summary>
        /// Resets every live tracked missile before clearing, so missiles from an earlier cloud do
        /// not linger beside the new one.
        /// </summary>
        private void ResetList()
        {
            for (int i = hmList.Count - 1; i >= 0; i--)
            {
                if (hmList[i] != null)
                {
                    hmList[i].ResetProjectile();
                }
            }
            hmList.Clear();
        }
        /// <summary>
        /// Ends any current cast and waits a frame. A recast while the cloud is running adds a
        /// fresh ring to the tracked list and stops, so the earlier coroutine's loop keeps managing
        /// all of them. Otherwise the old missiles are reset, the timer starts and a ring is made.
        /// Each interval then prunes the list and adds one missile while fewer than spawnCount
        /// orbit. For example, if 3 of 10 leave orbit, one is replaced per 0.125 until 10 orbit
        /// again.
        /// </summary>
        private IEnumerator CreateHomingCloud()
        {
            parent.hud.castBar.EndCast();
            yield return null;

            if (durationStopwatch.IsRunning)
            {
                durationStopwatch.IsRunning = true;
                parent.hud.castBar.StartCast(durationStopwatch.ID, false);
                CreateHomingRing(spawnCount, true);
                yield break;
            }

            ResetList();
            yield return null;
            durationStopwatch.IsRunning = true;
            parent.hud.castBar.StartCast(durationStopwatch.ID, false);
            CreateHomingRing(spawnCount, true);

            seedValue = UnityEngine.Random.Range(0, SeedMax);
            while (durationStopwatch.IsRunning)
            {
                if (!intervalStopwatch.IsRunning)
                {
                    intervalStopwatch.IsRunning = true;
                    seedValue++;
                    
                    CleanUpList();
                    // After a recast the list can hold more than spawnCount, and no replacements
                    // spawn until it drops below.
                    if (hmList.Count < spawnCount)
                    {
                        CreateHomingMissile(parent.attackOriginTrans.position, Globals.GetCirclePositionVector(SeedMax, seedValue), true);
                    }
                }

                yield return null;
            }
            parent.hud.castBar.EndCast();
        }
    }

#endregion

#region - Skill.SummonIceSwordState -

    public class SummonIceSwordState : SkillState
    {
        public static string staticID = "SummonIceSword";

        private Transform rotatorTrans;

        private IceSword currentIS;

        private bool swingStarted;

        /// <summary>
        /// Priority-10 modifier switched on in OnEnter and off in OnExit, so the player ignores
        /// hurt for the whole swing state.
        /// </summary>
        private BoolVarStatMod skillIgnoreMod = new BoolVarStatMod("iceSwordIgnoreMod", true, priority: 10);
        public SummonIceSwordState(FSM parentFSM, Player parentEntity)
            :base (staticID, parentFSM, parentEntity)
        {
            isMeleeSkill = true;
            // The cooldown is not started on entry; this state leaves it to the base skill flow.
            startCooldownOnEnter = false;

            SetAnimTimes(0, 0.2f, 0, 0.6f, 0.8f, 1);
        }
        public override string OnEnterAnimStr
        {
            get
            {
                return parent.ForehandAnimStr;
            }
        }
        public override void OnEnter()
        {
            base.OnEnter();
            parent.health.ToggleIgnoreHurt(skillIgnoreMod, true);

            // Cleared on each entry so a new cast waits again for the sword's intro animation
            // before swinging.
            swingStarted = false;
        }
        public override void Update()
        {
            // A dash cancel is checked first and skips the base update entirely when it fires.
            if (CancelToDash()) 
            {
                return;
            }

            base.Update();
        }
        public override void FixedUpdate()
        {
            // Until the swing starts, the player is held on the forehand pose at animStartTime
            // every physics step. The sword's swing starts, at 1.25 speed with its sound, only
            // once its current animation has fully played.
            if (!swingStarted)
            {
                parent.anim.PlayDirectional(parent.ForehandAnimStr, -1, animStartTime);
                if (currentIS != null && currentIS.anim.AnimPlayed(1f))
                {
                    swingStarted = true;
                    currentIS.anim.speed = 1.25f;
                    currentIS.anim.Play("Swing", -1, 0);
                    SoundManager.PlayAudioWithDistance("StandardHeavySwing", parent.transform.position);
                }
            }
        }
        public override void OnExit()
        {
            base.OnExit();
            parent.health.ToggleIgnoreHurt(skillIgnoreMod, false);

            // currentIS may remain from an earlier cast, so it is checked before EndSwing ends the
            // swing on exit.
            if (currentIS != null && currentIS.gameObject != null)
            {
                currentIS.EndSwing();
            }
        }
        public override void ExecuteSkill()
        {
            base.ExecuteSkill();

            // A new rotator object is made on each cast at the attack origin, turned by the
            // reversed aim, and given to ChaosInst as the sword's last argument.
            rotatorTrans = new GameObject("IceSwordRotator").transform;
            rotatorTrans.position = parent.attackOriginTrans.position;
            rotatorTrans.localEulerAngles = Globals.GetRotationVector(-inputVector);

            currentIS = this.ChaosInst<IceSword>(IceSword.Prefab, null, null, rotatorTrans);
            currentIS.attack.SetAttackInfo(parent.skillCategory, skillID);
            // Plays the intro at double speed; FixedUpdate switches to 1.25 when the swing begins.
            currentIS.anim.speed = 2f;

            // Mirroring the rotator on X flips the sword for every facing except Left.
            if (parent.facingDirection != FacingDirection.Left)
            {
                rotatorTrans.localScale = new Vector3(-1, 1, 1);
            }
        }
    }

#endregion

#region - Skill.SummonIceWaveState -

    public class SummonIceWaveState : SkillState
    {
        public static string staticID = "SummonIceWave";

        private int waveCount = 5;
        private int ultCounter;

        private IceWaveBase currentIW;

        private Vector2 currentPosition;
        public SummonIceWaveState(FSM parentFSM, Player parentEntity)
            :base (staticID, parentFSM, parentEntity)
        {
            hasSignatureVariant = true;
            SetAnimTimes(0.2f, 0.2f, 0.3f, 0.6f, 0.8f, 1);
            InitChargeSkillSettings(2, 0f, skillData, this);
        }
        public override void SetEmpowered(bool givenStatus, BoolVarStatMod givenMod)
        {
            base.SetEmpowered(givenStatus, givenMod);
            // Empowered waves are 7 segments long instead of 5; ultimate waves replace this with
            // 40 in SetUltVars.
            waveCount = IsEmpowered ? 7 : 5;
        }
        public override string OnEnterAnimStr
        {
            get
            {
                return isUltimate ? parent.GSlamAnimStr : base.OnEnterAnimStr;
            }
        }
        public override void OnEnter()
        {
            base.OnEnter();
            // Ultimates start a 10 cooldown on entry and use skill level 2; normal casts use level
            // 1.
            if (isUltimate)
            {
                StartCooldownTimer(10);
                SetSkillLevel(2);
            }
            else
            {
                SetSkillLevel(1);
            }
        }
        public override void ExecuteSkill()
        {
            base.ExecuteSkill();
            currentPosition = parent.transform.position;

            if (isUltimate)
            {
                ultCounter = 0;
                // Gathers targets from GameController.enemies within 12 of the player, excluding
                // the player's summons and the player object.
                List<GameObject> enemyTargetList = GetAllTargetsInRange(GameController.enemies, currentPosition, 12, false, parent.playerSummonsList, parent.gameObject, false, 0);

                foreach (GameObject checkEnemy in enemyTargetList)
                {
                    if (checkEnemy == null)
                    {
                        continue;
                    }
                    // One homing wave per enemy: the first starts at the player and later ones one
                    // random unit away. The counter reaches 6 after the sixth wave and 6 > 5
                    // breaks, so at most 6 waves are made.
                    CreateIceWave(ultCounter == 0 ? currentPosition : currentPosition + UnityEngine.Random.insideUnitCircle.normalized, inputVector);
                    SetUltVars(checkEnemy.transform);
                    ultCounter++;
                    if (ultCounter > 5)
                    {
                        break;
                    }
                }
                // With no valid targets, three waves go out 120° apart starting from the aim, with
                // their target set to the player's own transform.
                if (ultCounter == 0)
                {
                    for (int i = 0; i < 3; i++)
                    {
                        CreateIceWave(currentPosition, Globals.GetRotatedCircleVector(3, i, inputVector));
                        SetUltVars(parent.transform);
                    }
                }
            }
            else
            {
                CreateIceWave(currentPosition, inputVector);
            }

            CameraController.ShakeCamera(0.2f);
        }
        private void CreateIceWave (Vector2 givenPos, Vector2 givenVec)
        {
            // Spawns one aim vector ahead of givenPos and moves along that same vector.
            currentIW = this.ChaosInst<IceWaveBase>(IceWaveBase.Prefab, givenPos + givenVec);
            currentIW.moveVector = givenVec;
            currentIW.SetSkillData(parent.skillCategory, skillID, currentLevel, isUltimate);
            currentIW.spacing = 1.25f;
            currentIW.spawnRate = 0.05f;
            currentIW.maxWaveCount = waveCount;
            // Only non-ultimate waves spawn a return wave.
            currentIW.spawnReturnWave = !isUltimate;
        }
        /// <summary>
        /// Changes currentIW, so it must follow the CreateIceWave call for the wave it targets. It
        /// lengthens the wave, lets it pass stop layers and makes it home at once on givenTrans.
        /// </summary>
        private void SetUltVars (Transform givenTrans)
        {
            currentIW.maxWaveCount = 40;
            currentIW.spawnWaveThroughStopLayermask = true;
            currentIW.homing = true;
            currentIW.homingBias = 8;
            currentIW.homingDelay = 0;
            currentIW.parentObject = parent.gameObject;
            currentIW.targetTrans = givenTrans;
        }
    }

#endregion

#region - Skill.SummonLightningStormState -

    public class SummonLightningStormState : SkillState
    {
        public static string staticID = "SummonLightningStorm";

        private LightningStorm stormInstance;
        private bool instanceExists;
        
        private bool overdriveMode;
        private bool overdriveStatus;
        /// <summary>
        /// Last overdrive status pushed to the storm, so the storm is only updated when the status
        /// changes.
        /// </summary>
        private bool overdriveStatusCache;

        private float strikeChance = 0.12f;
        private float strikeDelay = 0.2f;
        public SummonLightningStormState(FSM parentFSM, Player parentEntity)
            :base (staticID, parentFSM, parentEntity)
        {
            cancelThreshold = 0.35f;
        }
        public override bool IsReady()
        {
            // Parsed as (overdriveReady && isSignature) || isUltimate. The result both gates
            // readiness and, when it changes, switches the live storm between overdrive at
            // animation speed 4 and normal at speed 1.
            overdriveStatus = parent.overdriveReady && isSignature || isUltimate;
            if (stormInstance != null && overdriveStatus != overdriveStatusCache)
            {
                overdriveStatusCache = overdriveStatus;
                if (overdriveStatus)
                {
                    stormInstance.overdriveReady = true;
                    stormInstance.SetAnimSpeed(4);
                }
                else
                {
                    stormInstance.overdriveReady = false;
                    stormInstance.SetAnimSpeed(1);
                }
            }
            return overdriveStatus;
        }
        public override void OnEnter()
        {
            // Re-entering while a storm exists creates none. An ultimate plays "SummonDown" and
            // triggers BoltDeluge on the existing storm; either way base.OnEnter is skipped.
            if (stormInstance != null && instanceExists)
            {
                if (isUltimate)
                {
                    parent.anim.Play("SummonDown");
                    stormInstance.BoltDeluge();
                }
                return;
            }
            // The storm spawns at the player and is parented to the player below, so it follows
            // them.
            stormInstance = Globals.ChaosInst<LightningStorm>(LightningStorm.Prefab, parent.transform, parent.transform.position, null);
            
            stormInstance.skillCategory = parent.skillCategory;
            stormInstance.skillID = skillID;
            stormInstance.skillLevel = currentLevel;

            stormInstance.parentHealth = parent.health;
            stormInstance.parentEntity = parent;
            stormInstance.doNotTargetList = parent.playerSummonsList;

            stormInstance.strikeChance = strikeChance;
            stormInstance.strikeDelay = strikeDelay;

            instanceExists = true;
            stormInstance.transform.SetParent(parent.transform);
            base.OnEnter();
        }
        public override void Update()
        {
            // Ultimates may cancel into other skills but otherwise stay until the animation has
            // played; other casts leave as soon as ExitToSkillOrRunOrIdle allows.
            if (isUltimate)
            {
                if (CancelToSkills())
                {
                    return;
                }
                if (!parent.anim.AnimPlayed())
                {
                    return;
                }
            }
            ExitToSkillOrRunOrIdle();
        }
        public override void OnExit()
        {
            // An ultimate leaves the storm alive after exit; other casts destroy it here, so a
            // normal storm lasts only while the state is active.
            if (isUltimate)
            {
                return;
            }
            if(stormInstance != null && instanceExists)
            {
                stormInstance.DestroySelf();
                instanceExists = false;
            }
        }
    }
#endregion

#region - Skill.SummonMeteorStrikeState -

    public class SummonMeteorStrikeState : SkillState
    {
        public static string staticID = "SummonMeteorStrike";
        
        private string dropDirStr = string.Empty;
        private string rainDirStr = string.Empty;

        private Vector2 dropPosition;

        private MeteorStrike currentMS;

        private bool effectsPlayed;

        private AttackInfo mainInfo;
        private AttackInfo rainInfo;

        private bool useUlt;
        private MeteorRainCloud curMeteorCloud;
        public SummonMeteorStrikeState (FSM parentFSM, Player parentEntity)
            :base (staticID, parentFSM, parentEntity)
        {
            hasSignatureVariant = true;
            SetAnimTimes(0, 0.2f, 0.05f, 0.5f, 0.7f, 1);
        }
        public override string OnEnterAnimStr
        {
            get
            {
                return parent.GSlamAnimStr;
            }
        }
        public override void ExecuteSkill()
        {
            base.ExecuteSkill();

            // The main meteor drops from the side opposite the facing and the rain from the facing
            // side; other facings use the plain "Drop" animation.
            switch (parent.facingDirection)
            {
                case FacingDirection.Right:
                    dropDirStr = "DropLeft";
                    rainDirStr = "DropRight";
                    break;
                case FacingDirection.Left:
                    dropDirStr = "DropRight";
                    rainDirStr = "DropLeft";
                    break;
                default:
                    dropDirStr = "Drop";
                    rainDirStr = "Drop";
                    break;
            }
            effectsPlayed = false;

            useUlt = isUltimate;

            // The main strike's info uses 2 as the third argument when empowered and 1 otherwise;
            // the rain always uses 3. Both carry the ultimate flag.
            mainInfo = AttackInfo.GetInfoFromData(parent, skillData, IsEmpowered ? 2 : 1, useUlt);
            rainInfo = AttackInfo.GetInfoFromData(parent, skillData, 3, useUlt);            

            // The impact point lies up to 3.5 along the aim, found by GetSafeLinecastVector
            // against all wall layers.
            dropPosition = Globals.GetSafeLinecastVector(parent.transform.position, inputVector, 3.5f, ChaosCollisions.layerAllWall);
            CreateMeteorStrike(dropPosition);

            if (IsEmpowered)
            {
                CreateMeteorCloud(dropPosition, 5);
            }

            if (useUlt)
            {
                // The storm coroutine gets dropPosition by value, so ConcludeSkill later
                // overwriting the field does not move the storm.
                parent.StartCoroutine(CreateMeteorStorm(dropPosition, inputVector));
            }
        }
        private void CreateMeteorStrike (Vector2 givenPosition)
        {
            currentMS = PoolManager.GetPoolItem<MeteorStrike>();
            currentMS.Initialize(givenPosition, !useUlt);
            currentMS.attack.SetAttackInfo(mainInfo);
            currentMS.anim.speed = 1.25f;
            currentMS.forceAnimDirection = dropDirStr;
        }
        private void CreateMeteorCloud (Vector2 givenPosition, int givenCount = 5, bool useReducedEffects = false, bool usePlayerPos = false)
        {
            curMeteorCloud = this.ChaosInst<MeteorRainCloud>(MeteorRainCloud.Prefab, givenPosition);
            curMeteorCloud.SetSkillInfo(rainInfo, rainDirStr, givenCount);
            curMeteorCloud.useReducedEffects = useReducedEffects;
            // The player position is passed only when asked; otherwise the cloud gets
            // Vector3.zero.
            curMeteorCloud.playerPos = usePlayerPos ? parent.transform.position : Vector3.zero;
        }
        /// <summary>
        /// Places clouds over 12 frames, one per direction, with directions spaced 30° from
        /// givenVector. Even directions (6 of them) get a cloud 5 units out. Every direction also
        /// gets one where a wall-limited 10-unit cast ends, unless that cast returned the start
        /// point. That gives up to 18 spots. Then meteors strike the shuffled spots one or two at a
        /// time with a waitFor0p1 pause, so 18 spots take 9 to 18 steps.
        /// </summary>
        private IEnumerator CreateMeteorStorm(Vector2 givenPosition, Vector2 givenVector)
        {
            List<Vector2> locList = new List<Vector2>();
            for (int i = 0; i < 12; i++)
            {
                Vector2 checkVector = Globals.GetRotatedCircleVector(12, i, givenVector);
                Vector2 checkLocation;

                if (i % 2 == 0)
                {
                    checkLocation = givenPosition + (checkVector * 5);
                    locList.Add(checkLocation);
                    CreateMeteorCloud(checkLocation, 12, true, true);
                }

                checkLocation = Globals.GetFailSafeLinecastVector(givenPosition, checkVector, 10, ChaosCollisions.layerAllWall);
                if (checkLocation != givenPosition)
                {
                    locList.Add(checkLocation);
                    CreateMeteorCloud(checkLocation, 12, true, true);
                }
                yield return null;
            }

            locList.Shuffle();
            while (locList.Count > 0)
            {
                CreateMeteorStrike(locList[0]);
                locList.RemoveAt(0);
                if (Globals.RandBool && locList.Count > 0)
                {
                    CreateMeteorStrike(locList[0]);
                    locList.RemoveAt(0);
                }
                yield return Globals.waitFor0p1;
            }
            locList.Clear();
        }
        /// <summary>
        /// Plays the landing dust, smoke, sound and shake once per cast, after 30% of the
        /// animation; effectsPlayed is cleared in ExecuteSkill.
        /// </summary>
        public override void ConcludeSkill()
        {
            if (!effectsPlayed && parent.anim.AnimPlayed(0.3f))
            {
                effectsPlayed = true;
                dropPosition = parent.transform.position;
                PoolManager.GetPoolItem<DustEmitter>().EmitCircle(10, 0.25f, -1, -1, dropPosition);
                PoolManager.GetPoolItem<ParticleEffect>("SmokeEmitter").Emit(3, dropPosition + inputVector);
                SoundManager.PlayAudioWithDistance("SummonRock", dropPosition);
                CameraController.ShakeCamera(0.3f, false);
            }
            base.ConcludeSkill();
        }
    }

#endregion

#region - Skill.SummonPoisonWave -

    public class SummonPoisonWave : SkillState
    {
        public static string staticID = "SummonPoisonWave";

        private GameObject wavePrefab;
        private Wave currentPW;

        public SummonPoisonWave (FSM parentFSM, Player parentEntity)
            : base (staticID, parentFSM, parentEntity)
        {
            SetAnimTimes(0.15f, 0.2f, 0.3f, 0.6f, 0.8f, 1);

            // Loaded once when the state is built rather than on every cast.
            wavePrefab = ChaosBundle.Get("Assets/Prefabs/AreaEffects/PoisonWave.prefab");
        }
        public override void ExecuteSkill()
        {
            base.ExecuteSkill();

            currentPW = this.ChaosInst<Wave>(wavePrefab, parent.transform.position);
            currentPW.moveVector = inputVector;
            currentPW.SetSkillData(parent.skillCategory, skillID);
        }
    }

#endregion

#region - Skill.SummonShark -

    public class SummonShark : SkillState
    {
        public static string staticID = "SummonShark";

        private SharkBait currentSB;
        public SummonShark (FSM parentFSM, Player parentEntity) : base (staticID, parentFSM, parentEntity)
        {
            SetAnimTimes(0, 0.2f, 0.1f, 0.5f, 0.6f, 1);
        }
        public override void ExecuteSkill()
        {
            base.ExecuteSkill();

            Vector2 currentPosition = parent.transform.position;

            currentSB = this.ChaosInst<SharkBait>(SharkBait.Prefab, currentPosition);
            currentSB.player = parent;
            currentSB.namePostfix = parent.gameObject.name;
            currentSB.skillCategory = parent.skillCategory;
            currentSB.skillID = skillID;
            currentSB.isEmpowered = IsEmpowered;
            // The bait is thrown 6.5 aim vectors out, then its target is pulled back by 0.5, so it
            // lands 6 aim vectors from the player.
            currentSB.ThrowToTargetVector(currentPosition + (inputVector * 6.5f));
            currentSB.targetPosition -= inputVector * 0.5f;

            // The burst sits half an aim vector ahead, where the throw leaves the player.
            PoolManager.GetPoolItem<ParticleEffect>("IcicleBreakEffect").Emit(10, currentPosition + (inputVector * 0.5f), ParticleEffectOverrides.StartSpeed1p5);
            SoundManager.PlayAudioWithDistance("StandardThrow", currentPosition);

            CameraController.ShakeCamera(0.25f, false);
        }
    }

#endregion

#region - Skill.SummonSkeletonMinionState -

    public partial class SummonSkeletonMinionState : UseBaseMinion
    {
        private BasicMinion ultMinion;
        
        private NumVarStatMod animSpeedMod;
    }

#endregion

    #endregion
}
