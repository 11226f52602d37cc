/// <summary>
/// Base for relics that change the holder's hits as they land: OnGlobalTakeDamage is subscribed on
/// Health's enter handler (so it runs before the damage is dealt) while the relic is held by a
/// player.
/// </summary>
public abstract class OnGlobalTakeDamageItem : Item
{
	public override void Activate() { SetModStatus(true); }
	public override void Deactivate() { SetModStatus(false); }

	private void SetModStatus(bool givenStatus)
	{
		if (!SetParentAsPlayer()) { return; }
		Health.globalTakeDamageEnterHandlers -= OnGlobalTakeDamage;
		if (givenStatus) { Health.globalTakeDamageEnterHandlers += OnGlobalTakeDamage; }
	}

	public abstract void OnGlobalTakeDamage(AttackInfo givenAtkInfo, Entity attackEntity = null, Entity hurtEntity = null);

	/// <summary>
	/// The holder's skill state that the hit came from (the first with its skill ID), or null.
	/// </summary>
	protected Player.SkillState GetAttackSkill(AttackInfo givenAtkInfo)
	{
		foreach (Player.SkillState skill in parentPlayer.skillStates)
		{
			if (skill != null && skill.skillID == givenAtkInfo.skillID)
			{
				return skill;
			}
		}
		return null;
	}
}
