/*
 * Plays turn-based challenges between two players in one process. Each test signs alice or bob in
 * by setting GAME_PLAYER and GAME_OPPONENT and calling MyGPG's Login. Both players share one
 * GameServer on a free port and the matches folder named by GAME_MATCHES. Challenge records
 * alice's game through newGame.php and sends it from a Level end board; BobOpensTheMatch and
 * BobBeatsAlice build on it. Inbox reads a match back through the Play Games API, and Result reads
 * a match file.
 */
using System;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using GooglePlayGames;
using GooglePlayGames.BasicApi.Multiplayer;
using UnityEngine;
using Xunit;

/// <summary>
/// Challenges between alice and bob: two sign-ins in one run, sharing one server stand-in (with one
/// level, "Walk") and one matches folder.
/// </summary>
public class ChallengeTests : Play
{
	/// <summary>
	/// Field initializers run before the constructor body, so this holds the URL from before the
	/// constructor replaces it, and Dispose restores it.
	/// </summary>
	readonly string oldUrl = Global.serverUrl;
	readonly Server.GameServer server;
	readonly string matches;
	readonly int levelId;

	public ChallengeTests()
	{
		server = new Server.GameServer(Path.Combine(data, "server"));
		server.Start(OnlineTests.FreePort());
		Global.serverUrl = server.Url;
		matches = Path.Combine(data, "matches");
		Environment.SetEnvironmentVariable("GAME_MATCHES", matches);
		// The upload reply is split on ';' and its first field parsed as the level id; int.Parse
		// throws FormatException if that field is not a number.
		levelId = int.Parse(OnlineTests.Upload(server.Url, "Walk", "to the door", "carol", OnlineTests.RoomXml).Split(';')[0]);
		PlayerPrefs.SetInt("noMoreRateUs", 1);
		// gameid is static and would otherwise carry a game over from an earlier test.
		Levels.gameid = 0;
	}

	public override void Dispose()
	{
		server.Stop();
		Global.serverUrl = oldUrl;
		base.Dispose();
	}

	static Level Lvl { get { return OnlineTests.Lvl; } }

	/// <summary>Signs the player in, on the scene loaded first.</summary>
	void SignIn(string scene, string player, string opponent)
	{
		// The scene is loaded before the player variables are set; Login is called after them,
		// followed by one frame.
		Load(scene);
		Environment.SetEnvironmentVariable("GAME_PLAYER", player);
		Environment.SetEnvironmentVariable("GAME_OPPONENT", opponent);
		((MyGPG)Global.global.GetComponent(typeof(MyGPG))).Login();
		Engine.Frame();
	}

	/// <summary>Alice's time on the level, kept by the server as a game, and her challenge to bob from a level's end board.</summary>
	int Challenge(float time)
	{
		SignIn("menuOnline", "alice", "bob");
		WWWForm form = new WWWForm();
		form.AddField("userid", "alice");
		form.AddField("levelid", levelId);
		form.AddField("time", time.ToString());
		form.AddField("game", 0);
		// The reply to newGame.php is parsed as the new game's id into Levels.gameid, which
		// Challenge returns after ChallengeFriend.
		Levels.gameid = int.Parse(new WWW(server.Url + "newGame.php", form).text);
		Levels.currentLevelName = "1x1";
		Load("Level");
		Lvl.ChallengeFriend();
		return Levels.gameid;
	}

	/// <summary>Bob opens the match from menuOnline's third button.</summary>
	void BobOpensTheMatch()
	{
		SignIn("menuOnline", "bob", "alice");
		Click("matchButton");
		Engine.Run(0.2f);
		Assert.Equal("matchMenu", Application.loadedLevelName);
	}

	/// <summary>Alice challenged with 30 s; bob's level ends at once, so he wins, and he leaves through the end board.</summary>
	void BobBeatsAlice()
	{
		Challenge(30);
		BobOpensTheMatch();
		Click("continueButton");
		Engine.Run(0.2f);
		// EndLevel(true) runs right after the level loads, so bob's time is a fraction of a second
		// against alice's 30 s.
		Lvl.StartCoroutine(Lvl.EndLevel(true));
		Engine.Run(2.1f);
		Click("exitButton");
		Engine.Run(0.2f);
	}

