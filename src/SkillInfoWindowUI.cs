/*
 * Fills the info panel for one skill: icon, name, ownership or level, next-level cost and
 * description. The child components are looked up on every call, so it can run on the first frame
 * the panel is enabled.
 */
using UnityEngine;
using UnityEngine.UI;

public class SkillInfoWindowUI : MonoBehaviour {
	public bool hasFocus;
	public string selectedOption;

	Image skillIcon;
	Text skillName;
	Text skillLevel;
	Text skillDescription;
	Text goldCost;


	public void LoadInfo (Player.SkillState selectedSkill) {
		skillIcon = transform.Find ("Icon").GetComponent<Image> ();
		skillName = transform.Find ("Name").GetComponent<Text> ();
		skillLevel = transform.Find ("Level").GetComponent<Text> ();
		skillDescription = transform.Find ("InfoText").GetComponent<Text> ();
		goldCost = transform.Find ("Cost").GetComponent<Text> ();

		skillIcon.sprite = IconManager.GetSkillIcon (selectedSkill.skillID);
		skillName.text = TextManager.GetSkillName (selectedSkill.skillID);
		// Level 0 shows "Not Owned"; level 3 shows "Level 3".
		if (selectedSkill.currentLevel < 1) {
			skillLevel.text = "Not Owned";
		} else {
			skillLevel.text = "Level " + selectedSkill.currentLevel.ToString ();
		}
		// Shows the next level's cost, e.g. the level 1 cost for an unowned skill.
		if (selectedSkill.currentLevel != SkillStats.maxSkillLevel) {
			goldCost.text = selectedSkill.skillData.GetValue<int>("goldCost", selectedSkill.currentLevel + 1).ToString ();
		} else {
			goldCost.text = "MAX";
		}
		// The last argument is true only for Chaos element skills.
		skillDescription.text = TextManager.GetSkillDescription (selectedSkill.skillID, false,
			ElementType.Chaos == selectedSkill.element);
	}
}
