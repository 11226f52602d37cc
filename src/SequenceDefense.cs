/// <summary>
/// Grants a temporary armour bonus against a hit whose attack key matches one of the last three
/// keys recorded. On the enter phase of a damaging, non-status hit, it checks a three-slot ring of
/// keys and adds the armour mod on a match. The actual phase removes the mod again, so the bonus
/// covers only that one hit.
/// </summary>
public class SequenceDefense : OnTakeDamageItem {

	public static string staticID = "SequenceDefense";
	private int atkIndexMax = 3;

	private NumVarStatMod armorMod;
	private string[] atkHistory;
	private int atkIndex;
	private bool modApplied;

	public SequenceDefense()
	{
		ID = staticID;
		category = Category.Defense;
		activateOnEnter = true;
		activateOnActual = true;

		armorMod = new NumVarStatMod(ID, 0.25f, 10, VarStatModType.Additive);
		atkHistory = new string[atkIndexMax];
	}

	protected override string ExtraInfo { get { return PercentToStr(armorMod, "-"); } }

	public override void Activate()
	{
		// History is cleared on every activation, so earlier keys never carry over.
		InitHistory();
		base.Activate();
	}

	public override void OnTakeDamageEnter(AttackInfo givenAtkInfo, Entity givenEnt)
	{
		if(givenAtkInfo == null || givenAtkInfo.isStatusEffect || givenAtkInfo.damage <= 0) { return; }
		modApplied = CheckHistory(givenAtkInfo.attackInfoKey);
		if(modApplied) { parentEntity.health.armorStat.AddMod(armorMod); }
	}

	public override void OnTakeDamageActual(AttackInfo givenAtkInfo, Entity givenEnt)
	{
		if(modApplied) { parentEntity.health.armorStat.RemoveMod(armorMod); }
	}

	private void InitHistory()
	{
		atkIndex = 0;
		for(int i = 0; i < atkIndexMax; i++) { atkHistory[i] = string.Empty; }
	}

	private bool CheckHistory(string givenKey)
	{
		for(int i = 0; i < atkIndexMax; i++)
		{
			if(atkHistory[i] == givenKey) { return true; }
		}
		// A new key overwrites the oldest slot. For example, after keys A, B, C the index wraps to
		// 0 and D replaces A. Matched keys are not re-recorded.
		atkHistory[atkIndex] = givenKey;
		atkIndex = (atkIndex + 1) % atkIndexMax;
		return false;
	}
}