	TurnBasedMatch Inbox()
	{
		TurnBasedMatch got = null;
		// got is set only in the callback, so the match is returned only if AcceptFromInbox calls
		// back before it returns; otherwise Inbox returns null.
		PlayGamesPlatform.Instance.TurnBased.AcceptFromInbox((ok, m) => got = m);
		return got;
	}

	string Result(string player)
	{
		// Single requires exactly one file in the matches folder and exactly one participant with
		// that name, and throws otherwise.
		return XElement.Load(Directory.GetFiles(matches).Single()).Elements("participant").Single(p => (string)p.Attribute("name") == player).Attribute("result").Value;
	}

	[Fact]
	public void AliceFinishesAWebLevelAndChallengesBobWithHerGame()
	{
		SignIn("menuOnline", "alice", "bob");
		Load("onlineLevelMenu");
		Click("continueButton");
		OnlineTests.PlayToTheDoor();
		Click("matchButton");
		int game = Levels.gameid;
		// After PlayToTheDoor and the end board's match button, Levels.gameid holds alice's new
		// game.
		Assert.True(game > 0);
		SignIn("Menu", "bob", "alice");
		Assert.True(MyGPG.matchWaiting);
		TurnBasedMatch match = Inbox();
		// The match data begins with that game id as a four-byte int, and the participants are
		// listed alice first.
		Assert.Equal(game, BitConverter.ToInt32(match.Data, 0));
		Assert.Equal(new[] { "alice", "bob" }, match.Participants.Select(p => p.DisplayName));
	}

	[Fact]
	public void BobOpensTheMatchPlaysHerCountdownAndRunsOutOfTime()
	{
		Challenge(2.5f);
		SignIn("Menu", "bob", "alice");
		Assert.True(Shows("texture matchButton 375 450 50 50"));
		Engine.Click(400, 475);
		Engine.Run(0.2f);
		// The match screen shows the level, its author and alice's 2.5 s written as 00:02:500.
		Assert.True(Shows("label 325 57 150 38 \"Walk\"") && Shows("\"by carol\"") && Shows("\"alice 00:02:500\""));
		Assert.False(Shows("texture matchButton"));
		Click("continueButton");
		Engine.Run(1.5f);
		Assert.True(Lvl.started && Levels.match);
		int on = 0, off = 0;
		GlitchEffect glitch = (GlitchEffect)Camera.main.GetComponent(typeof(GlitchEffect));
		// For up to 300 frames the glitch effect is counted as on or off. It must be on for some
		// frames and off for more, and with only 2.5 s bob's run fails.
		for (int i = 0; i < 300 && !Lvl.isEndLevel; i++)
		{
			Engine.Frame();
			if (glitch.enabled) on++; else off++;
		}
		Assert.True(on > 0 && off > on);
		Assert.False(Lvl.isSuccess);
		Engine.Run(2.1f);
		Assert.True(Shows("\"Level failed\"") && Shows("\"Opponent's time\""));
		Click("exitButton");
		Engine.Run(0.2f);
		Assert.Equal("matchMenu", Application.loadedLevelName);
		Assert.False(Levels.match);
	}

	[Fact]
	public void BobBeatsHerTimeAndTheMatchEndsWithBothGames()
	{
		int alice = Challenge(30);
		BobOpensTheMatch();
		Click("continueButton");
		OnlineTests.PlayToTheDoor();
		Assert.True(Shows("\"Level complete!\"") && Shows("\"Opponent's time\"") && Shows("\"00:30:000\""));
		Click("exitButton");
		Assert.Equal("matchMenu", Application.loadedLevelName);
		Engine.Run(0.2f);
		// After exit the match screen passes on to Menu with both match flags cleared and bob's
		// win in the match file.
		Assert.Equal("Menu", Application.loadedLevelName);
		Assert.False(Levels.match || Levels.matchWon);
		Assert.Equal("Win", Result("bob"));
		Assert.Equal("Loss", Result("alice"));
		SignIn("Menu", "alice", "bob");
		TurnBasedMatch match = Inbox();
		Assert.Equal(TurnBasedMatch.MatchStatus.Complete, match.Status);
		// The finished match holds two ints: alice's game at offset 0 and bob's at offset 4.
		Assert.Equal(new[] { alice, Levels.gameid }, new[] { BitConverter.ToInt32(match.Data, 0), BitConverter.ToInt32(match.Data, 4) });
	}

