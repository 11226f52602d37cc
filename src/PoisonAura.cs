/*
 * Offensive item in the aura group. Activate does nothing if an item of that group already exists
 * or if no player parent can be set. Otherwise it creates a PoisonField as a child of the player
 * at the player's position and initializes it with the player's skill category. Deactivate
 * destroys that field.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
public class PoisonAura : Item
{
	public PoisonAura ()
	{
		ID = staticID;
		category = Category.Offense;
		parentGroupID = AuraGroupItem.staticID;
	}
	public static string staticID = "PoisonAura";
	PoisonField currentPF;
	public override void Activate ()
	{
		if(GroupItemCreated(AuraGroupItem.staticID)) return;
		if(!SetParentAsPlayer()) return;
		currentPF = Globals.ChaosInst<PoisonField>(PoisonField.Prefab, parentPlayer.transform, parentPlayer.transform.position);
		currentPF.Initialize(parentPlayer, parentPlayer.skillCategory, staticID);
	}
	public override void Deactivate()
	{
		// currentPF is cleared after the destroy, so a second Deactivate does nothing.
		if(currentPF != null && currentPF.gameObject != null)
		{
			Object.Destroy(currentPF.gameObject);
			currentPF = null;
		}
	}
}
