/*
 * Tests for the online levels against a Server.GameServer started for each test on a free loopback
 * port, with its files in the test's data folder. The constructor points Global.serverUrl at it,
 * signs in a player through GAME_PLAYER and resets the list's static order, search, filter and
 * position, which would otherwise carry over between tests. Levels are uploaded and liked directly
 * with WWWForm posts, as the editor does. The tests then open the list, step through it, play
 * levels to the door and check ratings and best times. Dispose stops the server and restores the
 * URL before the folder goes.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using UnityEngine;
using Xunit;

/// <summary>
/// The online levels against the server stand-in, started on a free loopback port with its data
/// in the test's folder; the player is signed in as alice.
/// </summary>
public class OnlineTests : Play
{
	/// <summary>
	/// A bare level: the player at x 0 and a door at x 3, with no room. It is used where a level
	/// only needs to exist.
	/// </summary>
	const string LevelXml = "<level><element id=\"0\" posX=\"0\" posY=\"0\" rot=\"0\" type=\"Player\" /><element id=\"1\" posX=\"3\" posY=\"0\" rot=\"0\" type=\"Door\" /></level>";
	/// <summary>A level to play: the hero in a room, the door three steps to his right.</summary>
	internal const string RoomXml = "<level><element id=\"1\" type=\"Room\" posX=\"3\" posY=\"2\" rot=\"(0.0, 0.0, 0.0)\" /><element id=\"0\" type=\"Player\" posX=\"1.5\" posY=\"0.1\" rot=\"(0.0, 0.0, 0.0)\" /><element id=\"3\" type=\"Door\" posX=\"4.5\" posY=\"0.1\" rot=\"(0.0, 0.0, 0.0)\" /></level>";
	/// <summary>
	/// Captured before the constructor changes the URL, so Dispose can restore it.
	/// </summary>
	readonly string oldUrl = Global.serverUrl;
	readonly Server.GameServer server;

	public OnlineTests()
	{
		server = new Server.GameServer(Path.Combine(data, "server"));
		server.Start(FreePort());
		Global.serverUrl = server.Url;
		Environment.SetEnvironmentVariable("GAME_PLAYER", "alice");
		// These fields are static and outlive a test, so each test starts from the best-rated
		// order, no search, no author filter and the first entry.
		OnlineLevelMenu.order = "highrating";
		OnlineLevelMenu.search = OnlineLevelMenu.crit = string.Empty;
		OnlineLevelMenu.currentLevel = 0;
	}

	public override void Dispose()
	{
		// The server stops before base.Dispose deletes the data folder it writes to.
		server.Stop();
		Global.serverUrl = oldUrl;
		base.Dispose();
	}

	internal static int FreePort()
	{
		// Port 0 lets the system pick a free port. The listener stops at once so the server can
		// bind that port.
		TcpListener l = new TcpListener(IPAddress.Loopback, 0);
		l.Start();
		int port = ((IPEndPoint)l.LocalEndpoint).Port;
		l.Stop();
		return port;
	}

	string Upload(string name, string description, string author, string xml = LevelXml)
	{
		return Upload(server.Url, name, description, author, xml);
	}

	/// <summary>Uploads a level as the editor does; the answer is "id;file".</summary>
	internal static string Upload(string url, string name, string description, string author, string xml)
	{
		WWWForm form = new WWWForm();
		form.AddField("userid", author);
		form.AddField("name", name);
		form.AddField("description", description);
		form.AddBinaryData("file", Encoding.UTF8.GetBytes(xml), name + ".xml", "text/xml");
		// Reading text waits for the answer, whose first field before ";" is the new level's id.
		return new WWW(url + "loadLevel.php", form).text;
	}

	/// <summary>The server's answer: the level's rating.</summary>
	string Like(string id, string player, string endpoint = "likeLevel.php")
	{
		WWWForm form = new WWWForm();
		form.AddField("userid", player);
		form.AddField("levelid", id);
		WWW w = new WWW(server.Url + endpoint, form);
		// Fails the test on any transport or HTTP error, so the returned text is always a real
		// answer.
		Assert.Null(w.error);
		return w.text;
	}

	internal static Level Lvl { get { return (Level)Camera.main.GetComponent(typeof(Level)); } }

	/// <summary>Lets the loaded level start, waits, walks right to the door and lets the end board come up.</summary>
	internal static void PlayToTheDoor(float wait = 0)
	{
		// 1.5 s lets the level start. Right is then held for at most 600 frames until the level
		// ends, and 2.1 s lets the end board appear.
		Engine.Run(1.5f + wait);
		Engine.Hold("right");
		for (int i = 0; i < 600 && !Lvl.isEndLevel; i++)
			Engine.Frame();
		Engine.Release("right");
		Engine.Run(2.1f);
	}

	static string Rating() { return Engine.screen.First(l => l.StartsWith("label 390 145 ")); }

	static string Shown()
	{
		string line = Engine.screen.First(l => l.StartsWith("label 325 57 150 38 "));
		// Keeps the text from the first quote and trims the quotes off both ends, so a line ending
		// "Tower" (in quotes) gives Tower.
		return line.Substring(line.IndexOf('"')).Trim('"');
	}

	/// <summary>The names the list shows, stepping down from the first.</summary>
	static List<string> Listed()
	{
		List<string> names = new List<string> { Shown() };
		// The down button disappears at the last entry, so this walks the whole list and leaves it
		// on the last one.
		while (Shows("texture downButton"))
		{
			Click("downButton");
			names.Add(Shown());
		}
		return names;
	}

	void OpenList()
	{
		Load("menuOnline");
		Click("onlineButton");
		Engine.Run(0.1f);
		Assert.Equal("onlineLevelMenu", Application.loadedLevelName);
	}

	[Fact]
	public void TheListShowsBestRatedFirstStepsAndSearches()
	{
		// Ratings come out as Tower 2, Walk 1 and Cellar 0, which the best-rated order must
		// follow.
		Upload("Cellar", "dark and short", "bob");
		string tower = Upload("Tower", "high jumps", "carol").Split(';')[0];
		string walk = Upload("Walk", "a cellar stroll", "bob").Split(';')[0];
		Like(tower, "bob");
		Like(tower, "dave");
		Like(walk, "dave");
		OpenList();
		Assert.Equal("Tower", Shown());
		Assert.Contains("label 400 115 200 25 \"by carol\"", Engine.screen);
		Assert.Contains("label 390 145 170 25 \"2\"", Engine.screen);
		Assert.Contains(Engine.screen, l => l.Contains("\"Best time 00:00:000\""));
		Assert.Equal(new[] { "Tower", "Walk", "Cellar" }, Listed());
		Click("upButton");
		Assert.Equal("Walk", Shown());

		// Focuses the search field at (545, 402). The search for CELLAR must match Cellar's name
		// and Walk's description regardless of case, and keep the rating order Walk then Cellar.
		Engine.Click(545, 402);
		Engine.TypeText("CELLAR");
		Click("searchButton");
		Engine.Run(0.1f);
		Assert.Equal(new[] { "Walk", "Cellar" }, Listed());

		Engine.Click(545, 402);
		Engine.TypeText("zzz");
		Click("searchButton");
		Engine.Run(0.1f);
		// A search with no match shows the No levels dialog, whose OK leads back to menuOnline.
		Assert.True(Shows("No levels"));
		Click("okButton");
		Engine.Run(0.1f);
		Assert.Equal("menuOnline", Application.loadedLevelName);
	}

	[Fact]
	public void NewerOrderAndCritKeepOneAuthorsLevelsNewestFirst()
	{
		Upload("Cellar", "", "bob");
		string tower = Upload("Tower", "", "carol").Split(';')[0];
		Upload("Walk", "", "bob");
		Like(tower, "dave");
		OnlineLevelMenu.order = "newer";
		Load("onlineLevelMenu");
		// Newest upload first, so Tower's like makes no difference.
		Assert.Equal(new[] { "Walk", "Tower", "Cellar" }, Listed());
		OnlineLevelMenu.crit = "bob";
		// Position is reset so the filtered list starts at its first entry.
		OnlineLevelMenu.currentLevel = 0;
		Load("onlineLevelMenu");
		Assert.Equal(new[] { "Walk", "Cellar" }, Listed());
	}

	[Fact]
	public void WithTheServerStoppedTheListSaysNoConnection()
	{
		// Stopped before the list loads, so the request fails and the list shows No connection.
		server.Stop();
		OpenList();
		Assert.True(Shows("No connection"));
		Click("okButton");
		Engine.Run(0.1f);
		Assert.Equal("menuOnline", Application.loadedLevelName);
	}

	[Theory]
	[InlineData("error: no name")]
	[InlineData("x;lvl1_mine.xml")]
	[InlineData("1;lvl1_mine.txt")]
	public void AnUploadAnswerWithoutIdAndXmlFileShowsNoUpload(string answer)
	{
		// A one-shot HTTP listener answers a single request with the theory's text after draining
		// the body. The server started by the constructor is not reached, because serverUrl now
		// points here.
		HttpListener fake = new HttpListener();
		string url = "http://127.0.0.1:" + FreePort() + "/";
		fake.Prefixes.Add(url);
		fake.Start();
		Task.Run(() => {
			HttpListenerContext c = fake.GetContext();
			c.Request.InputStream.CopyTo(Stream.Null);
			byte[] text = Encoding.UTF8.GetBytes(answer);
			c.Response.OutputStream.Write(text, 0, text.Length);
			c.Response.Close();
		});
		Global.serverUrl = url;
		Directory.CreateDirectory(Path.Combine(data, "Levels"));
		File.WriteAllText(Path.Combine(data, "Levels", "mine.xml"), LevelXml);
		Load("levelEditor");
		Levels.currentLevelName = "mine";
		levelEditor editor = (levelEditor)Camera.main.GetComponent(typeof(levelEditor));
		// Starts the upload coroutine directly, without the dialog. 0.1 s of frames covers the
		// request and the answer.
		editor.StartCoroutine(editor.UploadLevel("Mine", "my level"));
		Engine.Run(0.1f);
		fake.Close();
		Assert.True(Shows("Upload failed"), string.Join("\n", Engine.screen));
	}

	[Fact]
	public void APlayerLikesALevelOnceAndUnlikeTakesItBack()
	{
		string id = Upload("Walk", "", "carol").Split(';')[0];
		Like(id, "bob");
		// A second like by the same player does not count, and a like by another raises the rating
		// to 2. A repeated unlike likewise takes back only one.
		Assert.Equal("1", Like(id, "bob"));
		Assert.Equal("2", Like(id, "dave"));
		Like(id, "bob", "unlikeLevel.php");
		Assert.Equal("1", Like(id, "bob", "unlikeLevel.php"));
	}

	[Fact]
	public void TheEditorUploadsASavedLevelThatThenPlaysFromTheServer()
	{
		Directory.CreateDirectory(Path.Combine(data, "Levels"));
		File.WriteAllText(Path.Combine(data, "Levels", "mine.xml"), RoomXml);
		File.WriteAllText(Path.Combine(data, "Levels", "TestTrial.xml"), RoomXml);
		// As the editor is back from test play of the saved level "mine".
		Levels.oldCurrentLevelName = "mine";
		Levels.isUserLevel = true;
		LevelLoad.loadOld = false;
		XmlLevelHandler.init = false;
		Load("levelEditor", 0.5f);
		// TestTrial no longer holds this work; the upload saves it there for the way back.
		File.WriteAllText(Path.Combine(data, "Levels", "TestTrial.xml"), "<level />");
		Click("fileBarArrow");
		Engine.Run(0.5f);
		Click("uploadButton");
		Engine.Frame();
		// The upload dialog is filled in with the saved name. The click at (400, 185) focuses the
		// description field.
		Assert.Contains("field 350 123 350 25 \"mine\"", Engine.screen);
		Engine.Click(400, 185);
		Engine.TypeText("to the door");
		Click("yes");
		Engine.Run(0.1f);
		Assert.True(Shows("\"Level uploaded\""));
		Click("okButton");
		PlayToTheDoor();
		// After the upload, play runs from the server's copy, whose file name the upload answer
		// gives.
		Assert.Equal(server.Url + "user_levels/lvl1_mine.xml", Levels.currentLevelName);
		Assert.True(Lvl.isSuccess);
		Click("exitButton");
		Engine.Run(0.5f);
		Assert.Equal("levelEditor", Application.loadedLevelName);
		// A single door shows the editor reloaded the real level, not the empty placeholder
		// written to TestTrial.
		Assert.Single(GameObject.FindGameObjectsWithTag("Door"));
		Assert.Equal("mine", Levels.currentLevelName);
		OpenList();
		Assert.Equal("mine", Shown());
		Assert.True(Shows("\"to the door\"") && Shows("\"by alice\""));
	}

	[Fact]
	public void AListedLevelPlaysShowsItsBestTimeAndIsLikedAndUnliked()
	{
		Upload("Walk", "to the door", "carol", RoomXml);
		OpenList();
		Click("continueButton");
		PlayToTheDoor();
		Assert.True(Shows("\"Level complete!\"") && Shows("\"Best time\""));
		// The sixth space-separated field is the quoted time. The time has no spaces, so the split
		// keeps it whole.
		string time = Engine.screen.First(l => l.StartsWith("label 270 235 ")).Split(' ')[5];
		Click("likeButton");
		Click("exitButton");
		Engine.Run(0.1f);
		Assert.Equal("onlineLevelMenu", Application.loadedLevelName);
		Assert.EndsWith("\"1\"", Rating());
		Assert.True(Shows("\"Best time " + time.Trim('"') + "\""));
		Click("continueButton");
		// The extra second makes this run slower, so the board must still show the first run's
		// time as the best.
		PlayToTheDoor(1);
		Assert.Contains("label 270 190 350 38 " + time, Engine.screen);
		// Once liked, the button becomes likeButtonLiked, and clicking it unlikes the level,
		// bringing the rating back to 0.
		Click("likeButtonLiked");
		Click("exitButton");
		Engine.Run(0.1f);
		Assert.EndsWith("\"0\"", Rating());
		Assert.Empty(Engine.errors);
	}
}
