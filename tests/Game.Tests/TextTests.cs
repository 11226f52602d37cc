using UnityEngine;
using UnityEngine.UI;
using Xunit;

// Job 21: texts in the chosen language, with the missing-key rules.
public class TextTests
{
	public TextTests() { TestEnv.Fresh(); }

	static string Ui(string id, string text) { return "{\"uiTexts\":[{\"uiTextID\":\"" + id + "\",\"displayText\":\"" + text + "\"}]}"; }

	[Fact]
	public void Job21_LanguageSwitchRelabelsRegisteredTexts_MissingKeysMarked()
	{
		using (TestEnv.OwnData data = new TestEnv.OwnData())
		{
			foreach (string lang in new[] { "eng", "deu" })
			{
				bool de = lang == "deu";
				data.Add("Assets/Data/UI/UITexts_" + lang + ".json", Ui("titleScreen-options", de ? "Optionen" : "Options"))
					.Add("Assets/Data/UI/SkillsInfo_" + lang + ".json", "{\"skillInfos\":[{\"skillID\":\"Fireball\",\"displayName\":\"" + (de ? "Feuerball" : "Fireball") + "\",\"description\":\"d\",\"empowered\":\"\"}]}")
					.Add("Assets/Data/UI/ItemsInfo_" + lang + ".json", "{\"itemInfos\":[{\"itemID\":\"ArmorUp\",\"displayName\":\"Armour\",\"description\":\"+armour\"}]}")
					.Add("Assets/Data/UI/OutfitsInfo_" + lang + ".json", Ui("Hope", "Hope"));
			}
			TextManager.SetLanguage(ChaosLang.English);
			Text label = new GameObject("Label").AddComponent<Text>();
			label.fontSize = 20;
			TextManager.AddUIRef("titleScreen-options", label);
			Assert.Equal("Options", label.text);

			TextManager.SetLanguage(ChaosLang.German);
			Assert.Equal("Optionen", label.text);
			Assert.Equal((int)(20 * 0.7f), label.fontSize);
			Assert.Equal("Feuerball", TextManager.GetSkillName("Fireball"));

			// Missing keys: marked in lookups, blank on a registered label.
			Assert.Equal("nope: ID Not Found", TextManager.GetUIText("nope"));
			Assert.Equal("nope: ID Not Found", TextManager.GetItemName("nope"));
			TextManager.AddUIRef("nope", label);
			Assert.Equal(string.Empty, label.text);
			Assert.Equal("+armour", TextManager.GetItemDescription("ArmorUp"));
			TextManager.SetLanguage(ChaosLang.English);
		}
	}
}
