/*
 * Plays whole levels of the Level scene from a test. Each test picks a level by setting the static
 * Levels fields and loads the scene through Load. It then feeds keys, buttons and frames through
 * Engine and checks the player, the Level component, PlayerPrefs and the text lines in
 * Engine.screen. Start and StartUser differ only in where the level comes from: a campaign name
 * built from stage and level, or a Mine.xml file written under the data folder. HoldToEnd and
 * Punch wrap the two inputs most tests use to end or turn a level, and AssertFailed checks the
 * board a lost level shows.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// The campaign through the Level scene as Scenes builds it: levels are chosen as MenuLevel does and
/// played with the arrow keys, Jump, the overturn button and escape.
/// </summary>
public class CampaignTests : Play
{
	static Player Hero { get { return Player.player; } }
	/// <summary>
	/// Looked up on the main camera at each read, so after a scene load it returns the new scene's
	/// Level, not the one from before.
	/// </summary>
	static Level Lvl { get { return (Level)Camera.main.GetComponent(typeof(Level)); } }
	static Vector3 At { get { return Hero.transform.position; } }

	/// <summary>Chooses a campaign level as MenuLevel does and runs until the camera has reached the hero.</summary>
	void Start(int stage, int level)
	{
		// The name joins the two numbers with an x, so stage 1 level 2 gives "1x2"; PlayerPrefs
		// keys such as "1x1BestTime" start with this same string.
		Levels.currentStage = stage;
		Levels.currentLevel = level;
		Levels.currentLevelName = stage + "x" + level;
		// Lvl.started must already hold once 1.5 s have run, so every test that calls Start begins
		// with the level in play.
		Load("Level", 1.5f);
		Assert.True(Lvl.started);
	}

	/// <summary>Loads a level file written into the user levels folder.</summary>
	void StartUser(string elements)
	{
		// CreateDirectory does nothing when the folder exists, so a second StartUser in one test
		// only replaces Mine.xml.
		Directory.CreateDirectory(Path.Combine(data, "Levels"));
		File.WriteAllText(Path.Combine(data, "Levels", "Mine.xml"), "<level>" + elements + "</level>");
		// The flag and the name are set before Load, and the flag is not cleared here, so it stays
		// set for any later load in the same test.
		Levels.isUserLevel = true;
		Levels.currentLevelName = "Mine";
		Load("Level", 0.2f);
	}

	/// <summary>Holds a key until the level ends (or seconds pass), then lets the end board come up.</summary>
	static void HoldToEnd(string key, float seconds = 20)
	{
		Engine.Hold(key);
		// The loop stops at the first frame that sees isEndLevel, or after seconds*60 frames (1200
		// for the default 20), whichever comes first. The key is released either way, and 2.1 s
		// more run so the end board is up for the asserts.
		for (int i = 0; i < seconds * 60 && !Lvl.isEndLevel; i++)
			Engine.Frame();
		Engine.Release(key);
		Engine.Run(2.1f);
	}

	static void Punch(float seconds = 3.5f)
	{
		// Each press is followed by a wait, 3.5 s by default; callers pass a shorter wait to catch
		// the room mid turn.
		Engine.Button("Turn InsideOut");
		Engine.Run(seconds);
	}

	static T Piece<T>(string type) where T : Component
	{
		// First throws InvalidOperationException when no placed element has that type, so a test
		// fails here at once if its level lacks the piece.
		return (T)EditorElement.elements.Cast<GameObject>().First(g => ((EditorElement)g.GetComponent(typeof(EditorElement))).type == type).GetComponent(typeof(T));
	}

	static float Y(string texture)
	{
		// Reads the fourth space-separated token of the first screen line beginning "texture NAME
		// " and parses it with the invariant culture. For a line "texture hudUp 10 -100 ..." that
		// gives -100. First throws if no such line is on screen.
		return float.Parse(Engine.screen.First(l => l.StartsWith("texture " + texture + " ")).Split(' ')[3], System.Globalization.CultureInfo.InvariantCulture);
	}

	[Fact]
	public void Level1LoadsAndTheCameraTravelsFromTheDoorToTheHero()
	{
		// Clicking "1" switches the scene to Level with Global's loading flag still set, and a
		// single frame clears it and removes the LOADING text.
		Load("menuLevel");
		Click("1");
		Assert.Equal("Level", Application.loadedLevelName);
		Assert.True(Global.global.loading);
		Engine.Frame();
		Assert.False(Global.global.loading || Shows("LOADING"));
		Assert.Equal(new Vector3(4.5f, 0.1f, -10), Camera.main.transform.position);
		Assert.Equal(-100, Y("hudUp"));
		// After one second the camera x matches the hero's to one decimal place, and half a second
		// later the hudUp value has gone from -100 to 0.
		Engine.Run(1);
		Assert.True(Lvl.started);
		Assert.Equal(At.x, Camera.main.transform.position.x, 1);
		Engine.Run(0.5f);
		Assert.Equal(0, Y("hudUp"));
		// The label line is read, then compared after one more second; a change shows the timer is
		// counting.
		string timer = Engine.screen.First(l => l.StartsWith("label 49 38 "));
		Engine.Run(1);
		Assert.NotEqual(timer, Engine.screen.First(l => l.StartsWith("label 49 38 ")));
		Assert.Contains("Use the arrows", Piece<TextMesh>("Text").text);
	}

	[Fact]
	public void TheHeroWalksJumpsAndPunchesTheRoomInsideOut()
	{
		Start(1, 2);
		// 0.3 s of right brings the hero past x 3.7. 0.9 s after Jump he is above y 0.8, and
		// within another second he is back at y 0.
		Engine.Hold("right");
		Engine.Run(0.3f);
		Engine.Release("right");
		Assert.True(At.x > 3.7f);
		Engine.Button("Jump");
		Engine.Run(0.9f);
		Assert.True(At.y > 0.8f);
		Engine.Run(1);
		Assert.Equal(0, At.y, 1);
		Room room = (Room)GameObject.FindWithTag("Room").GetComponent(typeof(Room));
		// 0.8 s into the turn the room is overturning, the hero has a parent, and more than one
		// Block reports IsOverturning. Three seconds later the room is inside out, the hero has no
		// parent and his up vector has y -1.
		Punch(0.8f);
		Assert.True(room.isOverturning && Hero.transform.parent != null);
		Assert.True(room.GetComponentsInChildren(typeof(Block)).Cast<Block>().Count(b => b.IsOverturning()) > 1);
		Engine.Run(3);
		Assert.True(room.isInsideOut && !room.isOverturning && Hero.transform.parent == null);
		Assert.Equal(-1, Hero.transform.up.y, 3);
		HoldToEnd("left");
		Assert.True(Lvl.isSuccess);
	}

	[Fact]
	public void TheDoorEndsTheLevelAndAFasterRunIsANewRecord()
	{
		Start(1, 1);
		// The first run shows no New record, yet the stored best time is already over one second
		// and shown on the board. Time stays at scale 0 until a board button is used.
		Engine.Run(1);
		HoldToEnd("right");
		Assert.True(Shows("\"Level complete!\"") && Shows("\"Best time\"") && !Shows("New record"));
		float first = PlayerPrefs.GetFloat("1x1BestTime", 0);
		Assert.True(first > 1);
		Assert.True(Shows("\"" + MyUtils.TimeToString(first) + "\""));
		Assert.Equal(0, Time.timeScale);
		Click("exitButton");
		Engine.Run(0.1f);
		Assert.Equal("menuLevel", Application.loadedLevelName);
		// Back in the menu the level 2 button is shown, so finishing 1x1 unlocked it.
		Assert.True(Shows("\"2\""));
		Click("1");
		Engine.Run(1.5f);
		HoldToEnd("right");
		// The asserts expect the board to show the record alongside the earlier time, while the
		// stored best drops below it.
		Assert.True(Shows("\"New record!\""));
		Assert.True(Shows("\"" + MyUtils.TimeToString(first) + "\""));
		Assert.True(PlayerPrefs.GetFloat("1x1BestTime", 0) < first);
		// Retry reloads the same level name; continue moves on to 1x2 with time running again.
		Click("retryButton");
		Engine.Run(1.5f);
		Assert.Equal("1x1", Levels.currentLevelName);
		Assert.True(Lvl.started && !Lvl.isEndLevel);
		HoldToEnd("right");
		Click("continueButton");
		Engine.Run(1.5f);
		Assert.Equal("1x2", Levels.currentLevelName);
		Assert.True(Lvl.started && Time.timeScale == 1);
	}

	[Fact]
	public void PauseStopsTimeAndItsButtonsWork()
	{
		Start(1, 1);
		// With time scale 0 a held key does not move the hero. Continue hides the pause menu at
		// once, but time stays stopped and scale 1 returns only after a further second.
		Click("pauseButton");
		Assert.Equal(0, Time.timeScale);
		float x = At.x;
		Engine.Hold("right");
		Engine.Run(1);
		Engine.Release("right");
		Assert.Equal(x, At.x);
		Assert.True(Shows("\"Pause\"") && Y("pauseMenu") > -1);
		Click("continueButton");
		Assert.True(Y("pauseMenu") < 0 && Time.timeScale == 0);
		Engine.Run(1);
		Assert.Equal(1, Time.timeScale);
		Assert.False(Shows("pauseMenu"));
		// Escape leads to the same paused state as the pause button.
		Engine.Key("escape");
		Engine.Run(1);
		Assert.True(Lvl.isPaused && Time.timeScale == 0);
		Click("retryButton");
		Engine.Run(1.5f);
		Assert.True(Lvl.started && !Lvl.isPaused && Time.timeScale == 1);
		Engine.Key("escape");
		Engine.Run(1);
		Click("exitButton");
		Engine.Run(0.1f);
		Assert.Equal("menuLevel", Application.loadedLevelName);
	}

	void AssertFailed()
	{
		// A lost level ends with isSuccess false and a board offering retry and exit but no
		// continue.
		Assert.True(Lvl.isEndLevel && !Lvl.isSuccess);
		Assert.True(Shows("\"Level failed\"") && Shows("retryButton") && Shows("exitButton") && !Shows("continueButton"));
	}

	[Fact]
	public void SpikesTeslasAndLasersKill()
	{
		Start(1, 3);
		HoldToEnd("right");
		AssertFailed();
		Click("retryButton");
		Engine.Run(1.5f);
		Assert.False(Lvl.isEndLevel);
		Start(3, 2);
		HoldToEnd("right");
		AssertFailed();
		// In 3x2 the hero dies between x 6.5 and 7.5.
		Assert.True(At.x > 6.5f && At.x < 7.5f);
		Click("exitButton");
		Engine.Run(0.1f);
		Assert.Equal("menuLevel", Application.loadedLevelName);
		Start(3, 1);
		HoldToEnd("left");
		AssertFailed();
	}

	[Fact]
	public void ALaserOnAReceiverSwitchesItsTargetAndTheBridgeCarriesTheHero()
	{
		Start(2, 6);
		ActiveObject bridge = Piece<ActiveObject>("BridgeEmitter");
		// Each Punch flips the emitter: off, on, off, on. After three presses the bridge is on and
		// the hero can jump and cross.
		Assert.False(bridge.IsOn());
		Punch();
		Assert.True(bridge.IsOn());
		Punch();
		Assert.False(bridge.IsOn());
		Punch();
		Assert.True(bridge.IsOn());
		Engine.Button("Jump");
		Engine.Run(2);
		HoldToEnd("right");
		Assert.True(Lvl.isSuccess);
		Start(3, 1);
		ActiveObject tesla = Piece<ActiveObject>("Tesla");
		// The tesla in 3x1 starts on and flips the other way with each Punch.
		Assert.True(tesla.IsOn());
		Punch();
		Assert.False(tesla.IsOn());
		Punch();
		Assert.True(tesla.IsOn());
		// The moving room carries the laser off the receiver, and its beam then hits nothing.
		StartUser("<element id=\"1\" type=\"Room\" posX=\"3\" posY=\"2\" rot=\"(0.0, 0.0, 0.0)\" roomSpeed=\"0.02\" roomTargetX=\"20\" roomTargetY=\"2\" />"
			+ "<element id=\"2\" type=\"Laser\" posX=\"0.5\" posY=\"-0.12\" rot=\"(90.0, 0.0, 0.0)\" />"
			+ "<element id=\"5\" type=\"BridgeEmitter\" posX=\"30\" posY=\"-2.18\" rot=\"(270.0, 0.0, 0.0)\" defaultActive=\"\" />"
			+ "<element id=\"6\" type=\"LaserReceiver\" posX=\"0.5\" posY=\"-2.18\" rot=\"(270.0, 0.0, 0.0)\" inverse=\"\" rTarget=\"5\" />"
			+ "<element id=\"0\" type=\"Player\" posX=\"2.5\" posY=\"0.1\" rot=\"(0.0, 0.0, 0.0)\" />");
		// Element ids in the file become object names, so Find("5") gets the emitter. It is lit at
		// first and goes dark once the room, moving at speed 0.02, has carried the laser past x 1.
		ActiveObject lit = (ActiveObject)GameObject.Find("5").GetComponent(typeof(ActiveObject));
		Assert.True(lit.IsOn());
		Engine.Run(1.5f);
		Assert.True(GameObject.Find("2").transform.position.x > 1);
		Assert.False(lit.IsOn());
	}

	[Fact]
	public void TeleportersMovingRoomsAndZoom()
	{
		Start(2, 2);
		Engine.Hold("right");
		Engine.Run(0.5f);
		Engine.Release("right");
		// Walking into 2x2's teleporter sets noMove with the hero still below x 5, and two seconds
		// later he is past x 10.
		Assert.True(Hero.noMove && At.x < 5);
		Engine.Run(2);
		Assert.True(At.x > 10);
		Engine.Run(2);
		HoldToEnd("right");
		Assert.True(Lvl.isSuccess);
		// Only the name changes, so 2x3 loads with the stage and level numbers of 2x2 still set.
		Levels.currentLevelName = "2x3";
		Load("Level");
		Transform room = GameObject.FindWithTag("Room").transform;
		float roomX = room.position.x, x = At.x;
		Engine.Run(1);
		Assert.True(room.position.x > roomX + 1);
		// The room moves more than one unit in a second, and the hero moves by the same amount to
		// one decimal place.
		Assert.Equal(room.position.x - roomX, At.x - x, 1);
		Camera camera = Camera.main;
		Engine.Hold("c");
		Engine.Run(0.1f);
		Engine.Release("c");
		// Holding c for 0.1 s zooms in below 8. Holding v for a second stops at exactly 20, and
		// the pinch then brings it to 15.
		Assert.True(camera.orthographicSize < 8);
		Engine.Hold("v");
		Engine.Run(1);
		Engine.Release("v");
		Assert.Equal(20, camera.orthographicSize);
		Engine.Pinch(400, 250, 100, 200);
		Assert.Equal(15, camera.orthographicSize, 1);
	}

	[Fact]
	public void TheLastLevelOfAStageOpensTheNextAndTheMenuSlidesToIt()
	{
		Start(1, 5);
		HoldToEnd("right");
		// Finishing 1x5 writes "Unlocked" under 2x1. After half a second the menu has moved to
		// stage 2 and shows its first level button.
		Assert.Equal("Unlocked", PlayerPrefs.GetString("2x1", ""));
		Click("continueButton");
		Engine.Run(0.1f);
		Assert.Equal("menuLevel", Application.loadedLevelName);
		Engine.Run(0.5f);
		Assert.Equal(2, Levels.currentStage);
		Assert.True(Shows("label 325 57 150 38 \"The Workshop\"") && Shows("button 215 150 90 80 \"1\""));
	}

	[Fact]
	public void After4x10TheEndFadesToWhiteAndTheCreditsReturnToTheMenu()
	{
		Start(4, 10);
		HoldToEnd("right");
		// Exiting after 4x10 leaves the menu on that stage with stageChange false; only continue
		// leads to TheEnd.
		Click("exitButton");
		Engine.Run(0.5f);
		Assert.True(Shows("label 325 57 150 38 \"The Storm\""));
		Assert.False(Levels.stageChange);
		Start(4, 10);
		HoldToEnd("right");
		Click("continueButton");
		Engine.Run(1.5f);
		Assert.Equal("TheEnd", Levels.currentLevelName);
		Assert.True(((GlitchEffect)Camera.main.GetComponent(typeof(GlitchEffect))).enabled);
		Engine.Hold("right");
		// The hero walks right in one-second steps until past x 450. There endnessFactor is about
		// 0.5 and equals v0 of the red channel of the camera's ColorCorrectionCurves.
		while (At.x < 450)
			Engine.Run(1);
		Assert.Equal(0.5f, Global.global.endnessFactor, 1);
		Assert.Equal(Global.global.endnessFactor, ((UnityStandardAssets.ImageEffects.ColorCorrectionCurves)Camera.main.GetComponent(typeof(UnityStandardAssets.ImageEffects.ColorCorrectionCurves))).redChannel.v0);
		// Frames run until the scene is no longer Level; the credits must replace it, and 12.5 s
		// later the scene is Menu.
		while (Application.loadedLevelName == "Level")
			Engine.Frame();
		Engine.Release("right");
		Assert.Equal("endingCredits", Application.loadedLevelName);
		Engine.Run(0.5f);
		Assert.Contains("label 50 120 700 200 \"You made it to the end!\" a=0.5", Engine.screen);
		Engine.Run(3);
		Assert.Contains("label 50 120 700 200 \"A game by the studio.\" a=0.5", Engine.screen);
		Engine.Run(9);
		Assert.Equal("Menu", Application.loadedLevelName);
	}

	[Fact]
	public void EveryFifthLoadShowsAnAdUnlessNoAdsAndEachStartIsReported()
	{
		Start(1, 1);
		// Start plus four retries make five loads of 1x1: one ad shown and five LevelStart events
		// naming 1x1.
		for (int i = 0; i < 4; i++)
		{
			Engine.Key("escape");
			Click("retryButton");
			Engine.Run(0.2f);
		}
		Assert.Equal(1, UnityEngine.Advertisements.Advertisement.shown);
		Assert.Equal(5, UnityEngine.Analytics.Analytics.events.Count(e => e.Key == "LevelStart" && (string)e.Value["name"] == "1x1"));
		// With NoAds set, five more loads leave the ad count at one.
		PlayerPrefs.SetInt("NoAds", 1);
		for (int i = 0; i < 5; i++)
			Load("Level");
		Assert.Equal(1, UnityEngine.Advertisements.Advertisement.shown);
	}

	[Fact]
	public void UnlockingRollsOverAtTheEndOfEachStage()
	{
		// Each row holds the level ended, then the level it must unlock: 1x4 unlocks 1x5, 1x5
		// unlocks 2x1, and so on. stageChange is expected only where the two stages differ, as in
		// 1x5 to 2x1.
		foreach (int[] c in new[] { new[] { 1, 4, 1, 5 }, new[] { 1, 5, 2, 1 }, new[] { 2, 10, 3, 1 }, new[] { 3, 10, 4, 1 } })
		{
			Levels.currentStage = c[0];
			Levels.currentLevel = c[1];
			Levels.currentLevelName = c[0] + "x" + c[1];
			Load("Level");
			// EndLevel is a coroutine started on the Level and given one frame before PlayerPrefs
			// is read.
			Lvl.StartCoroutine(Lvl.EndLevel(true));
			Engine.Frame();
			Assert.Equal("Unlocked", PlayerPrefs.GetString(c[2] + "x" + c[3], ""));
			Assert.Equal(c[2] != c[0], Levels.stageChange);
			// Cleared so the next row starts from false.
			Levels.stageChange = false;
		}
	}

	[Fact]
	public void OnlyAFasterCampaignRunWritesTheBestTime()
	{
		// With a stored best of 2, a run that lasts two seconds or more leaves it unchanged.
		PlayerPrefs.SetFloat("1x1BestTime", 2);
		Start(1, 1);
		Engine.Run(2);
		Lvl.StartCoroutine(Lvl.EndLevel(true));
		Assert.Equal(2, PlayerPrefs.GetFloat("1x1BestTime", 0));
		PlayerPrefs.SetFloat("1x1BestTime", 9);
		Start(1, 1);
		// A failed end followed by a successful one leaves the stored 9.
		Lvl.StartCoroutine(Lvl.EndLevel(false));
		Lvl.StartCoroutine(Lvl.EndLevel(true));
		Assert.Equal(9, PlayerPrefs.GetFloat("1x1BestTime", 0));
		// Ended straight after loading, the run is under one second and replaces the 9.
		Start(1, 1);
		Lvl.StartCoroutine(Lvl.EndLevel(true));
		Assert.True(PlayerPrefs.GetFloat("1x1BestTime", 0) < 1);
		// A user level leaves the MineBestTime key unwritten.
		StartUser("<element id=\"0\" type=\"Player\" posX=\"0\" posY=\"0.1\" rot=\"\" />");
		Lvl.StartCoroutine(Lvl.EndLevel(true));
		Assert.Equal(0, PlayerPrefs.GetFloat("MineBestTime", 0));
	}

	[Fact]
	public void TheLoaderReadsRotationsLengthsReceiversRoomsAndTexts()
	{
		// Under de-DE the comma is the decimal separator, so values such as roomSpeed 0.1 come out
		// right only if the loader parses them independently of the current culture.
		System.Globalization.CultureInfo.CurrentCulture = new System.Globalization.CultureInfo("de-DE");
		StartUser("<element id=\"1\" type=\"Room\" posX=\"3\" posY=\"2\" rot=\"(0.0, 0.0, 0.0)\" roomSpeed=\"0.1\" roomTargetX=\"9\" roomTargetY=\"4\" />"
			+ "<element id=\"2\" type=\"Room\" posX=\"30\" posY=\"2\" rot=\"(0.0, 0.0, 0.0)\" />"
			+ "<element id=\"3\" type=\"Bridge\" posX=\"0\" posY=\"-5\" rot=\"(0.0, 0.0, 180.0)\" length=\"4\" />"
			+ "<element id=\"4\" type=\"Bridge\" posX=\"0\" posY=\"-9\" rot=\"\" length=\"0\" />"
			+ "<element id=\"5\" type=\"LaserReceiver\" posX=\"0.5\" posY=\"0.12\" rot=\"(270.0, 180.0, 0.0)\" inverse=\"1\" rTarget=\"1\" />"
			+ "<element id=\"6\" type=\"LaserReceiver\" posX=\"1.5\" posY=\"0.12\" rot=\"(270.0, 180.0, 0.0)\" inverse=\"\" rTarget=\"2\" defaultActive=\"\" />"
			+ "<element id=\"7\" type=\"Text\" posX=\"0\" posY=\"0\" rot=\"\" textRef=\"tutorial2\" />"
			+ "<element id=\"9\" type=\"Teleporter\" posX=\"20\" posY=\"0.12\" rot=\"(270.0, 180.0, 0.0)\" target=\"99\" />"
			+ "<element id=\"8\" type=\"Text\" posX=\"0\" posY=\"0\" rot=\"\"><![CDATA[Mind &lt;the&gt; gap]]></element>"
			+ "<element id=\"0\" type=\"Player\" posX=\"2\" posY=\"0.1\" rot=\"(0.0, 90.0, 0.0)\" />");
		// Teleporter 9's target 99 names no element, yet no errors are logged.
		Assert.Empty(Engine.errors);
		Vector3 up = GameObject.Find("5").transform.up;
		// Rotation (270, 180, 0) leaves the receiver's forward along +y and its up along +z.
		Assert.Equal(1, GameObject.Find("5").transform.forward.y, 3);
		Assert.Equal(1, up.z, 3);
		// Bridge 3, turned 180 about z, has four blocks with the fourth at x -3.5. Bridge 4, with
		// length 0 and an empty rot, still gets one child.
		Assert.Equal(-1, GameObject.Find("3").transform.right.x, 3);
		Assert.Equal(4, ((Bridge)GameObject.Find("3").GetComponent(typeof(Bridge))).blockList.length);
		Assert.Equal(-3.5f, GameObject.Find("3").transform.GetChild(3).position.x, 3);
		Assert.Equal(1, GameObject.Find("4").transform.childCount);
		LaserReceiver inverse = (LaserReceiver)GameObject.Find("5").transform.Find("Receiver_point").GetComponent(typeof(LaserReceiver));
		LaserReceiver direct = (LaserReceiver)GameObject.Find("6").transform.Find("Receiver_point").GetComponent(typeof(LaserReceiver));
		// inverse "1" gives Action.inverse and an empty inverse gives Action.direct; rTarget
		// points at the ActiveObject of the element with that id.
		Assert.Equal(Action.inverse, inverse.action);
		Assert.Equal(Action.direct, direct.action);
		Assert.Same(GameObject.Find("1").GetComponent(typeof(ActiveObject)), inverse.target);
		Assert.Same(GameObject.Find("2").GetComponent(typeof(ActiveObject)), direct.target);
		// An empty defaultActive reads as false.
		Assert.False(((ActiveObject)GameObject.Find("6").GetComponent(typeof(ActiveObject))).defaultActive);
		ActiveObject moving = (ActiveObject)GameObject.Find("1").GetComponent(typeof(ActiveObject));
		ActiveObject still = (ActiveObject)GameObject.Find("2").GetComponent(typeof(ActiveObject));
		Assert.Equal(new Vector3(9, 4, 0), moving.roomTarget);
		Assert.Equal(0.1f, moving.roomSpeed);
		// A room without speed or target attributes gets zero for both.
		Assert.Equal(Vector3.zero, still.roomTarget);
		Assert.Equal(0, still.roomSpeed);
		Assert.Equal("tutorial2", ((TextMesh)GameObject.Find("7").GetComponent(typeof(TextMesh))).text);
		// The asserts expect the &lt; and &gt; inside the CDATA to come out as angle brackets.
		Assert.Equal("Mind <the> gap", ((TextMesh)GameObject.Find("8").GetComponent(typeof(TextMesh))).text);
	}
}
