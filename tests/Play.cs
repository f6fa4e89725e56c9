using System;
using System.Globalization;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Each test starts the game's world afresh, with its own data folder, and drives it as a player
/// would: scenes, frames, clicks on what the screen shows, keys.
/// </summary>
public abstract class Play : IDisposable
{
	static bool registered;
	protected readonly string data = Path.Combine(Path.GetTempPath(), "game-test-" + Guid.NewGuid().ToString("N"));

	protected Play()
	{
		CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
		if (!registered)
		{
			Scenes.Register();
			registered = true;
		}
		Engine.Reset();
		Engine.dataPath = data;
		Language.init = false;
		Level.numberofgames = 0;
		Levels.currentStage = 1;
		Levels.currentLevel = 1;
		Levels.currentLevelName = string.Empty;
		Levels.isUserLevel = Levels.fromTheWeb = Levels.match = Levels.matchWon = Levels.stageChange = false;
		Levels.backScene = "menuLevel";
		MyGPG.ok = MyGPG.matchWaiting = false;
		GooglePlayGames.PlayGamesPlatform.Instance.SignOut();
		UnityEngine.Advertisements.Advertisement.shown = 0;
		UnityEngine.Analytics.Analytics.events.Clear();
		foreach (string v in new[] { "GAME_PLAYER", "GAME_OPPONENT", "GAME_MATCHES" })
			Environment.SetEnvironmentVariable(v, null);
	}

	public virtual void Dispose()
	{
		Engine.Reset();
		if (Directory.Exists(data))
			Directory.Delete(data, true);
	}

	/// <summary>Loads a scene and runs frames until its scripts have started.</summary>
	protected void Load(string scene, float seconds = 0.1f)
	{
		Engine.LoadScene(scene);
		Engine.Run(seconds);
	}

	protected static bool Shows(string text)
	{
		return Engine.screen.Any(l => l.Contains(text));
	}

	/// <summary>Clicks the middle of the first thing on screen whose line holds the text (a texture name, a button's text or a texture button's name).</summary>
	protected static void Click(string text)
	{
		string line = Engine.screen.FirstOrDefault(l => l.StartsWith("texture " + text + " ") || l.StartsWith("button ") && (l.Contains("\"" + text + "\"") || l.Split(' ')[5] == text));
		Assert.True(line != null, "not on screen: " + text + "\n" + string.Join("\n", Engine.screen));
		string[] w = line.Split(' ');
		int at = w[0] == "texture" ? 2 : 1;
		float x = float.Parse(w[at], CultureInfo.InvariantCulture), y = float.Parse(w[at + 1], CultureInfo.InvariantCulture);
		float width = float.Parse(w[at + 2], CultureInfo.InvariantCulture), height = float.Parse(w[at + 3], CultureInfo.InvariantCulture);
		Engine.Click(x + width / 2, y + height / 2);
	}
}
