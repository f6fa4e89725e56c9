/*
 * Tests that drive the menu scenes as a player would, using the helpers of Play: load a scene, run
 * frames, click what the screen lists, then check the loaded scene name, the screen lines and the
 * saved prefs. Restart quits and resets the world but keeps the prefs, so tests can count game
 * starts and check that choices persist. Clicks counts the menu click sounds played so far, which
 * lets a test tie sounds to buttons.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class MenuTests : Play
{
	/// <summary>Quits as the program does, saving the prefs, and starts again at the menu.</summary>
	void Restart()
	{
		// Quit comes before Reset so the prefs are written while the old world still exists.
		// Clearing Language.init, as Play's constructor does, makes the next load read the
		// language again.
		Application.Quit();
		Engine.Reset();
		Language.init = false;
		Load("Menu", 0.5f);
	}

	static int Clicks()
	{
		// The count covers every menuClick one-shot played on the SoundMan's AudioSource since the
		// test began, so it only grows.
		return ((AudioSource)SoundMan.soundMan.GetComponent(typeof(AudioSource))).oneShots.Count(c => c.name == "menuClick");
	}

	[Fact]
	public void SplashFadesAndOpensTheMenu()
	{
		Load("Splash", 1);
		// The texture is 400 by 250 at (200, 125), which centres it on the 800 by 500 screen: 200
		// + 400/2 = 400 and 125 + 250/2 = 250.
		Assert.Contains("texture splashScreen 200 125 400 250", Engine.screen);
		Engine.Run(0.9f);
		// At 0.9 s the splash is half faded. Another 0.15 s, 1.05 s in all, is enough for the Menu
		// to load.
		Assert.Contains(Engine.screen, l => l.StartsWith("texture splashScreen") && l.Contains(" a=0.5"));
		Engine.Run(0.15f);
		Assert.Equal("Menu", Application.loadedLevelName);
	}

	[Fact]
	public void MenuButtonsOpenTheirScreensAndTheExitDialogAsks()
	{
		// Marks the rate-us question as answered, so its dialog cannot cover the buttons this test
		// clicks.
		PlayerPrefs.SetInt("noMoreRateUs", 1);
		// Each pair is a menu button and the scene it should open. The menu is loaded again each
		// round because every click leaves it.
		foreach (string[] pair in new[] { new[] { "playButton", "menuLevel" }, new[] { "helpButton", "menuOnline" }, new[] { "optionButton", "options" }, new[] { "creditsButton", "credits" } })
		{
			Load("Menu", 0.5f);
			Click(pair[0]);
			Engine.Run(0.1f);
			Assert.Equal(pair[1], Application.loadedLevelName);
		}
		Load("Menu", 0.5f);
		Click("exitButton");
		Assert.True(Shows("\"Are you sure you want to exit?\""));
		// No closes the dialog, so its buttons leave the screen.
		Click("menuExitNo");
		Assert.False(Shows("menuExitNo"));
		// Escape opens the same dialog again, since Yes is clicked next without pressing the exit
		// button.
		Engine.Key("escape");
		Engine.Run(0.1f);
		Click("menuExitYes");
		// Engine.quit records that the game asked to quit.
		Assert.True(Engine.quit);
	}

	[Fact]
	public void RateUsShowsOnEveryThirdStartUntilAnswered()
	{
		// Trace of starts: this load is start 1 and the first Restart is start 2, with no dialog.
		// Start 3 shows it and gets Later. Starts 4 and 5 pass, start 6 shows it and gets No.
		// Starts 7 to 9 show nothing because the question was answered.
		Load("Menu", 0.5f);
		Restart();
		Assert.False(Shows("\"Later\""));
		Restart();
		Click("Later");
		Assert.False(Shows("\"Later\""));
		Assert.Equal("Menu", Application.loadedLevelName);
		Restart();
		Restart();
		Restart();
		Click("No");
		Assert.Equal("Menu", Application.loadedLevelName);
		for (int i = 0; i < 3; i++)
			Restart();
		Assert.False(Shows("\"Later\""));
	}

	[Fact]
	public void OptionsToggleAudioAndLanguageAndKeepThem()
	{
		Load("options");
		// nextLanguage gives the language a click on the language button switches to: Italian
		// while English is set.
		Assert.Equal(SystemLanguage.Italian, Language.nextLanguage());
		Click("ON");
		Assert.True(Shows("\"OFF\""));
		// One click on ON both mutes the listener and relabels the button OFF.
		Assert.Equal(0, AudioListener.volume);
		Click("English");
		Assert.True(Shows("\"Italiano\""));
		Assert.True(Shows("\"Opzioni\""));
		// After a restart, both the muted audio and Italian must come back from the saved prefs.
		Restart();
		Load("options");
		Assert.True(Shows("\"OFF\""));
		Assert.True(Shows("\"Italiano\""));
		Assert.Equal(SystemLanguage.English, Language.nextLanguage());
		Click("Italiano");
		Assert.True(Shows("\"English\""));
		Assert.True(Shows("\"Options\""));
		Engine.Key("escape");
		Engine.Run(0.1f);
		Assert.Equal("Menu", Application.loadedLevelName);
	}

	[Fact]
	public void CreditsOpenTheSiteAndHelpShowsItsText()
	{
		Load("credits");
		Assert.True(Shows("\"Credits\""));
		Click("www.studio.example");
		// Opening the site is only recorded in Engine.log, so the test never leaves the game.
		Assert.Contains("OpenURL http://www.studio.example", Engine.log);
		Click("backButton");
		Assert.Equal("Menu", Application.loadedLevelName);
		Load("help");
		Assert.True(Shows("\"Help\""));
		Click("backButton");
		Assert.Equal("Menu", Application.loadedLevelName);
	}

	[Fact]
	public void MenuLevelOpensOnlyTheFirstLevelAndSlidesBetweenStages()
	{
		Load("menuLevel", 0.5f);
		Assert.True(Shows("label 325 57 150 38 \"The Cellar\""));
		Assert.Contains("button 215 190 90 80 \"1\"", Engine.screen);
		// Counts lock textures whose x, the third field, lies within the 800-wide screen. Four
		// locks on the first stage means only the first level there is open.
		Assert.Equal(4, Engine.screen.Count(l => l.StartsWith("texture lock") && float.Parse(l.Split(' ')[2]) is >= 0 and < 800));
		// Three right-arrow clicks step through stages 2, 3 and 4, with 0.5 s for each slide. At
		// stage 4 the right arrow is gone.
		for (int stage = 2; stage <= 4; stage++)
		{
			Click("rightArrowMenu");
			Engine.Run(0.5f);
			Assert.Equal(stage, Levels.currentStage);
		}
		Assert.True(Shows("label 325 57 150 38 \"The Storm\""));
		Assert.False(Shows("rightArrowMenu"));
		Click("leftArrowMenu");
		Engine.Run(0.5f);
		Assert.True(Shows("label 325 57 150 38 \"The Tower\""));
		Click("backButton");
		Assert.Equal("Menu", Application.loadedLevelName);
	}

	[Fact]
	public void OnAHandheldASwipeSlidesTheLevelSelect()
	{
		// On a handheld the arrows are hidden. A drag 250 px to the left, from x 650 to 400, must
		// slide to stage 2 instead.
		Engine.device = DeviceType.Handheld;
		Load("menuLevel", 0.5f);
		Assert.False(Shows("rightArrowMenu"));
		Engine.Down(650, 120);
		Engine.Move(550, 120);
		Engine.Move(400, 120);
		Engine.Up(400, 120);
		Engine.Run(0.5f);
		Assert.Equal(2, Levels.currentStage);
		Assert.True(Shows("label 325 57 150 38 \"The Workshop\""));
	}

	[Fact]
	public void OneGlobalSoundManAndMusicStayAndEveryButtonClicks()
	{
		Load("Menu", 0.5f);
		// Kept so the test can check that the same Global object survives three scene changes, not
		// a fresh copy.
		GameObject global = GameObject.FindWithTag("Global");
		Click("optionButton");
		Engine.Run(0.1f);
		Click("backButton");
		Engine.Run(0.5f);
		Click("creditsButton");
		Engine.Run(0.1f);
		Assert.Single(GameObject.FindGameObjectsWithTag("Global"));
		Assert.Single(GameObject.FindGameObjectsWithTag("Music"));
		Assert.Single(Object.FindObjectsOfType(typeof(SoundMan)));
		Assert.Same(global, GameObject.FindWithTag("Global"));
		// Three clicks: options, back and credits.
		Assert.Equal(3, Clicks());
	}

	[Fact]
	public void LanguageLooksUpSceneThenLevelThenKey()
	{
		Load("credits");
		// title is found in the credits scene's texts. tutorial1 is found only once a level name
		// is set. An unknown key comes back as itself from localizedText but as "" from the global
		// and message lookups.
		Assert.Equal("Credits", Language.localizedText("title"));
		Levels.currentLevelName = "1x1";
		Assert.NotEqual("tutorial1", Language.localizedText("tutorial1"));
		Assert.Equal("nokey", Language.localizedText("nokey"));
		Assert.Equal("", Language.localizedGlobalText("nokey"));
		Assert.Equal("", Language.localizedMsgText("NoLevels", "nothing"));
		Assert.NotEqual("", Language.localizedMsgText("NoLevels", "title"));
		Assert.True(Language.languagePresent("Italian"));
		Assert.False(Language.languagePresent("German"));
	}

	[Fact]
	public void UnknownSavedLanguageFallsBackToEnglish()
	{
		// German is not among the languages present (see LanguageLooksUpSceneThenLevelThenKey), so
		// the saved value must give way to English.
		PlayerPrefs.SetInt("language", (int)SystemLanguage.German);
		Load("options");
		Assert.Equal(SystemLanguage.English, Global.global.language);
		Assert.True(Shows("\"English\""));
	}

	[Fact]
	public void TimeAndScreenPointsConvert()
	{
		// 75.5 s is 1 min, 15 s and 500 ms. Negative times show as zero.
		Assert.Equal("01:15:500", MyUtils.TimeToString(75.5f));
		Assert.Equal("00:00:000", MyUtils.TimeToString(-3));
		// Against the 800 by 500 layout, scale is min(1600/800, 800/500) = 1.6. The scaled width
		// is 1280, leaving (1600 − 1280)/2 = 160 px on each side, which matches the asserted
		// matrix.
		Screen.width = 1600;
		Screen.height = 800;
		try
		{
			Assert.Equal(new Vector2(400, 400), MyUtils.ResizePoint(new Vector2(800, 160)));
			Assert.Equal(100, MyUtils.b);
			MyUtils.Resize();
			Assert.Equal(new Vector3(160, 0, 0), GUI.matrix.translation);
			Assert.Equal(new Vector3(1.6f, 1.6f, 1), GUI.matrix.scale);
		}
		finally
		{
			// Puts back the 800 by 500 screen the other tests lay out against, even if an assert
			// failed.
			Screen.width = 800;
			Screen.height = 500;
		}
	}
}
