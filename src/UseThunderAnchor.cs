/*
 * Throws a thunder anchor from just ahead of the player toward a point along the input, linked to
 * the player's hurt box and health; the state may transition to itself and repeat.
 */
using UnityEngine;

public partial class Player
{
    public class UseThunderAnchor : SkillState
    {
        public static string staticID = nameof(UseThunderAnchor);

        public UseThunderAnchor(FSM parentFSM, Player parentEntity) : base(staticID, parentFSM, parentEntity)
        {
            allowSelfTransition = true;
            allowRepeating = true;
            SetAnimTimes(0f, 0.2f, 0.25f, 0.5f, 0.6f, 1f);
            InitChargeSkillSettings(2, 0.25f, skillData, this);
        }

        public override void ExecuteSkill()
        {
            base.ExecuteSkill();
            Vector2 pos = parent.transform.position;
            ThunderAnchor thunderAnchor = this.ChaosInst<ThunderAnchor>(ThunderAnchor.Prefab, pos + inputVector * 0.25f);
            thunderAnchor.SetParentInfo(parent.hurtBoxTransform, parent.health);
            thunderAnchor.SetSkillInfo(parent.skillCategory, skillID);
            thunderAnchor.positionOffset = -inputVector * odPauseValue;
            thunderAnchor.baseFlightTime = 0.4f;
            // The target is pos + input × 10, so input (1,0) aims it 10 units to the right, with a
            // base flight time of 0.4.
            thunderAnchor.ThrowToTargetVector(pos + (inputVector * 10f));
            thunderAnchor.isEmpowered = IsEmpowered;
        }
    }
}
