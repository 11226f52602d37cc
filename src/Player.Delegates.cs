/*
 * Declares the delegate types nested in Player for enemy-kill, parry, outfit, overdrive, skill,
 * survival-room and parameterless callbacks, giving each kind of notification one shared
 * signature.
 */
using UnityEngine;

public partial class Player : Entity
{
	public delegate void EnemyKillEventHandler(Entity entity);
	public delegate void AbsEnemyKillEventHandler(Entity entity, AttackInfo givenInfo);
	public delegate void ParryEventHandler(AttackInfo givenInfo, Vector2 givenInputVec);
	public delegate void PlayerEventHandler(Player player);
	public delegate void OutfitEquipEventHandler(Player player, string outfitID);
	public delegate void OutfitEquipActualEventHandler(Player player, string newOutfitID);
	/// <summary>
	/// timedOut defaults to false, so an invoker may pass only the ready flag.
	/// </summary>
	public delegate void OverdriveEvent(bool ready, bool timedOut = false);
	public delegate void SkillEventHandler(Player.SkillState givenSkill);
	public delegate void AssignSkillSlotEventHandler(Player.SkillState newSkill, int skillSlot);
	public delegate void SkillCancelEventHandler(Player.SkillState currentSkill, Player.SkillState prevSkill);
	/// <summary>
	/// Unlike the other delegates here it returns a bool, a yes-or-no answer about the given skill.
	/// </summary>
	public delegate bool SkillApplyCondition(Player.SkillState givenSkill);
	public delegate void SkillApplyResult(Player.SkillState givenSkill, bool givenStatus);
	public delegate void OnSurvivalRoomEnterEventHandler(Vector3 checkPointPosition);
	public delegate void EmptyEventHandler();
}
