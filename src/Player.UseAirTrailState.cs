/*
 * A skill state that spawns one air-trail hit object at the player's position when entered. The
 * object is stretched and turned along the dash vector, and its knockback points the same way. On
 * entry it gets the skill's category and ID at level 1, a hit cap of 8 and a duration from skill
 * data. The constructor turns off the dash and movement-skill flags and sets a 0.075 s dash
 * duration. Exit hands off to a skill, run or idle state.
 */
using UnityEngine;

public partial class Player
{
    public class UseAirTrailState : BaseDashState
    {
        public static string staticID = "UseAirTrail";

        /// <summary>
        /// Cached prefab, loaded from the bundle on first access and reloaded whenever the cached
        /// reference reads as null.
        /// </summary>
        static GameObject _airTrailPrefab;
        public static GameObject AirTrailPrefab
        {
            get
            {
                if (_airTrailPrefab == null)
                {
                    _airTrailPrefab = ChaosBundle.Get(
                        "Assets/Prefabs/PlayerSkills/AirTrail.prefab");
                }
                return _airTrailPrefab;
            }
        }

        /// <summary>
        /// Copied onto every spawned AirTrail in OnEnter; changing it here changes the hit cap of
        /// all later trails.
        /// </summary>
        int maxHitCount = 8;

        public UseAirTrailState(
            FSM fsm,
            Player parentPlayer)
            : base(
                staticID,
                fsm,
                parentPlayer)
        {
            InitChargeSkillSettings(
                skillData.GetValue<int>("spawnCount", -1),
                0f,
                skillData,
                this);

            // With isMovementSkill false, the first clause of IsReady never blocks this state
            // because movement is disabled.
            isDash = false;
            isMovementSkill = false;

            dashDuration = 0.075f;
        }

        public override bool IsReady()
        {
            // Readiness fails in three cases: a movement skill while movement is disabled, an
            // ultimate without overdrive, or a non-ultimate still on cooldown.
            if ((isMovementSkill && !parent.MovementEnabled) ||
                (isUltimate && !IsOverdriveReady()) ||
                (!isUltimate && !cooldownRef.Ready))
            {
                return false;
            }
            // Also refuses a repeat when self-transition is allowed but repeating is not and
            // repeatLock is set.
            if (allowSelfTransition &&
                !allowRepeating &&
                repeatLock)
            {
                return false;
            }
            return true;
        }

        #region StateMethods
        public override void OnEnter()
        {
            base.OnEnter();

            GameObject tempObj = Globals.ChaosInst<Transform>(
                AirTrailPrefab, null, parent.transform.position).gameObject;
            // The Y axis is stretched to 5.5 units and Z scale is zero; the rotation below aligns
            // the trail with the dash direction.
            tempObj.transform.localScale = new Vector3(1f, 5.5f, 0f);
            tempObj.transform.localEulerAngles = Globals.GetRotationVector(
                parent.movement.dashVector);

            // The Attack sits on a child object, so it is looked up in children and tagged with
            // the skill identity at level 1.
            Attack attack = tempObj.GetComponentInChildren<Attack>();
            attack.SetAttackInfo(
                parent.skillCategory,
                skillID,
                1);
            
            tempObj.GetComponent<AirTrail>().maxHitCount = maxHitCount;        
            // The duration comes from the skill data's "duration" value, with -1 passed as the
            // second argument.
            tempObj.GetComponent<AirTrail>().duration =
                skillData.GetValue<float>("duration", -1);

            attack.knockbackOverwriteVector = parent.movement.dashVector;
        }

        public override void ExitTransition()
        {
            ExitToSkillOrRunOrIdle();
        }
        #endregion
    }
}
