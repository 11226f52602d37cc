/// <summary>
/// Raises the parent entity's move speed by a multiplicative 0.15 through one stat mod. The mod is
/// added on activate and removed on deactivate, and nothing happens when there is no parent entity.
/// </summary>
public class MoveSpeedUp : Item{
	public static string staticID = "MoveSpeedUp";

	private NumVarStatMod speedMod;
	
	protected override string ExtraInfo{
		get{
			return PercentToStr(speedMod, "+");
		}
	}
	
	public MoveSpeedUp(){
		ID = staticID;
		category = Category.Defense;
		
		speedMod = new NumVarStatMod(ID, 0.15f, 10, VarStatModType.Multiplicative);
	}
	
	public override void Activate(){
		SetModStatus(true);
	}
	public override void Deactivate(){
		SetModStatus(false);
	}
	
	private void SetModStatus(bool givenStatus){
		if(parentEntity != null){
			parentEntity.movement.moveSpeedStat.Modify(speedMod, givenStatus);
		}
	}
}