	[Fact]
	public void AliceSeesTheCompleteMatchWithBothTimesAndNoPlay()
	{
		BobBeatsAlice();
		SignIn("menuOnline", "alice", "bob");
		Click("matchButton");
		Engine.Run(0.2f);
		Assert.True(Shows("\"Walk\"") && Shows("\"alice 00:30:000\"") && Shows("label 360 195 200 25 \"bob 00:00:"));
		// Alice sees both times but no continue button, and a click leaves her on the match
		// screen.
		Assert.False(Shows("continueButton"));
		Engine.Click(220, 250);
		Assert.Equal("matchMenu", Application.loadedLevelName);
		Click("backButton");
		Engine.Run(0.1f);
		Assert.Equal("Menu", Application.loadedLevelName);
	}

	[Fact]
	public void TheFasterTimeWinsForBothPlayers()
	{
		BobBeatsAlice();
		SignIn("menuOnline", "alice", "bob");
		Click("matchButton");
		Engine.Run(0.2f);
		Assert.True(Shows("\"You lost\""));
		// The same complete match, seen by bob.
		SignIn("Menu", "bob", "alice");
		Load("matchMenu", 0.2f);
		Assert.True(Shows("\"You won!\""));
	}

	[Fact]
	public void BobResignsAnOpenMatchAsHisLoss()
	{
		Challenge(30);
		BobOpensTheMatch();
		Click("backButton");
		Assert.True(Shows("\"Do you want to resign?\""));
		Engine.Click(350, 306);
		// After the click the resign text is gone. Escape then brings the exit question, whose yes
		// returns to Menu and records bob's loss.
		Assert.False(Shows("resign"));
		Engine.Key("escape");
		Engine.Frame();
		Click("menuExitYes");
		Engine.Run(0.1f);
		Assert.Equal("Menu", Application.loadedLevelName);
		Assert.Equal("Loss", Result("bob"));
		Assert.Equal("Win", Result("alice"));
	}

	[Fact]
	public void WithoutSignInOrConnectionTheMatchScreenGoesBackToTheMenu()
	{
		Challenge(30);
		// A server that answers Hi.html but fails the game's request.
		System.Net.HttpListener hi = new System.Net.HttpListener();
		hi.Prefixes.Add(Global.serverUrl = "http://127.0.0.1:" + OnlineTests.FreePort() + "/");
		hi.Start();
		// Answers 200 only for paths ending in Hi.html and 500 for all others. After hi.Stop,
		// GetContext throws and the loop ends with it.
		System.Threading.Tasks.Task.Run(() => { while (true) { System.Net.HttpListenerContext c = hi.GetContext(); c.Response.StatusCode = c.Request.Url.AbsolutePath.EndsWith("Hi.html") ? 200 : 500; c.Response.Close(); } });
		BobOpensTheMatch();
		hi.Stop();
		Global.serverUrl = server.Url;
		// Hi.html succeeding while the game's request fails gives "No connection".
		Assert.True(Shows("\"No connection\""));
		Click("okButton");
		Engine.Run(0.1f);
		Assert.Equal("Menu", Application.loadedLevelName);
		// With GAME_PLAYER cleared the match screen says "Not signed in". With it restored and the
		// server stopped, it says "No connection" again, and each OK leads back to Menu.
		Environment.SetEnvironmentVariable("GAME_PLAYER", null);
		Load("matchMenu");
		Assert.True(Shows("\"Not signed in\""));
		Click("okButton");
		Engine.Run(0.1f);
		Assert.Equal("Menu", Application.loadedLevelName);
		Environment.SetEnvironmentVariable("GAME_PLAYER", "bob");
		server.Stop();
		Load("matchMenu");
		Assert.True(Shows("\"No connection\""));
		Click("okButton");
		Engine.Run(0.1f);
		Assert.Equal("Menu", Application.loadedLevelName);
		Assert.Empty(Engine.errors);
	}
}
