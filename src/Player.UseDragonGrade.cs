/*
 * Builds a multi-stage dragon attack whose stages unlock as the player picks up matching dragon
 * skills. On entry, once a skill assignment has flagged it, CheckForDragons sets an unlock flag
 * for each matching skill found. It also removes that skill unless it is the signature skill.
 * ExecuteSkill is called repeatedly: the first call captures aim and positions, then atkCounter
 * walks stages 0 to 5, each firing only if its element is unlocked. Any later call finishes
 * through base.ExecuteSkill.
 */
using UnityEngine;
public partial class Player : Entity
{
    public partial class UseDragonGrade : SkillState
    {
        /// <summary>
        /// These unlock flags are only ever set to true here, so an element stays unlocked once
        /// found.
        /// </summary>
        private bool fireUnlocked;
        private bool airUnlocked;
        private bool earthUnlocked;
        private bool thunderUnlocked;
        private bool waterUnlocked;
        /// <summary>
        /// Starts true so the first entry scans; OnSkillAssign sets it again after each slot
        /// assignment.
        /// </summary>
        private bool checkSkills = true;

        private Vector2 currPos;
        private Vector2 perpendVec;
        private Vector2 atkPos;
        private Vector2 atkVec;
        private Quaternion atkQuat;
        private int atkCounter;
        private bool atkStarted;


        public UseDragonGrade(FSM parentFSM, Player parentEntity) : base(staticID, parentFSM, parentEntity) {
            // Empowered starts true, and the empty SetEmpowered override keeps later calls through
            // that path from changing it.
            empoweredStat.SetInitialBaseValue(true);
            SetAnimTimes(0, 0.2f, 0.1f, 0.5f, 0.65f, 1.0f);
            // Removing before adding keeps the handler from being attached twice.
            parent.assignSkillSlotEventHandlers -= OnSkillAssign;
            parent.assignSkillSlotEventHandlers += OnSkillAssign;
        }

        public override void SetEmpowered(bool gs, BoolVarStatMod gm) {}

        public override string OnEnterAnimStr {
            get { return parent.PBAoEAnimStr; }
        }

        private void OnSkillAssign(SkillState state, int slot) {
            checkSkills = true;
        }

        public override void OnEnter() {
            base.OnEnter();
            CheckForDragons();
            atkStarted = false;
            CameraController.ShakeCamera(0.2f);
        }

        private void CheckForDragons() {
            // Outside a game scene the flag is left set, so the scan waits for an entry inside
            // one.
            if(checkSkills == false || !Globals.InGameScene()) { return; }

            checkSkills = false;
            if(!fireUnlocked && parent.HasSkill(Player.ShootFireArc.staticID)) { 
                fireUnlocked = true;
                HandleSkillLoss(Player.ShootFireArc.staticID);
            }
            if(!airUnlocked && parent.HasSkill(Player.UseDragonBreath.staticID)) {
                airUnlocked = true;
                HandleSkillLoss(Player.UseDragonBreath.staticID);
            }
            if(!earthUnlocked && parent.HasSkill(Player.UseDragonStomp.staticID)) {
                earthUnlocked = true;
                HandleSkillLoss(Player.UseDragonStomp.staticID);
            }
            if(!thunderUnlocked && parent.HasSkill(Player.UseShockDragon.staticID)) {
                thunderUnlocked = true;
                HandleSkillLoss(Player.UseShockDragon.staticID);
            }
            if(!waterUnlocked && parent.HasSkill(Player.UseAquaDragon.staticID)) {
                waterUnlocked = true;
                HandleSkillLoss(Player.UseAquaDragon.staticID);
            }
        }

        private void HandleSkillLoss(string givenID) {
            // A skill that is the signature skill is kept even after its element unlocks.
            if(parent.GetSignatureSkill().skillID != givenID) {
                parent.RemoveSkill(givenID);
            }
        }

        public override void ExecuteSkill() {
            // All stages share the aim and positions captured on the first call, even if the
            // player moves afterwards.
            if(atkStarted == false) {
                atkStarted = true;
                atkCounter = 0;
                atkVec = inputVector;
                atkPos = parent.attackOriginTrans.position;
                atkQuat = Globals.GetRotationQuaternion(atkVec);
                currPos = parent.transform.position;
                perpendVec = Globals.GetPerpendicular(atkVec);
            }

            // Example: with only fire unlocked, calls 0 and 1 spawn the chaos dragon and two arcs,
            // calls 2 to 5 only advance the counter, and call 6 reaches base.ExecuteSkill.
            switch(atkCounter) {
                case 0: CreateChaos(); break;
                case 1:
                    if(fireUnlocked) {
                        CreateArc(perpendVec * 0.5f, false);
                        CreateArc(-perpendVec * 0.5f, true);
                    }
                    break;
                case 2:
                    if(airUnlocked) {
                        CreateBlast();
                    }
                    break;
                case 3:
                    if(earthUnlocked) {
                        CreateDive(perpendVec * odPauseValue);
                    }
                    break;
                case 4:
                    if(thunderUnlocked) {
                        CreateCircuit(perpendVec);
                    }
                    break;
                case 5:
                    if(waterUnlocked) {
                        CreateSurge();
                    }
                    break;
                default:
                    base.ExecuteSkill();
                    break;
            }

            atkCounter++;
        }

        private void CreateChaos() {
            // Spawns four aim-vector lengths from the player's position, not from the attack
            // origin.
            this.ChaosInst<DragonGrade>(DragonGrade.Prefab, currPos + atkVec * 4).Init(parent.facingDirection, parent.skillCategory, skillID, atkVec);
        }
    }
}
