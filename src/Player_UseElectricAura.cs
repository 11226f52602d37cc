/*
 * A buff that attaches an electric aura to the player's sprite for the buff duration. While the
 * buff is active, it watches skill executions and answers qualifying basic melee attacks with a
 * ground shock toward the closest enemy. The handler is removed before any re-add, so repeated
 * activation never stacks subscriptions.
 */
using UnityEngine;

public partial class Player : Entity {
	public partial class UseElectricAura : Player.UseBuffSkill {
		TargetInfo targetInfo;
		Vector2 strikeVector;
		Vector2 offsetVector;
		Vector2[] strikeArr = new Vector2[4];
		public UseElectricAura(FSM parentFSM, Player parentEntity) : base(staticID, parentFSM, parentEntity) {
			isMeleeSkill = true;
		}
		public override void SetBuffStatus (bool givenStatus)
		{
			base.SetBuffStatus(givenStatus);
			parent.skillExecEventHandlers -= OnSkillUse;
			if(givenStatus) {
				parent.skillExecEventHandlers += OnSkillUse;
				SkillState basicSkill = parent.GetBasicSkill();
				if(basicSkill != null)
					parent.overheadPrompt.DisplayPrompt("Slot" + basicSkill.SetSkillSlot(), true);

				CreateElectricAura();
			}
			else
				parent.overheadPrompt.HidePrompt();
		}
		void OnSkillUse(Player.SkillState givenSkill)
		{
			if(givenSkill != null && givenSkill.isBasic && givenSkill is Player.MeleeAttackState &&
				((Player.MeleeAttackState)givenSkill).HitsRemaining == 0) {
				targetInfo = Entity.GetClosestTarget(GameController.enemies, parent.transform.position, 6f, false,
					parent.playerSummonsList, parent.gameObject, false, 0);
				// If no enemy is within 6 units, no shock is created.
				if(targetInfo != null)
					CreateGroundShock(parent.transform.position, targetInfo.position);
			}
		}
        void CreateElectricAura()
		{
            ChaosInst<ElectricAura>(ElectricAura.Prefab, parentTransform: parent.spriteRenderer.transform)
				.Init(parent.skillCategory, skillID, buffDuration, IsEmpowered);
		}
	}
}
