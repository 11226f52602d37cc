using UnityEngine;
using UnityEngine.UI;
using Xunit;

// Texts in the chosen language (and the options' language row), from the booted game and the shipped data.
// It switches the booted game's language, so it runs with the booted tests.
[Collection("TextTests (Boot)")]
public class TextTests
{
	static void ChooseNextLanguage(int steps)
	{
		TitleScreen old = Booted.Title();
		Booted.OpenMenuAt(3);
		Booted.Press(KeyCode.Return);
		for (int i = 0; i < 13; i++) Booted.Press(KeyCode.S, 1); // down to the language row
		for (int i = 0; i < System.Math.Abs(steps); i++) Booted.Press(steps > 0 ? KeyCode.D : KeyCode.A, 1);
		Booted.Press(KeyCode.Return, 3);
		Booted.Press(KeyCode.S, 3); // the confirm window: down to Confirm
		Booted.Press(KeyCode.Return, 3);
		Assert.True(Booted.RunUntilNewTitle(old), "title never reloaded");
		EngineHost.RunFrames(5);
	}

	[Fact]
	public void ChoosingSpanishRelabelsTitleNamesAndDialogs_MissingKeysMarked()
	{
		Booted.Title();
		Assert.Equal(ChaosLang.English, TextManager.currentLanguage);
		int size = Object.FindObjectOfType<TitleScreen>().transform.Find("TitleMenu/Options").GetComponent<Text>().fontSize;
		try
		{
			ChooseNextLanguage(1);
			Assert.Equal(ChaosLang.Spanish, TextManager.currentLanguage);
			Assert.Equal(ChaosLang.Spanish, GameDataManager.gameSettings.chaosLang);
			Text options = Object.FindObjectOfType<TitleScreen>().transform.Find("TitleMenu/Options").GetComponent<Text>();
			Assert.Equal("Opciones", options.text);
			Assert.Equal((int)(size * 0.7f), options.fontSize);
			Assert.Equal("Bola de fuego", TextManager.GetSkillName("ShootFireball"));
			Assert.Equal("Daño +", TextManager.GetItemName("DamageUp"));
			Assert.True(GameUI.dialogManager.DisplayDialog("Jeweler-Hub", 0, string.Empty, string.Empty, string.Empty, true));
			Assert.Equal("Hola.", GameUI.dialogManager.transform.Find("DialogBox/MessageText").GetComponent<Text>().text);
			GameUI.dialogManager.Deactivate(true);

			// Missing keys: marked in lookups, blank on a registered label.
			Assert.Equal("nope: ID Not Found", TextManager.GetUIText("nope"));
			Assert.Equal("nope: ID Not Found", TextManager.GetItemName("nope"));
			TextManager.AddUIRef("nope", options);
			Assert.Equal(string.Empty, options.text);
		}
		finally
		{
			ChooseNextLanguage(-1);
		}
		Assert.Equal(ChaosLang.English, TextManager.currentLanguage);
		Assert.Equal("Options", Object.FindObjectOfType<TitleScreen>().transform.Find("TitleMenu/Options").GetComponent<Text>().text);
	}
}
