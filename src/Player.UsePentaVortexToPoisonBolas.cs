/*
 * Defines several player skill states as nested classes of the partial Player type, plus an
 * air-attack routine for the penta vortex jump state. Each state builds on a shared base state,
 * sets its timing in the constructor, and on its execute call spawns summons, attacks, effects and
 * sounds at the player's position, oriented by inputVector. The summon states copy the player's
 * skill category, the skill id and the player's summons list into every object they create.
 * Piercing shock uses several steps. OnEnter sets the tuning, the first ExecuteSkill call starts a
 * timed dash, FixedUpdate carries the needle and ends the dash, later ExecuteSkill calls create
 * lightning streams sized by the hits counted during the dash, and OnExit stops everything it
 * created.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;
using Chaos;
using Chaos.AnimatorExtensions;
using Chaos.ListExtensions;
using Rewired;

public partial class Player : Entity {
    public partial class UsePentaVortex : BaseJumpState {
        /// <summary>
        /// Static, so the id is available without an instance, and the constructor passes this same
        /// value to the base jump state.
        /// </summary>
        public static string staticID = "UsePentaVortex";
        public UsePentaVortex(FSM fsm, Player parentPlayer) : base(staticID,fsm,parentPlayer) {}

        /// <summary>
        /// Runs the air attack at targetPos while still steering at airMoveSpeed toward
        /// inputVector. It replays the forehand animation from animExecTime, layers several wind
        /// effects at targetPos and fires a one-frame circular hit that uses the Air entry of
        /// attackIndex.
        /// </summary>
        void ExecuteAirAttack(Vector3 targetPos) {
            parent.movement.moveVector = inputVector;
            parent.movement.MoveToMoveVector(airMoveSpeed);
            parent.anim.PlayDirectional(parent.ForehandAnimStr,-1,animExecTime);
            PoolManager.GetPoolItem<ParticleEffect>("WindBallEffect").
            Emit(6,targetPos,null,null,0,null);
            PoolManager.GetPoolItem<ParticleEffect>("AirSpinnerBurst").
            Emit(1,targetPos,null,null,0,null);
            PoolManager.GetPoolItem<ParticleEffect>("WindBurstEffect").
            Emit(5,targetPos,null,null,0,null);
            PoolManager.GetPoolItem<ParticleEffect>("WindTwirlEffect").
            Emit(1,targetPos,null,new Vector3(0,0,33),0,null);            
            PoolManager.GetPoolItem<ParticleEffect>("WindTwirlEffect").
            Emit(1,targetPos,null,new Vector3(0,0,-33),0,null);     
            PoolManager.GetPoolItem<ParticleEffect>("WindTwirlEffect").
            Emit(1,targetPos,null,null,0,null);     
            SoundManager.PlayAudioWithDistance("StandardHeavySwing",targetPos, overridePitch:1.4f);
            // The collider radius is set to 2.75 before EnableForOneFrame, so the single active
            // frame already uses the enlarged circle.
            Attack currentAtk = Globals.ChaosInst<Attack>(Attack.CirclePrefab,null,targetPos);
            currentAtk.GetComponent<CircleCollider2D>().radius = 2.75f;
            currentAtk.EnableForOneFrame();
            currentAtk.SetAttackInfo(parent.skillCategory,skillIDActual,attackIndex[ElementType.Air]);
        }
    }

    /// <summary>
    /// Summons three phantom archers around the player, one aimed straight back from inputVector
    /// and two derived from that backward vector, at skill levels 2, 3 and 4.
    /// </summary>
    public class UsePhantomArchers : SkillState {
        public static string staticID = "UsePhantomArchers";
        /// <summary>
        /// Only the most recent archer is kept here, and CreateArcher overwrites it for each of the
        /// three spawns.
        /// </summary>
        private PhantomArcher currentPA;
        public UsePhantomArchers(FSM fsm, Player parentPlayer) : base(staticID,fsm,parentPlayer) {
            empoweredStat.SetInitialBaseValue(true);
            SetAnimTimes(0.15f,0.2f,0.3f,0.6f,0.8f,1);
        }

        /// <summary>
        /// The override is empty, so the base handling of these empowered arguments never runs for
        /// this skill.
        /// </summary>
        public override void SetEmpowered(bool gs, BoolVarStatMod gm){}

        public override string OnEnterAnimStr { get { 
            return parent.GSlamAnimStr; } }

        public override void ExecuteSkill() {
            base.ExecuteSkill();
            Vector2 currentPosition = parent.transform.position;
            // The first archer gets -inputVector. The other two pass that same backward vector
            // through GetRotatedCircleVector with 9 and index 1 or -1, giving a pair of directions
            // on either side of it.
            CreateArcher(currentPosition, -inputVector, 2);
            CreateArcher(currentPosition, Globals.GetRotatedCircleVector(9,1,-inputVector), 3);
            CreateArcher(currentPosition, Globals.GetRotatedCircleVector(9,-1,-inputVector), 4);
            SoundManager.PlayWithDistAndSPR("ChaosBeamStart", currentPosition,1);
            CameraController.ShakeCamera(0.5f);
        }

        /// <summary>
        /// The spawn point comes from GetSafeLinecastVector from givenPos along givenVec (1f)
        /// against the wall and obstacle layers. givenVec is also stored as initDashVec, so each
        /// archer's dash direction matches the direction it was placed in.
        /// </summary>
        void CreateArcher(Vector2 givenPos, Vector2 givenVec, int givenLv) {
            currentPA = this.ChaosInst<PhantomArcher>(PhantomArcher.Prefab,
            Globals.GetSafeLinecastVector(givenPos,givenVec, 1f, ChaosCollisions.layerAllWallAndObst));
            currentPA.parentEnt = parent;
            currentPA.playerSummonsList = parent.playerSummonsList;
            currentPA.skillCategory = parent.skillCategory;
            currentPA.skillID = skillID;
            currentPA.skillLv = givenLv;
            currentPA.initDashVec = givenVec;
        }
    }

    /// <summary>
    /// Spawns five phantom knights in a ring around the player. On an ultimate cast the knights use
    /// the ultimate skill id and its synced stats, and each gets a distinct level from the shuffled
    /// list. Otherwise they use the normal id and level -1.
    /// </summary>
    public class UsePhantomKnights : SkillState {
        public static string staticID = "UsePhantomKnights";
        /// <summary>
        /// This id is used to fetch ultSkillData in the constructor and is assigned to knights on
        /// ultimate casts.
        /// </summary>
        private static string ultSkillID = "UsePhantomKnightsUlt";

        #region LevelList
        /// <summary>
        /// After Shuffle, entry i of this list becomes the level of the knight spawned at ring
        /// index i.
        /// </summary>
        List<int> skillLevelList;
        #endregion

        public override void SetEmpowered(bool gs, BoolVarStatMod gm){}
        public override string OnEnterAnimStr { get { 
            return parent.GSlamAnimStr; } }
        private PhantomKnight currentPK;
        private Vector2 spawnPosition;
        private Vector2 currentPosition;
        /// <summary>
        /// Assigned only in the constructor, from the skill category the player had at that time.
        /// </summary>
        private StatData ultSkillData;
        /// <summary>
        /// Set on each cast to ultSkillID or skillID before the spawn loop reads it.
        /// </summary>
        private string calcSkillID;
        public UsePhantomKnights(FSM fsm, Player parentPlayer) : base(staticID,fsm,parentPlayer) {
            empoweredStat.SetInitialBaseValue(true);
            SetAnimTimes(0.15f,0.2f,0.3f,0.6f,0.8f,1);
            // One level per knight (PhantomKnight levels run 1 to 5), shuffled on each ultimate cast.
            skillLevelList = new List<int> { 1, 2, 3, 4, 5 };
            // The player's skillCategory must already be set when this state is constructed.
            ultSkillData = StatManager.GetSkillData(parent.skillCategory, ultSkillID);
        }
        public override void ExecuteSkill() {
            base.ExecuteSkill();
            currentPosition = parent.transform.position;
            if (isUltimate) {
                calcSkillID = ultSkillID;
                // Runs before any knight is spawned, so the ultimate stat data already carries the
                // normal skill's current modifiers when knights are created with ultSkillID.
                SyncUltSkillData();
                skillLevelList.Shuffle();
            }
            else {
                calcSkillID = skillID;
            }
            // Each of the five ring points from GetCirclePositionVector(5, i) is scaled to 2.5
            // units and linecast from the player against walls and obstacles, so a knight is not
            // placed past a blocking wall.
            for (int i = 0; i < 5; i++) {
                spawnPosition = Globals.GetLinecastVector(currentPosition, currentPosition + (Globals.GetCirclePositionVector(5, i) * 2.5f), ChaosCollisions.layerAllWallAndObst);
                currentPK = Globals.ChaosInst<PhantomKnight>(PhantomKnight.Prefab,parent.playerObjTrans,spawnPosition);
                currentPK.parentObj = parent.gameObject;
                currentPK.skillCategory = parent.skillCategory;
                currentPK.skillID = calcSkillID;
                // This staggers the knights by 0.15 each: knight 0 gets odPauseValue and knight 4
                // gets odPauseValue + 0.6.
                currentPK.chargeAnimThreshold = odPauseValue + (i * 0.15f);
                currentPK.chargeAnimStartTime = UnityEngine.Random.Range(0.5f,odPauseValue);
                // For example, a shuffled list of [3, 1, 5, 2, 4] gives knight 0 level 3 and
                // knight 2 level 5. Normal casts always pass -1.
                currentPK.skillLevel = isUltimate ? skillLevelList[i] : -1;
                currentPK.isUltimate = isUltimate;
                currentPK.playerSummonsList = parent.playerSummonsList;
                currentPK.targetRange = 10;
                // The point is shifted up one unit only after the knight has been placed, so the
                // portal and burst appear above the knight without moving it.
                spawnPosition += Vector2.up;
                PoolManager.GetPoolItem<AnimEffect>("ChaosPortal").Play(spawnPosition,"Spawn");
                // 240/48 is integer division and evaluates to 5.
                ChaosBurst.Spawn(spawnPosition,240/48);
            }
            SoundManager.PlayWithDistAndSPR("ChaosBeamStart", currentPosition,1);
            CameraController.ShakeCamera(0.5f);
        }

        /// <summary>
        /// For every stat key in the normal skill's data, this makes sure the ultimate data has a
        /// matching entry, gives it the normal entry's modifiers, and recalculates it. Keys that
        /// exist only in the ultimate data are left untouched.
        /// </summary>
        void SyncUltSkillData() {
            //ensure VarSTatentry exist in dict
            foreach (KeyValuePair<string, SyncedNumVarStat> kvp in skillData.numVarStatDict) {
                ultSkillData.EnsureVarStatEntry(kvp.Key);
                ultSkillData.numVarStatDict[kvp.Key].modifiers = kvp.Value.modifiers;
                ultSkillData.numVarStatDict[kvp.Key].Recalculate();
            }
        }
    }

    /// <summary>
    /// Places four phantom lancers on a ring 2.5 units around the player, with each spot pulled in
    /// by a wall linecast.
    /// </summary>
    public class UsePhantomLancers : SkillState {
        public static string staticID = "UsePhantomLancers";
        private PhantomLancer currentPL;
        private Vector2 currentPosition;
        public UsePhantomLancers(FSM fsm, Player parentPlayer) : base(staticID,fsm,parentPlayer) {
            empoweredStat.SetInitialBaseValue(true);
            SetAnimTimes(0.15f,0.2f,0.3f,0.6f,0.8f,1);
        }

        public override void SetEmpowered(bool gs, BoolVarStatMod gm){}

        public override string OnEnterAnimStr { get { 
            return parent.GSlamAnimStr; } }

        public override void ExecuteSkill() {
            base.ExecuteSkill();
            currentPosition = parent.transform.position;
            // i takes the values 1, 3, 5 and 7 of an eight-point ring, so four lancers spawn on
            // the odd points and the even points stay empty.
            for (int i = 1; i < 8; i +=2) {
                currentPL = this.ChaosInst<PhantomLancer>(PhantomLancer.Prefab,
                Globals.GetLinecastVector(currentPosition,currentPosition+(Globals.GetCirclePositionVector(8,i)*2.5f),ChaosCollisions.layerAllWallAndObst));
                currentPL.parentObj = parent.gameObject;
                currentPL.playerSummonsList = parent.playerSummonsList;
                currentPL.skillCategory = parent.skillCategory;
                currentPL.skillID = skillID;
            }
            SoundManager.PlayWithDistAndSPR("ChaosBeamStart", currentPosition,1);
            CameraController.ShakeCamera(0.5f);
        }
    }

    /// <summary>
    /// Basic attack that creates one phantom rogue per executed attack, with combos of up to two.
    /// </summary>
    public class UsePhantomRoguesBasic : MeleeAttackState {
        public static string staticID = "UsePhantomRoguesBasic";
        public UsePhantomRoguesBasic(FSM parentFSM, Player parentEntity) : base(staticID,parentFSM,parentEntity) {
            empoweredStat.SetInitialBaseValue(true);
            isBasic = true;
            // Set true here, and the hit object comes from PhantomRogue.Create in ExecuteAttack.
            skipAtkObjSpawn = true;
            maxComboCount = 2;
            animStartTime = 0.12f;
            animExecTime = 0.3f;
            baseCancelThreshold = 0.5f; finalCancelThreshold = 0.5f;
            baseRunThreshold = 0.6f; finalRunThreshold = 0.6f;
            baseExitThreshold = 1; finalExitThreshold = 1;
            attackMoveSpeedMod = new NumVarStatMod(atkMoveModStr, 1f, 10, VarStatModType.OverrideWithMods, false);
            finalAttackMoveSpeedMod = attackMoveSpeedMod;
            autoHoldStat.BaseValue=true;
        }

        public override void SetEmpowered(bool gs, BoolVarStatMod gm){}

        public override void ExecuteAttack() {
            base.ExecuteAttack();
            // A random point inside the unit circle, scaled by 0.35, scatters each rogue up to
            // 0.35 units from the player.
            PhantomRogue.Create(parent.transform.position + (Vector3)UnityEngine.Random.insideUnitCircle*0.35f,inputVector,
            parent.skillCategory,skillID);            
            // The final argument is randomized between 1.1 and 1.2 on every attack.
            SoundManager.PlayAudioWithDistance("ChaosBeamStart",(Vector2)parent.transform.position,null,24f,0.2f,UnityEngine.Random.Range(1.1f,1.2f));
        }
    }

    /// <summary>
    /// Summons two phantom summoners two units from the player, in the directions from
    /// GetRotatedCircleVector(8, -1 or 1, inputVector), and gives each one inputVector as its
    /// attack direction.
    /// </summary>
    public class UsePhantomSummoners : SkillState {
        public static string staticID = "UsePhantomSummoners";
        /// <summary>
        /// CreateSummoner linecasts from curPos, so ExecuteSkill must set curPos before calling it.
        /// </summary>
        private Vector2 curPos; private Vector2 perpPos;
        public UsePhantomSummoners(FSM fsm, Player parentPlayer) : base(staticID,fsm,parentPlayer) {
            empoweredStat.SetInitialBaseValue(true);
            SetAnimTimes(0.15f,0.2f,0.3f,0.6f,0.8f,1);
        }

        public override void SetEmpowered(bool gs, BoolVarStatMod gm){}

        public override string OnEnterAnimStr { get { 
            return parent.GSlamAnimStr; } }

        #region SpawnVariables
        PhantomSummoner curSum;
        #endregion

        public override void ExecuteSkill() {
            base.ExecuteSkill();
            curPos = parent.transform.position;
            CreateSummoner(curPos + (Globals.GetRotatedCircleVector(8,-1,inputVector)*2));
            CreateSummoner(curPos + (Globals.GetRotatedCircleVector(8,1,inputVector)*2));
            SoundManager.PlayWithDistAndSPR("ChaosBeamStart", curPos,1);
            CameraController.ShakeCamera(0.5f);
        }

        void CreateSummoner(Vector2 givenPos) {
            curSum = this.ChaosInst<PhantomSummoner>(PhantomSummoner.Prefab,Globals.GetLinecastVector(curPos, givenPos, ChaosCollisions.layerAllWallAndObst));
            curSum.parentEnt = parent;
            curSum.playerSummonsList = parent.playerSummonsList;
            curSum.skillCategory = parent.skillCategory;
            curSum.skillID = skillID;
            // The aim direction is copied at spawn time, and later changes to inputVector do not
            // reach the summoner through this line.
            curSum.atkVector = inputVector;
        }
    }

    /// <summary>
    /// Dash skill that carries a needle attack forward, counts the targets it hits, and then
    /// releases lightning streams whose number and hit counts depend on that count and on the
    /// ultimate and empowered variants.
    /// </summary>
    public class UsePiercingShock : SkillState {
        public static string staticID = "UsePiercingShock";

        #region Variables
        private PiercingShock currentPS;
        private LightningStream currentLS;
        /// <summary>
        /// One-shot guards, because ExecuteSkill is called again after the first call and must
        /// create the needle and the streams only once per cast. OnEnter resets them.
        /// </summary>
        private bool createdPS; private bool createdLS;
        private LightningStream mainLS;
        private Vector2 endHoldOffset;
        /// <summary>
        /// Every stream created during this cast is added here so that OnExit can stop all of them.
        /// </summary>
        private List<LightningStream> lsList = new List<LightningStream>();
        /// <summary>
        /// Set to velocityMagnitude in OnEnter and used in FixedUpdate as the knockback value at
        /// full dash speed.
        /// </summary>
        private float initKbMultiplier;
        private Vector2 atkPosition; private Vector2 prependVec;
        /// <summary>
        /// Slot 0 is filled on every cast that hit a target, and slots 1 and 2 only on ultimate
        /// casts.
        /// </summary>
        private ParticleEffect[] lightFXArr = new ParticleEffect[3];
        /// <summary>
        /// Index 0 is used on every cast that hit a target, and indices 1 to 4 only on ultimate
        /// casts.
        /// </summary>
        private LightningStrike[] lightStrikesArr = new LightningStrike[5];
        /// <summary>
        /// These three starting values are overwritten in OnEnter on each cast.
        /// </summary>
        private int streamHitCount = 5;
        private float velocityMagnitude = 60f;
        private float streamRange = 8f;
        private int targetHitCount; private int calcHitCount;
        /// <summary>
        /// The needle's offset from the attack origin moves from this zero vector to endHoldOffset
        /// over the dash.
        /// </summary>
        private Vector2 startHoldOffset = Vector2.zero;
        private float dashDuration = 0.15f;
        /// <summary>
        /// dashLerpValue is the stopwatch's completed fraction, rising from 0 to 1 over
        /// dashDuration (0.15 s).
        /// </summary>
        private int dashStopwatchID; private float dashLerpValue;
        private bool dashCompleted;

        #endregion

        public UsePiercingShock(FSM parentFSM, Player parentEntity) : base(staticID,parentFSM,parentEntity) {
            hasSignatureVariant=true;
            isMovementSkill=true;
            isMeleeSkill = true;
            SetAnimTimes(0.1f,0.2f,0.1f,0.6f,1f,1f);
        }

        public override string OnEnterAnimStr { get { 
            return parent.ForehandAnimStr; } }

        public override void OnEnter(){
            base.OnEnter();

            // Ultimate gives 8 hits, speed 80 and range 12. Empowered gives 5 hits, speed 80 and
            // range 10. Plain gives 5 hits, speed 60 and range 8.
            if (isUltimate) {streamHitCount = 8; velocityMagnitude = 80; streamRange = 12;}
            else {
                streamHitCount = 5;
                if (IsEmpowered) {velocityMagnitude = 80; streamRange = 10;}
                else {velocityMagnitude = 60; streamRange = 8;}
            }

            // Knockback in FixedUpdate is initKbMultiplier × current speed / velocityMagnitude, so
            // at full dash speed it equals velocityMagnitude.
            initKbMultiplier = velocityMagnitude;

            // The needle finishes the dash two units ahead of the attack origin along inputVector.
            endHoldOffset = inputVector * 2;

            createdPS = false; createdLS = false;
            dashCompleted = false;

            targetHitCount = 0;
            // The hit count and the stream list start empty on each cast, so nothing from a
            // previous cast affects this one.
            lsList.Clear();
        }

        public override void ExecuteSkill() {
            if (!createdPS) {
                createdPS = true;
                CreatePiercingShock();
                parent.ToggleEnemyFloorCollisions(false);
                // Dash speed is velocityMagnitude × the dash-duration stat × 8. For example, with
                // speed 60 and a stat value of 0.25, the player moves at 120 units per second
                // along inputVector.
                parent.rigidbody2D.velocity = inputVector * velocityMagnitude * parent.movement.dashDurationStat.CurrentValue * 8;
                dashStopwatchID = ChaosStopwatch.Begin(dashDuration);
            }
            // Once the dash has ended, the needle is reset, the streams are created once, and
            // every later call checks mainLS and handles cancelling.
            if (dashCompleted) {
                if (currentPS != null && !currentPS.destroyQueued) {
                    currentPS.Reset();
                    currentPS = null;
                    StopLightningEffects();
                }

                if (!createdLS) {
                    createdLS = true;
                    HandleLightningStreams();
                }

                // While mainLS compares equal to null, each call runs base.ExecuteSkill and clears
                // the lightning effects and strikes.
                if (mainLS == null) {
                    base.ExecuteSkill();
                    StopLightningEffects();
                    StopLightingStrikes();
                }

                CancelToDash();
                // After the animation passes cancelThreshold, the forehand animation is replayed
                // from 0.3.
                if (parent.anim.AnimPlayed(cancelThreshold)) {
                    parent.anim.PlayDirectional(parent.ForehandAnimStr,-1,0.3f);
                }
            }
        }

        public override void FixedUpdate() {
            // Runs only during the dash, between the needle's creation and the end of the
            // stopwatch.
            if (createdPS && !dashCompleted) {
                dashLerpValue = ChaosStopwatch.GetTimePercentage(dashStopwatchID);
                if (currentPS != null) {
                    // Squaring the lerp value eases the motion: halfway through the dash, the
                    // needle has covered only 25% of its offset.
                    currentPS.transform.position = parent.attackOriginTrans.position + Vector3.Lerp(startHoldOffset,endHoldOffset,dashLerpValue*dashLerpValue);
                    // Knockback follows the current speed. With a base of 60 and a speed that has
                    // fallen to 30, knockback is 60 × 30 / 60 = 30. OnTargetHit can cut the speed
                    // to one eighth, and knockback drops with it.
                    currentPS.attack.atkInfo.knockbackMultiplier = initKbMultiplier*parent.rigidbody2D.velocity.magnitude/velocityMagnitude;
                }
                if (dashLerpValue >= 1) {
                    dashCompleted = true;
                    parent.movement.EndMovement();

                    // With no hits, the player stops in place. With hits, the player receives a
                    // backward impulse of eight units against inputVector.
                    if (targetHitCount == 0) {
                        parent.movement.moveVector = inputVector;
                        parent.movement.MoveToMoveVector(0);
                    }
                    else {
                        parent.rigidbody2D.AddForce(-inputVector * 8,ForceMode2D.Impulse);                      
                    }
                }
            }
        }

        /// <summary>
        /// Cleanup runs whatever phase the skill reached: enemy floor collisions come back, effects
        /// and strikes stop, the needle is reset, and every recorded stream is stopped.
        /// </summary>
        public override void OnExit() {
            base.OnExit();
            parent.movement.EndMovement();
            parent.ToggleEnemyFloorCollisions(true);

            StopLightningEffects();
            StopLightingStrikes();

            if (currentPS != null) {
                currentPS.Reset();
            }

            // The loop walks backward and checks each entry for null, so streams that are already
            // gone are skipped.
            for (int i = lsList.Count-1; i >= 0; i--) {
                if (lsList[i] != null) {
                    lsList[i].StopAttack();
                }
            }

            lsList.Clear();
        }

        void StopLightningEffects() {
            for(int i = 0; i < lightFXArr.Length; i++) {
                if (lightFXArr[i]!=null) {
                    lightFXArr[i].Stop();
                }
            }
        }

        void StopLightingStrikes() {
            for (int i = 0; i < lightStrikesArr.Length; i++) {
                if (lightStrikesArr[i] != null) {
                    MonoBehaviour.Destroy(lightStrikesArr[i].gameObject);
                }
            }
        }

        /// <summary>
        /// Spawns the needle at the attack origin, rotated to inputVector, with attack index 1. The
        /// hit handler is removed before it is added, so it is attached at most once even if the
        /// attack already carried it.
        /// </summary>
        void CreatePiercingShock() {
            currentPS = this.ChaosInst<PiercingShock>(PiercingShock.Prefab,(Vector2)parent.attackOriginTrans.position
            ,Globals.GetRotationQuaternion(inputVector));
            currentPS.attack.SetAttackInfo(parent.skillCategory,skillID,1,isUltimate);
            currentPS.attack.knockbackOverwriteVector = inputVector;     
            currentPS.attack.entityCollisionEventHandlers -= OnTargetHit;   
            currentPS.attack.entityCollisionEventHandlers += OnTargetHit;    
            currentPS.anim.Play("IdleNeedle");  
        }  

        /// <summary>
        /// Counts every entity hit except destructibles. A target flagged ignoreGrab cuts the dash
        /// velocity to one eighth.
        /// </summary>
        void OnTargetHit(Entity givenEntity) {
            if (givenEntity == null || givenEntity is Destructible) {return;}
            targetHitCount++;
            if (givenEntity.health.ignoreGrab) {parent.rigidbody2D.velocity*=0.125f;}          
        }      

        /// <summary>
        /// Does nothing when no target was hit. Empowered casts add one hit, and the total is
        /// capped at 5, so 3 hits on an empowered cast become 4 and 7 hits become 5. The main
        /// stream always uses streamHitCount.
        /// </summary>
        void HandleLightningStreams() {
            if (targetHitCount <= 0) {return;}
            if (IsEmpowered) {targetHitCount++;}
            targetHitCount = Mathf.Min(5,targetHitCount);
            atkPosition = parent.attackOriginTrans.position + (Vector3)inputVector*0.5f;
            mainLS = CreateLightningStream(atkPosition,streamHitCount,LightningStreamType.Default);
            LightningBurst.CreateBurst(atkPosition);
            PoolManager.GetPoolItem<ParticleEffect>("LightningHitEffect").
            Emit(10,atkPosition,new ParticleSystemOverride(){ startColor = Color.black });
            PoolManager.GetPoolItem<SectionedTrailEmitter>("LightningSectionedTrail").
            Emit(atkPosition,mainLS.targetLocation);
            lightFXArr[0] = PoolManager.GetPoolItem<ParticleEffect>("LightningStart");
            lightFXArr[0].Play(8,atkPosition - inputVector * 0.1f,localEulerAngles:Globals.GetRotationVector(inputVector),stickToOwner:true);
            CreateLightningStrike(0,atkPosition - inputVector * 0.25f,inputVector);
            if (isUltimate) {
                SoundManager.PlayAudioWithDistance("ThunderClap",atkPosition);
                // prependVec points perpendicular to the aim, 1.25 units long. The four side
                // streams are offset by 0.25 or 0.15 of it and aimed slightly outward by blending
                // 0.12 or 0.3 of it into inputVector.
                prependVec = Globals.GetPerpendicular(inputVector) * 1.25f;
                CreateLightningStream(atkPosition + prependVec * 0.25f - inputVector * 0.5f,streamHitCount,
                LightningStreamType.Default,true,(inputVector + prependVec * 0.12f).normalized);
                CreateLightningStream(atkPosition - prependVec * 0.25f - inputVector * 0.5f,streamHitCount,
                LightningStreamType.Default,true,(inputVector - prependVec * 0.12f).normalized);
                CreateLightningStream(atkPosition + prependVec * 0.15f - inputVector * 0.25f,streamHitCount,
                LightningStreamType.Default,true,(inputVector + prependVec * 0.3f).normalized);
                CreateLightningStream(atkPosition - prependVec * 0.15f - inputVector * 0.25f,streamHitCount,
                LightningStreamType.Default,true,(inputVector - prependVec * 0.3f).normalized);

                lightFXArr[1] = PoolManager.GetPoolItem<ParticleEffect>("LightningStart");
                lightFXArr[1].Play(8, atkPosition + prependVec*0.5f - inputVector*0.5f, localEulerAngles:Globals.GetRotationVector(inputVector), stickToOwner:true);
                lightFXArr[2] = PoolManager.GetPoolItem<ParticleEffect>("LightningStart");
                lightFXArr[2].Play(8, atkPosition - prependVec*0.5f - inputVector*0.5f, localEulerAngles:Globals.GetRotationVector(inputVector), stickToOwner:true);

                // The four side strikes fill indices 1 to 4 of lightStrikesArr, so
                // StopLightingStrikes reaches all of them.
                CreateLightningStrike(1,atkPosition + prependVec - inputVector*0.5f,(inputVector - prependVec*0.04f).normalized);
                CreateLightningStrike(2,atkPosition - prependVec - inputVector*0.5f,(inputVector + prependVec*0.04f).normalized);
                CreateLightningStrike(3,atkPosition + prependVec*0.15f - inputVector*0.5f,(inputVector-prependVec*0.4f).normalized);
                CreateLightningStrike(4,atkPosition - prependVec*0.15f - inputVector*0.5f,(inputVector+prependVec*0.4f).normalized);
            }
            else {
                // For a plain cast with 2 hits, the two extra streams each get min(5, 2) = 2 hits,
                // while the main stream keeps 5.
                calcHitCount = Mathf.Min(streamHitCount,targetHitCount);
                CreateLightningStream(atkPosition,calcHitCount,LightningStreamType.CompactSectionedTrail);
                CreateLightningStream(atkPosition,calcHitCount,LightningStreamType.Default,false);
            }
        }

        /// <summary>
        /// Writes into the given slot of lightStrikesArr, so givenIndex must be between 0 and 4.
        /// </summary>
        void CreateLightningStrike(int givenIndex, Vector2 givenPosition, Vector2 givenVector) {
            lightStrikesArr[givenIndex] = this.ChaosInst<LightningStrike>(LightningStrike.Prefab,givenPosition,Globals.GetRotationQuaternion(givenVector));
            lightStrikesArr[givenIndex].anim.Play("Loop");
            lightStrikesArr[givenIndex].spriteRenderer.sortingLayerName = "TargetLineAir";
        }

        /// <summary>
        /// Places the stream 0.25 units behind givenPosition along inputVector. Its end point is
        /// found by a linecast against the upper-wall layer over streamRange units, toward
        /// targetVec if given and otherwise toward inputVector, for example 8 units on a plain
        /// cast. It uses attack index 3 on ultimate casts and 2 otherwise, widens to 1.2 when it
        /// hits more than once, and is recorded in lsList for OnExit.
        /// </summary>
        LightningStream CreateLightningStream(Vector2 givenPosition, int givenCount, 
        LightningStreamType streamType = LightningStreamType.Default, bool emitParticles = true, 
        Vector3? targetVec = null) {
            currentLS = this.ChaosInst<LightningStream>(LightningStream.Prefab,(givenPosition - inputVector*0.25f),
            targetVec == null ? Globals.GetRotationQuaternion(inputVector) : Globals.GetRotationQuaternion(targetVec.Value));            
            currentLS.targetLocation = Globals.GetLinecastVector(givenPosition,givenPosition + ((targetVec == null ? 
            inputVector : targetVec.HasValue ? (Vector2)targetVec : default) * streamRange), ChaosCollisions.layerUpperWall);
            currentLS.hitCount = givenCount;
            currentLS.hitInterval = 0.1f;
            currentLS.attack.SetAttackInfo(parent.skillCategory,skillID,isUltimate ? 3 : 2,isUltimate);
            currentLS.attack.knockbackOverwriteVector = inputVector;
            currentLS.emitParticles = emitParticles;
            currentLS.streamType = streamType;
            if (streamType == LightningStreamType.Default) {currentLS.useEndEmitter = true;}
            if (givenCount > 1) {currentLS.attackWidth = 1.2f;}
            lsList.Add(currentLS);
            return currentLS;
        }
    }

    /// <summary>
    /// Creates plant barrages around the player, one per spawn direction. On empowered casts each
    /// barrage gets a second one that orbits it.
    /// </summary>
    public class UsePlantBarrage : SkillState {
        public static string staticID = "UsePlantBarrage";
        public UsePlantBarrage(FSM parentFSM, Player parentEntity) : base(staticID,parentFSM,parentEntity) {
            hasSignatureVariant=true;
            SetAnimTimes(0.15f,0.2f,0.3f,0.6f,0.8f,1f);
        }

        public override string OnEnterAnimStr { get { 
            return parent.GSlamAnimStr; } }
        
        /// <summary>
        /// Copies this cast's counts into the fields that CreatePlantBarrage reads, and sets the
        /// animation start time.
        /// </summary>
        void SetVars(int givenSpawn, int givenPong, int givenHit, int givenEmp, float givenStart) {
            spawnCount = givenSpawn; pongCount = givenPong; hitCount = givenHit; empHitCount = givenEmp;
            animStartTime = givenStart;
        }

        public override void OnEnter() {
            // The values must be set before base.OnEnter runs. An ultimate cast gives 4 spawns, 4
            // pongs, 24 hits and 12 orbit hits, and starts the animation at animExecTime. A plain
            // cast gives 1 spawn, 3 pongs, 16 hits and 8 orbit hits, starting at 0.15.
            if (isUltimate) {SetVars(4,4,24,12,animExecTime);}
            else {SetVars(1,3,16,8,0.15f);}
            base.OnEnter();      
        }

        #region ExecuteVaribale
        private float danceDur = 8f;
        private Vector2 currentPosition;
        private PlantBarrage currentPB;
        private Transform orbitTrans;
        private Vector2 spawnVector;
        private int spawnCount; private int pongCount;
        private int hitCount; private int empHitCount;
        #endregion

        public override void ExecuteSkill() {
            base.ExecuteSkill();
            currentPosition = parent.transform.position;
            CameraController.ShakeCamera(0.3f);
            // Spawns spawnCount barrages in directions from GetRotatedCircleVector(spawnCount, i,
            // inputVector). On empowered casts, orbitTrans is taken from the barrage just created,
            // before the orbiting one at 2.5 times the distance is created to circle it.
            for (int i = 0; i < spawnCount; i++) {
                spawnVector = Globals.GetRotatedCircleVector(spawnCount,i,inputVector);
                CreatePlantBarrage(currentPosition + spawnVector,spawnVector);
                if (IsEmpowered) {
                    orbitTrans = currentPB.transform;
                    CreatePlantBarrage(currentPosition + spawnVector*2.5f,spawnVector,true);
                }
            }
        }

        void CreatePlantBarrage(Vector2 givenPosition, Vector2 givenVector, bool isEmp = false) {
            currentPB = this.ChaosInst<PlantBarrage>(PlantBarrage.Prefab,givenPosition);
            // Orbiting barrages use attack index 2, and direct ones use 1.
            currentPB.attack.SetAttackInfo(parent.skillCategory,skillID,isEmp ? 2 : 1,isUltimate);
            if (isEmp) {
                currentPB.InitOrbit(orbitTrans,givenVector);
                // Each barrage heads toward a point danceDur (8) units along its spawn direction.
                // The orbiting one uses empHitCount and 0.25, while the direct one uses hitCount
                // and 0.125.
                currentPB.Initialize(IsEmpowered, givenPosition,givenPosition + (givenVector * danceDur), pongCount,empHitCount,0.25f);
            }
            else {currentPB.Initialize(IsEmpowered,givenPosition,givenPosition + (givenVector * danceDur), pongCount,hitCount,0.125f);}
        }
    }

    public partial class UsePoisonBolas : ProjectileHoldAttackState {
        private PoisonBolasProjectile currentPB;
        
    }
}
