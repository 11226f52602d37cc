using UnityEngine;
using UnityEngine.UI;

// keeps track of the skillState it represents
public class SkillEntryUI : MonoBehaviour {
	public Player.SkillState skill;
	public bool wasPressed;

	public void SkillSelected () {
		wasPressed = true;
	}
}
