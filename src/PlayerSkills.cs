/*
 * Skill states for the player's finite state machine, nested in the partial Player class. Most of
 * them spawn prefabs from the player's attack origin along inputVector and set them up with the
 * player's skill category, skill ID and level. SetEmpowered overrides change counts, levels or
 * stat modifiers that later spawns read. Ultimate variants of the vacuum shot and the fireball
 * repeat their shots across several ExecuteSkill or ConcludeSkill calls, paced by stopwatches. The
 * gravity vortex hands detonation to a coroutine on the player, so it outlives the state.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Chaos;
using Chaos.AnimatorExtensions;
using Rewired;
using UnityEngine;
public partial class Player
{
    public partial class SummonChurningEarth: SkillState
    {
        /// <summary>
        /// These start values hold only until SetEmpowered first runs. After that, the
        /// non-empowered pair is 8 and 7, not 10 and 7.
        /// </summary>
        private int hitCount = 10;
        private int waveCount = 7;
        private ChurningEarth currentCE;
        private Vector2 currentPosition;

        public SummonChurningEarth(FSM parentFSM, Player parentEntity): base(staticID, parentFSM, parentEntity)
        {
            SetAnimTimes(0.1f, 0.2f, 0.3f, 0.55f, odPauseValue, 1.0f);
        }

        /// <summary>
        /// Reuses parent.GSlamAnimStr as the entry animation.
        /// </summary>
        public override string OnEnterAnimStr{
            get{ return parent.GSlamAnimStr; }
        }

        public override void SetEmpowered(bool givenStatus, BoolVarStatMod givenMod)
        {
            // The base call comes first so IsEmpowered reflects givenStatus before the counts are
            // picked.
            base.SetEmpowered(givenStatus, givenMod);

            if(IsEmpowered)
            {
                hitCount = 12;
                waveCount = 10;
            }else{
                hitCount = 8;
                waveCount = 7;
            }
        }
    }
    /// <summary>
    /// Dash state that, when its cooldown is ready, also drops a SlicingBarrageField ahead of the
    /// player.
    /// </summary>
    public class SlicingFieldDash: BaseDashState
    {
        public static string staticID = "SlicingFieldDash";
        private SlicingBarrageField currentSF;
        private Vector2 currentPosition;
        private int hitCount = 5;

        public SlicingFieldDash(FSM fsm, Player parentPlayer)
            : base(staticID, fsm, parentPlayer)
        {
            InitChargeSkillSettings(1, 0f, skillData, this);
        }

        public override void SetEmpowered(bool givenStatus, BoolVarStatMod givenMod){
            base.SetEmpowered(givenStatus, givenMod);
            
            // Empowered raises the field's hit count from 5 to 7 and the skill level from 1 to 2.
            // OnEnter passes both to the spawned field.
            if(IsEmpowered)
            {
                hitCount = 7;
                SetSkillLevel(2);
            }else{
                hitCount = 5;
                SetSkillLevel(1);
            }
        }

        public override void OnEnter()
        {
            base.OnEnter();

            // The field spawns only when cooldownReady is true after base.OnEnter. Otherwise the
            // state runs without creating a field.
            if(cooldownReady)
            {
                currentPosition = parent.attackOriginTrans.position;
                // Placement uses GetSafeLinecastVector from the attack origin along inputVector,
                // with distance 2.625, against the wall-and-obstacle mask.
                currentSF = this.ChaosInst<SlicingBarrageField>(SlicingBarrageField.Prefab, Globals.GetSafeLinecastVector(currentPosition, inputVector, 2.625f, ChaosCollisions.layerAllWallAndObst));
                currentSF.attack.SetAttackInfo(parent.skillCategory, skillID, currentLevel);
                // attackCount is set after instantiation, so the field uses the hitCount chosen by
                // the latest SetEmpowered.
                currentSF.attackCount = hitCount;
            }
        }
    }
    /// <summary>
    /// Chain-fires curving FireArc projectiles. Empowered shots add a mirrored arc that costs a
    /// charge, and the ultimate fires three arcs per shot.
    /// </summary>
    public class ShootFireArc: ProjectileChainAttackState
    {
        public static string staticID = "ShootFireArc";
        private NumVarStatMod empMod;
        private FireArc currentFA;
        private Vector2 spawnPosition;
        private Vector2 perpendVec;
        private bool currentArcStatus;
        private FireBurst fbEmitter;

        public ShootFireArc(FSM parentFSM, Player parentEntity)
            : base(staticID, parentFSM, parentEntity)
        {
            hasSignatureVariant = true;
            SetAnimTimes(0.1f, 0.2f, 0.3f, 0.55f, odPauseValue, 1.0f);
            shotDelay = 0.1f;
            // Multiplicative modifier on the cooldown's max-charge stat, switched on and off in
            // SetEmpowered.
            empMod = new NumVarStatMod(skillID, 0.25f, 10, VarStatModType.Multiplicative);
        }

        public override void SetEmpowered(bool givenStatus, BoolVarStatMod givenMod){
            base.SetEmpowered(givenStatus, givenMod);
            cooldownRef.maxChargeStat.Modify(empMod, IsEmpowered);
            // Clamps the current charges to the new maximum, so a count above the cap is cut down
            // to MaxChargeCount after the modifier is removed. The cooldown timer then restarts.
            cooldownRef.chargeCount = Mathf.Min(cooldownRef.MaxChargeCount, cooldownRef.chargeCount);
            StartCooldownTimer();
        }

        public override string OnHoldAnimStr{
            get{ return parent.NextHandAnimStr; }
        }

        public override void OnEnter()
        {
            // Runs before base.OnEnter so shotDelay and animStartTime already hold the ultimate or
            // normal values when the base entry logic runs.
            SetUltVars(isUltimate);
            base.OnEnter();
            CameraController.ShakeCamera(0.25f);
            // One pooled emitter is fetched per entry and reused by every FireFireArc call.
            // FireFireArc skips the burst when the pool returns null.
            fbEmitter = PoolManager.GetPoolItem<FireBurst>();
        }
        
        public override void FireChainProjectile()
        {
            // Facing right inverts playForehandAnim, and facing left keeps it. For example, facing
            // right with forehand true gives false.
            currentArcStatus = (parent.isFacingRight) ? !parent.playForehandAnim : parent.playForehandAnim;

            spawnPosition = parent.attackOriginTrans.position;
            FireFireArc(spawnPosition, inputVector, currentArcStatus);

            if(isUltimate)
            {
                // Ultimate: the origin steps back half an inputVector. Two extra arcs spawn one
                // perpendicular length to either side, and their directions are pushed outward by
                // 0.08 of that perpendicular.
                spawnPosition -= (inputVector * 0.5f);
                perpendVec = Globals.GetPerpendicular(inputVector);
                FireFireArc(spawnPosition + perpendVec, inputVector + (perpendVec * 0.08f), currentArcStatus);
                FireFireArc(spawnPosition - perpendVec, inputVector - (perpendVec * 0.08f), currentArcStatus);

            }else if(IsEmpowered && cooldownRef.chargeCount > 0)
            {
                // Empowered non-ultimate shot: a second arc with the opposite curve, paid for by
                // one charge. It is skipped when no charges remain.
                FireFireArc(spawnPosition, inputVector, !currentArcStatus);
                cooldownRef.chargeCount--;
            }

            // No charges left stops the shot stopwatch, which ends the chain. This check also runs
            // after ultimate shots.
            if(cooldownRef.chargeCount == 0)
            {
                ChaosStopwatch.Stop(shotStopwatchID);
            }
        }

        private void FireFireArc(Vector2 givenPosition, Vector2 givenVector, bool positiveArc)
        {
            // Spawns one givenVector ahead of givenPosition plus a random jitter within radius
            // 0.5, rotated to face givenVector.
            currentFA = (FireArc)CreateProjectile(FireArc.Prefab, givenPosition + givenVector + UnityEngine.Random.insideUnitCircle * 0.5f, Globals.GetRotationQuaternion(givenVector));
            currentFA.targetVector = givenVector;
            currentFA.attackBox.knockbackOverwriteVector = givenVector;
            currentFA.positiveApproach = positiveArc;
            // Each arc gets a random range between 3 and 8. flyTime takes odPauseValue.
            currentFA.arcRange = UnityEngine.Random.Range(3f, 8f);
            currentFA.flyTime = odPauseValue;
            if(fbEmitter != null)
            {
                // The burst uses the unjittered position, turned along givenVector.
                fbEmitter.EmitSingle(3, givenPosition, null, Globals.GetRotationVector(givenVector));
            }
        }

        private void SetUltVars(bool givenStatus)
        {
            // The ultimate resets cooldownRef and uses a shorter shot delay (0.08 instead of 0.1)
            // and a later animation start (0.25 instead of 0.1).
            if(givenStatus)
            {
                this.cooldownRef.Reset();
                this.shotDelay = 0.08f;
                this.animStartTime = 0.25f;
            }else{
                this.shotDelay = 0.1f;
                this.animStartTime = 0.1f;
            }
        }
    }

    public partial class ShootEarthShotgun: ProjectileAttackState
    {
        public static string staticID = "ShootEarthShotgun";

        private void ShootShotgun(){
            SoundManager.PlayAudio("ShotgunBlast", 1f, false, -1f, -1f);
            // pelletOffset is the aim scaled by shotRange. Side offsets are scaled by shotSpread
            // and added to it, then only the normalized direction is kept. With aim (1,0), range 4
            // and spread 1, the two edge pellets head along (4,-1) and (4,1) normalized.
            pelletOffset = attackVector * shotRange;

            // The first two pellets mark the right and left edges of the spread.
            FirePellet((pelletOffset + new Vector2(attackVector.y, -attackVector.x) * shotSpread).normalized);
            FirePellet((pelletOffset + new Vector2(-attackVector.y, attackVector.x) * shotSpread).normalized);
            // The other pelletCount minus 2 pellets use random offsets inside that spread. With
            // pelletCount below 3, only the two edge pellets fire.
            for (int i = 0; i < pelletCount - 2; i++)
            {
                FirePellet((pelletOffset + new Vector2(UnityEngine.Random.Range(-1f,1f), UnityEngine.Random.Range(-1f,1f)) * shotSpread).normalized);
            }
        }

        private void FirePellet(Vector2 fireVector){
            // Every pellet spawns at the attack origin rotated to attackVector. Its travel
            // direction comes only from fireVector through FireProjectile.
            pellet = CreateProjectile(prefab, parent.attackOriginTrans.position, Globals.GetRotationQuaternion(attackVector));
            FireProjectile(pellet, fireVector, true, pelletSpeed, pelletFlyTime);
        }
    }
    
    /// <summary>
    /// Fires VacuumShot projectiles. The ultimate fires four chevron-shaped walls of them, one per
    /// wave.
    /// </summary>
    public class ShootVacuumShot: ProjectileAttackState
    {
        public static string staticID = "ShootVacuumShot";
        private VacuumShot currentVS;
        private Vector2 spawnPosition;
        private Vector2 perpendVec;
        private Vector2 tempOffset;
        private int ultWaveCounter;
        private bool ultFired;
        /// <summary>
        /// Gap between ultimate waves. A new wave starts only after it stops running.
        /// </summary>
        private ChaosQuickStopwatch delayStopwatch = new ChaosQuickStopwatch(0.125f);

        public ShootVacuumShot(FSM parentFSM, Player parentEntity): base(staticID, parentFSM, parentEntity)
        {
            hasSignatureVariant = true;
            // The cooldown starts in ExecuteSkill after firing, not on entry.
            startCooldownOnEnter = false;
            useSmartCD = true;
            SetAnimTimes(0.2f, 0.2f, 0.3f, 0.6f, odPauseValue, 1.0f);
            InitChargeSkillSettings(2, 0.125f, skillData, this);
        }

        public override void OnEnter()
        {
            // Ultimate entry empties the charges and resets the wave state before base.OnEnter
            // runs.
            if(isUltimate)
            {
                cooldownRef.chargeCount = 0;
                ultWaveCounter = 1;
                ultFired = false;
            }
            base.OnEnter();
            // Enemy floor collisions stay off for the whole state. OnExit turns them back on.
            parent.ToggleEnemyFloorCollisions(false);
        }

        public override void ExecuteSkill()
        {
            spawnPosition = parent.attackOriginTrans.position;
            PlayShootEffects();

            if(isUltimate)
            {
                // Only the first call per wave builds a wall. Later calls in the same wave just
                // wait out the delay.
                if(!ultFired)
                {
                    ultFired = true;
                    CreateVacuumWall();
                    delayStopwatch.IsRunning = true;
                }

                CancelToDash();

                // While ultWaveCounter is below 4, the method returns early, so base.ExecuteSkill
                // and the cooldown are skipped. Once the delay ends, the counter advances and the
                // entry animation replays from animStartTime for the next wave. Walls at counts 1
                // to 4 give four waves. Only the call on wave 4 falls through to the cooldown.
                if(ultWaveCounter < 4)
                {
                    if(delayStopwatch.IsRunning) { return; }
                    ultWaveCounter++;
                    ultFired = false;
                    parent.anim.PlayDirectional(OnEnterAnimStr, -1, animStartTime);
                    return;
                }
            }else{
                CreateVacuumShot(spawnPosition + inputVector * 0.2f);
            }

            base.ExecuteSkill();
            StartCooldownTimer(-1f, true);
        }

        private void CreateVacuumWall()
        {
            // Perpendicular step, scaled by odPauseValue, used for the side offsets of the wall.
            perpendVec = Globals.GetPerpendicular(inputVector, true) * odPauseValue;
            spawnPosition += inputVector * 0.25f;
            CreateVacuumShot(spawnPosition);

            // i takes 1, 3 and 5, giving side offsets of 2, 4 and 6 steps. Each pair also sits
            // 0.125 further back, so the centre shot leads and up to seven shots form a chevron.
            for (int i = 1; i < 7; i += 2)
            {
                spawnPosition -= inputVector * 0.125f;
                tempOffset = (i + 1) * perpendVec;
                CreateVacuumShot(spawnPosition + tempOffset);
                CreateVacuumShot(spawnPosition - tempOffset);
            }
        }

        private void CreateVacuumShot(Vector2 givenPosition)
        {
            // A position fails the Globals.IsCircleClear check at radius 0.25 on the upper-wall
            // layer, so no shot spawns there. A wall can therefore hold fewer than seven shots.
            if(!Globals.IsCircleClear(givenPosition, 0.25f, ChaosCollisions.layerUpperWall)) { return; }

            // The projectile spawns one inputVector ahead of givenPosition.
            currentVS = (VacuumShot)CreateProjectile(VacuumShot.Prefab, givenPosition + inputVector, Globals.GetRotationQuaternion(inputVector));
            currentVS.isEmpowered = IsEmpowered;
            FireProjectile(currentVS, inputVector, true);

            if(isUltimate)
            {
                // Ultimate shots move 1.125 times faster. The speed is scaled after FireProjectile
                // has run.
                currentVS.moveSpeed *= 1.125f;
            }

            PoolManager.GetPoolItem<DashAirBurst>().Burst(currentVS.transform.position, inputVector);
        }

        private void PlayShootEffects()
        {
            CameraController.ShakeCamera(0.25f);
            // Dust bursts opposite the aim, half a unit ahead of the player.
            PoolManager.GetPoolItem<DustEmitter>().EmitDirBurst(15, Globals.GetRotationVector(-inputVector).z, 12f, -1f, 0.4f, parent.transform.position + (Vector3)inputVector * 0.5f);
            SoundManager.PlayWithDistAndSPR("VacuumShot", spawnPosition, 1f);
        }

        public override void OnExit()
        {
            base.OnExit();
            parent.ToggleEnemyFloorCollisions(true);
        }
    }
    
    /// <summary>
    /// Spawns a ring of BoulderShield objects orbiting the attack origin. Recasting replaces the
    /// previous ring.
    /// </summary>
    public class SummonBoulderShield: SkillState
    {
        public static string staticID = "SummonBoulderShield";
        private int shieldCount = 8;
        /// <summary>
        /// invCount must stay the reciprocal of shieldCount (1/8 here, 1/10 when empowered) so
        /// spawn angles cover the full circle.
        /// </summary>
        private float invCount = 0.125f;
        private float orbitRadius = 1.75f;
        private float angleCoefficient;
        private List<BoulderShield> shieldList = new List<BoulderShield>();
        private BoulderShield currentBS;
        private Vector2 atkTransPos;

        public SummonBoulderShield(FSM parentFSM, Player parentEntity): base(staticID, parentFSM, parentEntity)
        {
            isMeleeSkill = true;
            SetAnimTimes(0.15f, 0.2f, 0.3f, 0.8f, 0.9f, 1.0f);
        }

        public override string OnEnterAnimStr{
            get{ return parent.GSlamAnimStr; }
        }

        public override void SetEmpowered(bool gs, BoolVarStatMod gm)
        {
            base.SetEmpowered(gs, gm);

            if(IsEmpowered)
            {
                shieldCount = 10;
                invCount = 0.1f;
                orbitRadius = 2.25f;
            }else{
                shieldCount = 8;
                invCount = 0.125f;
                orbitRadius = 1.75f;
            }
        }

        public override void OnEnter()
        {
            base.OnEnter();
            // The skill executes at once on entry, with no wind-up.
            base.ExecuteSkill();

            // Shields from the previous cast are reset before the list is cleared. Entries that
            // are null are skipped.
            for (int i = shieldList.Count - 1; i >= 0; i--)
            {
                if(shieldList[i] != null)
                {
                    shieldList[i].Reset();
                }
            }

            shieldList.Clear();

            parent.CleanUpPlayerSummonsList();

            // 2π divided by the shield count. With 8 shields this is π/4, so shield 3 starts at
            // 3π/4.
            angleCoefficient = Mathf.PI * 2f * invCount;

            atkTransPos = parent.attackOriginTrans.position;

            RockDebrisEmitter debrisEmitter = PoolManager.GetPoolItem<RockDebrisEmitter>();

            for (int i = 0; i < shieldCount; i++)
            {
                // Start position is the point from GetCirclePositionVector(shieldCount, i), scaled
                // by orbitRadius around the attack origin.
                currentBS = this.ChaosInst<BoulderShield>(BoulderShield.Prefab, atkTransPos + Globals.GetCirclePositionVector(shieldCount, i) * orbitRadius, null, null);
                currentBS.attack.SetAttackInfo(parent.skillCategory, skillID, 1);
                currentBS.parentEntity = parent;
                currentBS.parentTrans = parent.attackOriginTrans;
                currentBS.gameObject.name += parent.skillCategory;
                currentBS.spawnAngle = angleCoefficient * i;
                currentBS.maxOrbitTime = 3.75f;
                currentBS.initOrbitSpeed = 4f;
                currentBS.movement.orbitRadius = orbitRadius;

                // Registered in the player's summons list, which CleanUpPlayerSummonsList
                // processes earlier in this method.
                parent.playerSummonsList.Add(currentBS.gameObject);
                shieldList.Add(currentBS);
                debrisEmitter.EmitSingle(RockDebrisType.Default, 4, currentBS.transform.position, RockDebrisEmitter.FloorExplosionOverrideShort);
            }   

            PoolManager.GetPoolItem<DustEmitter>().EmitCircle(20, odPauseValue, -1f, -1f, parent.transform.position);
            SoundManager.PlayAudioWithDistance("BoulderShield", atkTransPos, null, 24f, -1f, 1f, false);
            SoundManager.PlayAudioWithDistance("EarthExplosion", atkTransPos, null, 24f, -1f, 1f, false);
            CameraController.ShakeCamera(0.25f);
        }
    }

    /// <summary>
    /// Chain-fires BubbleProjectiles every 0.0625 seconds, with jittered aim and speed.
    /// </summary>
    public class SummonBubbleBarrageState: ProjectileChainAttackState
    {
        public static string staticID = "SummonBubbleBarrage";
        private BubbleProjectile currentBP;
        private Vector2 spawnPos;

        public SummonBubbleBarrageState(FSM parentFSM, Player parentEntity): base(staticID, parentFSM, parentEntity)
        {
            SetAnimTimes(0.15f, 0.2f, 0.35f, 0.6f, 0.8f, 1.0f);
            shotDelay = 0.0625f;
        }

        public override string OnEnterAnimStr{
            get{ return parent.ForehandAnimStr; }
        }

        public override string OnHoldAnimStr{
            get{ return parent.ForehandAnimStr; }
        }

        public override void SetEmpowered(bool givenStatus, BoolVarStatMod givenMod){
            base.SetEmpowered(givenStatus, givenMod);
            // Level 2 when empowered, otherwise 1.
            SetSkillLevel(IsEmpowered ? 2 : 1);
        }

        public override void OnEnter()
        {
            base.OnEnter();
            CameraController.ShakeCamera(0.2f);
        }

        public override void FireChainProjectile()
        {
            // Spawns half a unit ahead of the attack origin.
            spawnPos = (Vector2)parent.attackOriginTrans.position + inputVector * 0.5f;
            currentBP = (BubbleProjectile)CreateProjectile(BubbleProjectile.Prefab, spawnPos);
            PoolManager.GetPoolItem<WaterDropEmitter>().Emit(2, spawnPos + inputVector, WaterDropEmitter.MedWaterExplosionLightOverride);

            if(IsEmpowered)
            {
                // Empowered bubbles are marked large and use the WaterHitEffect emitter. Normal
                // ones use the pool named "WaterHitSmallEffect".
                currentBP.isLarge = true;
                PoolManager.GetPoolItem<WaterHitEffect>().EmitSingle(1, spawnPos, ParticleEffectOverrides.StartColorAlpha0p25, Globals.GetRotationVector(inputVector));
            }else{
                PoolManager.GetPoolItem<ParticleEffect>("WaterHitSmallEffect").Emit(1, spawnPos, ParticleEffectOverrides.StartColorAlpha0p25, Globals.GetRotationVector(inputVector));
            }

            // Direction is inputVector plus up to 0.35 of random jitter, normalized. Speed is
            // random between 8 and 12.
            FireProjectile(currentBP, (inputVector + UnityEngine.Random.insideUnitCircle * 0.35f).normalized, false, UnityEngine.Random.Range(8f, 12f), 0f, "BubblePop");
        }
    }

    /// <summary>
    /// Places an AquaBubble at the player's feet on entry and links it to the player object.
    /// </summary>
    public class SummonAquaBubbleState : SkillState
    {
        public static string staticID = "SummonAquaBubble";
        private GameObject aquaBubbleObj;

        public SummonAquaBubbleState(FSM parentFSM, Player parentEntity): base(staticID, parentFSM, parentEntity){}
        
        public override void OnEnter()
        {
            base.OnEnter();
            // Player movement ends before the animation and the bubble start.
            parent.movement.EndMovement();
            parent.anim.PlayDirectional(parent.PBAoEAnimStr, -1, animStartTime);
            aquaBubbleObj = Instantiate(AquaBubble.Prefab, parent.transform.position, Quaternion.identity);
            aquaBubbleObj.name += parent.gameObject.name;

            AquaBubble tempAB = aquaBubbleObj.GetComponent<AquaBubble>();
            tempAB.attack.SetAttackInfo(parent.skillCategory, skillID, 1);
            tempAB.parentObject = parent.gameObject;
        }

        /// <summary>
        /// Update only handles leaving the state. Nothing else runs here after entry.
        /// </summary>
        public override void Update(){ ExitToSkillOrRunOrIdle(); }
    }

    public class SummonBlizzardState : SkillState
    {
        public static string staticID = "SummonBlizzard";
        private Blizzard currentSB;

        public SummonBlizzardState(FSM parentFSM, Player parentEntity): base(staticID, parentFSM, parentEntity)
        {
            SetAnimTimes(0.10f, 0.2f, 0.3f, 0.55f, odPauseValue, 1.0f);
        }

        public override string OnEnterAnimStr{
            get{ return parent.PBAoEAnimStr; }
        }

        public override void ExecuteSkill()
        {
            base.ExecuteSkill();
            // Placement goes through GetSafeLinecastVector from the player's transform, not the
            // attack origin, with distance 3 against the wall-and-obstacle mask.
            CreateBlizzard(Globals.GetSafeLinecastVector(parent.transform.position, inputVector, 3f, ChaosCollisions.layerAllWallAndObst));
            CameraController.ShakeCamera(0.2f);
        }

        private void CreateBlizzard(Vector2 givenPosition)
        {
            currentSB = this.ChaosInst<Blizzard>(Blizzard.Prefab, givenPosition);
            currentSB.attackBox.SetAttackInfo(parent.skillCategory, skillID, 1);
            currentSB.castingCircleColor = CastingCircle.defaultColor;
            // Empowered blizzards are 1.25 times larger, hit up to 12 times and last 3 seconds.
            // Normal ones hit 10 times over 2.5 seconds.
            if(IsEmpowered)
            {
                currentSB.transform.localScale *= 1.25f;
                currentSB.maxHitCount = 12;
                currentSB.duration = 3f;
            }else{
                currentSB.maxHitCount = 10;
                currentSB.duration = 2.5f;
            }
        }
    }

    /// <summary>
    /// Shoots a Fireball that is held in the hand until release. The ultimate follows with further
    /// fireballs paced by a stopwatch.
    /// </summary>
    public class ShootFireball: ProjectileAttackState
    {
        public static string staticID = "ShootFireball";
        private Fireball currentFB;
        /// <summary>
        /// Multiplicative modifier on the knockback multiplier stat, applied while empowered.
        /// </summary>
        private NumVarStatMod kbMod;
        private int ultStopwatchID;
        private int ultCounter;
        private int ultCount = 2;
        private float ultInterval = 0.2f;
        private bool ultFinished;
        private Vector2 checkAimVec;

        public ShootFireball(FSM parentFSM, Player parentEntity): base(staticID, parentFSM, parentEntity)
        {
            hasSignatureVariant = true;
            SetAnimTimes(0.2f, 0.2f, 0.3f, 0.55f, odPauseValue, 1.0f);
            kbMod = new NumVarStatMod(staticID, 0.25f, 10, VarStatModType.Multiplicative);
        }

        public override string OnEnterAnimStr{
            get{ return parent.ForehandAnimStr; }
        }

        public override void SetEmpowered(bool givenStatus, BoolVarStatMod givenMod){
            base.SetEmpowered(givenStatus, givenMod);
            skillData.ModifyMod(StatData.kbMultiStr, kbMod, IsEmpowered);
        }

        public override void OnEnter()
        {
            base.OnEnter();
            // The fireball is created in the right hand on entry, with its attack box and wall
            // collider off until ReleaseFireball.
            CreateFireball(parent.rightHandTransform.position);
        }

        public override void ExecuteSkill()
        {
            base.ExecuteSkill();
            CameraController.ShakeCamera(0.25f);
            ReleaseFireball();

            if(isUltimate)
            {
                ultFinished = false;
                ultCounter = 1;
                // Ultimate: the counter restarts at 1 and an interval stopwatch begins with
                // ultInterval and ultCount. ConcludeSkill polls it.
                ultStopwatchID = ChaosStopwatch.Begin(ultInterval, true, ultInterval, ultCount);
            }
        }

        public override void ConcludeSkill()
        {
            // Until the stopwatch is done, the ultimate stays here instead of exiting, and a dash
            // can cancel it between shots.
            if(isUltimate && !ultFinished)
            {
                if(CancelToDash()){ return; }

                switch(ChaosStopwatch.CheckInterval(ultStopwatchID))
                {
                    case StopwatchState.Running: break;

                    case StopwatchState.Ready:
                        // The aim updates only when the input is non-zero, so releasing the stick
                        // keeps the last direction.
                        checkAimVec = GetInputVector();
                        if(checkAimVec != Vector2.zero)
                        {
                            inputVector = GetInputVector();
                        }
                        parent.anim.PlayDirectional(parent.NextHandAnimStr, -1, animExecTime);
                        CreateFireball(parent.attackOriginTrans.position);
                        ReleaseFireball();
                        ultCounter++;
                        break;

                    // Once done, the next ConcludeSkill call takes the exit branch.
                    case StopwatchState.Done: ultFinished = true; break;
                }
            }else{
                ExitToSkillOrRunOrIdle();
            }
        }

        public override void OnExit()
        {
            base.OnExit();
            // A fireball created on entry but never released, because the state exited before
            // execution, is reset rather than left in the hand.
            if(!skillExecuted && currentFB != null) { currentFB.BaseResetOnly(); }
        }
        
        public void CreateFireball(Vector2 givenLocation)
        {
            // Non-ultimate fireballs use level 1. In the ultimate, the fireball made while
            // ultCounter is 1 gets level 2, and the one made at 2 (ultCount) gets level 3.
            if(isUltimate)
            {
                if(ultCounter == ultCount) { currentLevel = 3; }
                else { currentLevel = 2; }
            }else{ currentLevel = 1; }
            currentFB = (Fireball)CreateProjectile(Fireball.Prefab, givenLocation, Globals.GetRotationQuaternion(inputVector));
            currentFB.attackBox.gameObject.SetActive(false);
            currentFB.wallCollider.enabled = false;
            currentFB.isEmpowered = IsEmpowered;
        }

        public void ReleaseFireball()
        {
            if(currentFB == null) { return; }
            // Moves the held fireball from the hand to the attack origin before firing, then
            // re-enables its hit box and wall collider.
            currentFB.transform.position = parent.attackOriginTrans.position;
            FireProjectile(currentFB, inputVector, true);
            currentFB.attackBox.gameObject.SetActive(true);
            currentFB.wallCollider.enabled = true;
            currentFB.autoEmitSmoke = true;

            PoolManager.GetPoolItem<FireBurst>().EmitSingle(3, parent.attackOriginTrans.position, null, Globals.GetRotationVector(inputVector));
        }
    }

    /// <summary>
    /// Fires a LaserBeam whose size and damage grow with the square of the stored charges. It aims
    /// freely for a short charge window before shooting.
    /// </summary>
    public class ShootLaserBeamState: SkillState
    {
        public static string staticID = "ShootLaserBeam";
        private GameObject currentBeam;
        private int originalDamage;
        private float chargingDuration = 0.25f;
        private bool laserFired;
        private int shootStopwatchID;
        
        public ShootLaserBeamState(FSM parentFSM, Player parentEntity): base(staticID, parentFSM, parentEntity)
        {
            // Up to five charges are set up here, and this state may transition into itself.
            cancelThreshold = odPauseValue;
            exitThreshold = 1.2f;
            allowSelfTransition = true;
            disableStartCooldown = true;
            InitChargeSkillSettings(5, 0f, skillData, this);
        }

        public override void OnEnter()
        {
            base.OnEnter();
            inputVector = GetInputVector(true, true, true);

            currentBeam = Instantiate(LaserBeam.Prefab, parent.attackOriginTrans.position, Globals.GetRotationQuaternion(inputVector));

            int tempCharge = cooldownRef.chargeCount;
            int tempMaxCharge = cooldownRef.MaxChargeCount;

            tempCharge = tempCharge * tempCharge;
            tempMaxCharge = tempMaxCharge * tempMaxCharge;

            // Scale factor is 0.7 × charges² / max² + 0.3. With a max of 5: 0 charges gives 0.3, 3
            // gives 0.552, and 5 gives 1.0.
            currentBeam.transform.localScale *= (0.7f * (tempCharge / (float)tempMaxCharge) + 0.3f);

            // Damage is raised temporarily by charges² + 5, before SetAttackInfo is called. Three
            // charges add 14. OnExit restores originalDamage.
            originalDamage = skillData.GetValue<int>("damage", -1);
            int addedDamage = Mathf.CeilToInt(tempCharge + 5);
            skillData.SetValue<int>("damage", originalDamage + addedDamage, -1);

            currentBeam.GetComponentInChildren<Attack>().SetAttackInfo(parent.skillCategory, skillID, currentLevel, isUltimate);
            SoundManager.PlayAudio("LaserBeam", 1f, false, -1f, -1f);

            // Firing spends every stored charge.
            cooldownRef.chargeCount = 0;
            laserFired = false;
            shootStopwatchID = ChaosStopwatch.Begin(chargingDuration);
        }

        public override void Update()
        {
            // During the 0.25 second charge window, the beam and the forehand animation follow the
            // aim every frame. Aim is fixed once the beam shoots.
            if(!laserFired)
            {
                inputVector = GetInputVector(true, true, true);
                parent.anim.PlayDirectional(Player.forehandAnimStr + parent.facingDirection, -1, 0.2f);
                StartCooldownTimer(-1f, true);

                currentBeam.transform.localEulerAngles = Globals.GetRotationVector(inputVector);

                // When the stopwatch reports done, the beam's Animator plays "Shoot" and tracking
                // stops.
                if(ChaosStopwatch.Check(shootStopwatchID))
                {
                    laserFired = true;
                    if(currentBeam != null) { currentBeam.GetComponent<Animator>().Play("Shoot"); }
                }
            }
            
            ExitToSkillOrRunOrIdle();
        }

        public override void OnExit()
        {
            base.OnExit();
            // The beam is destroyed and the skill's damage is set back on exit.
            if(currentBeam != null) { Destroy(currentBeam); }
            skillData.SetValue<int>("damage", originalDamage, -1);
        }
    }
    
    public class ShootGravityVortex : ProjectileAttackState
    {
        public static string staticID = "ShootGravityVortex";
        private GravityVortex currentGV;
        private string holdStr;
        private ChaosQuickStopwatch delayStopwatch = new ChaosQuickStopwatch(0.125f);

        public ShootGravityVortex(FSM parentFSM, Player parentEntity): base(staticID, parentFSM, parentEntity)
        {
            SetAnimTimes(0.2f, 0.2f, 0.3f, 0.6f, 0.8f, 1.0f);
        }

        /// <summary>
        /// A new vortex cannot be cast while the previous one still exists.
        /// </summary>
        public override bool IsReady(){ return currentGV == null && base.IsReady(); }

        public override void ExecuteSkill()
        {
            base.ExecuteSkill();
            currentGV = (GravityVortex)CreateProjectile(GravityVortex.Prefab, parent.attackOriginTrans.position + (Vector3)inputVector);
            FireProjectile(currentGV, inputVector, false);
            // The coroutine runs on the player, so detonation handling continues after this state
            // exits.
            parent.StartCoroutine(HandleDetonation());
        }

        private IEnumerator HandleDetonation()
        {
            parent.overheadPrompt.DisplayPrompt("Slot" + skillSlot, true);
            // The short delay plus the one-frame yield keep the casting press from detonating the
            // vortex at once.
            delayStopwatch.IsRunning = true;
            yield return null;
            holdStr = "Skill" + skillSlot;

            // Polled every frame until the vortex is gone or has detonated itself. Pressing the
            // slot's skill button after the delay detonates it and clears currentGV, which makes
            // IsReady possible again.
            while(currentGV != null && !currentGV.detonated)
            {
                if(!delayStopwatch.IsRunning && parent.inputDevice.GetButtonDown(holdStr))
                {
                    currentGV.Detonate();
                    currentGV = null;
                }
                

                yield return null;
            }

            parent.overheadPrompt.HidePrompt();
            yield break;
        }
    }
}
