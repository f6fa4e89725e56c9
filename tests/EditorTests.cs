/*
 * Drives the level editor scene with pointer, keys and on-screen buttons. At converts world points
 * to GUI pixels from the main camera, so ClickAt, Place and the drags can aim at level positions.
 * EditorElement.elements is read back to see what is placed. Tests cover opening the editor from
 * the menu; placing, dragging and setting up pieces; saving, loading, trying and leaving a level.
 * SavedLevelLoadsBackEveryAttribute checks that a saved file restores each setting.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

public class EditorTests : Play
{
	public EditorTests()
	{
		// Statics keep their values between tests in one process, so these flags would otherwise
		// carry over into how the editor and loader start.
		Levels.inEditor = false;
		Levels.oldCurrentLevelName = string.Empty;
		LevelLoad.loadOld = false;
		XmlLevelHandler.init = false;
	}

	static levelEditor Editor { get { return (levelEditor)Camera.main.GetComponent(typeof(levelEditor)); } }

	/// <summary>From the start: the menu's second button, then the editor button.</summary>
	void OpenEditor()
	{
		// noMoreRateUs is set before the menu loads; the help button then leads to the editor
		// button.
		PlayerPrefs.SetInt("noMoreRateUs", 1);
		Load("Menu", 0.5f);
		Click("helpButton");
		Engine.Run(0.1f);
		Click("editorButton");
		Engine.Run(0.5f);
		Assert.Equal("levelEditor", Application.loadedLevelName);
	}

	/// <summary>The GUI point (origin top left) where a world point is drawn.</summary>
	static Vector2 At(float x, float y)
	{
		Camera c = Camera.main;
		// World units per GUI pixel: the camera spans 2 × orthographicSize units over the screen
		// height. With size 5 on a screen 500 high, unit is 0.02, so a point 1 unit right of the
		// camera lands 50 pixels right of the centre.
		float unit = c.orthographicSize * 2 / Screen.height;
		// GUI y grows downward, so the world y offset is subtracted from the centre.
		return new Vector2(Screen.width / 2f + (x - c.transform.position.x) / unit, Screen.height / 2f - (y - c.transform.position.y) / unit);
	}

	static void ClickAt(float x, float y)
	{
		Vector2 p = At(x, y);
		Engine.Click(p.x, p.y);
		Engine.Run(0.1f);
	}

	/// <summary>Opens the item panel, picks the piece and clicks the level there: the placed object.</summary>
	static GameObject Place(string piece, float x, float y)
	{
		Click("itemsBarArrow");
		Engine.Run(0.6f);
		Click(piece);
		// The new piece is appended, so the count grows by one and the piece sits at the old count
		// as its index.
		int before = EditorElement.elements.length;
		ClickAt(x, y);
		Engine.Run(0.5f);
		Assert.Equal(before + 1, EditorElement.elements.length);
		return (GameObject)EditorElement.elements[before];
	}

	/// <summary>Clicks into the text field on screen and types into it.</summary>
	static void Type(string text)
	{
		string[] w = Engine.screen.First(l => l.StartsWith("field ")).Split(' ');
		// The second and third tokens of the field line are taken as its corner, and the click
		// lands 10 units inside it.
		Engine.Click(float.Parse(w[1]) + 10, float.Parse(w[2]) + 10);
		Engine.TypeText(text);
	}

	static EditorElement Element(GameObject g) { return (EditorElement)g.GetComponent(typeof(EditorElement)); }

	/// <summary>A room with the hero inside, on its floor (y -0.5), and a door on the floor to his right.</summary>
	static GameObject[] RoomAndDoor()
	{
		GameObject room = Place("Room", 0, 1.5f);
		Engine.Run(1);
		// One second after the room is placed, the click at (1.8, 0) lands on its floor.
		GameObject door = Place("Door", 1.8f, 0);
		return new[] { room, door };
	}

	/// <summary>Opens the file bar, once it has stopped moving, and presses one of its buttons.</summary>
	static void FileBar(string button)
	{
		// The newButton line is on screen only when the file bar is open; otherwise the arrow is
		// clicked, with half a second before and after for the bar to stop moving.
		if (!Shows("button 142.5 4 65 65 newButton"))
		{
			Engine.Run(0.5f);
			Click("fileBarArrow");
			Engine.Run(0.5f);
		}
		Click(button);
		Engine.Run(0.1f);
	}

	static string LevelFile(string name) { return Path.Combine(Application.persistentDataPath, "Levels", name + ".xml"); }

	/// <summary>
	/// Where(g =&gt; g) drops destroyed objects, since Unity objects test false once destroyed;
	/// sorting makes the result comparable to a fixed array.
	/// </summary>
	static string[] Types() { return EditorElement.elements.Cast<GameObject>().Where(g => g).Select(g => Element(g).type).OrderBy(t => t).ToArray(); }

	static void Near(Vector3 expected, Vector3 actual)
	{
		Assert.True((expected - actual).magnitude < 0.01f, "expected " + expected + ", got " + actual);
	}

	[Fact]
	public void PiecesArePlacedSnappedDraggedAndDeleted()
	{
		OpenEditor();
		GameObject[] rd = RoomAndDoor();
		GameObject room = rd[0], door = rd[1];
		Near(new Vector3(0, 1.5f, 0), room.transform.position);
		Near(new Vector3(0, -0.5f, 0), Player.player.transform.position);
		// The door stands on the floor block under it, the laser on the left wall, the hexagon in the room.
		Near(new Vector3(1.5f, -0.4f, 0), door.transform.position);
		Assert.Equal("Block", door.transform.parent.tag);
		GameObject laser = Place("Laser", -2.3f, 1.5f);
		Near(new Vector3(-2.88f, 2, 0), laser.transform.position);
		Near(Vector3.right, laser.transform.forward);
		Assert.Equal(room.transform, laser.transform.parent.parent);
		// Placed near the left edge, below the mode button.
		GameObject hexagon = Place("Hexagon", Camera.main.ScreenToWorldPoint(new Vector3(100, 250, 0)).x, 2);
		Near(room.transform.position, hexagon.transform.position);
		Assert.Equal(room.transform, hexagon.transform.parent);

		// A drag moves the door along; dropped, it snaps to the block nearest to it.
		Vector2 from = At(1.5f, -0.2f), to = At(-1.2f, -0.2f);
		Engine.Down(from.x, from.y);
		Engine.Move((from.x + to.x) / 2, to.y);
		Near(new Vector3(0.15f, -0.4f, 0), door.transform.position);
		Engine.Move(to.x, to.y);
		Engine.Up(to.x, to.y);
		Near(new Vector3(-1.5f, -0.4f, 0), door.transform.position);
		Engine.Key("delete");
		Assert.False(door);

		// A click picks the laser and the delete button removes it.
		ClickAt(-2.88f, 2);
		Click("deleteButton");
		Engine.Run(0.1f);
		Assert.False(laser);

		// With the hero picked no delete button shows, and the delete key leaves him in place.
		ClickAt(0, 0.2f);
		Assert.Equal(Player.player.gameObject, Editor.lastPickedObject);
		Assert.False(Shows("deleteButton"));
		Engine.Key("delete");
		Assert.True(Player.player);
		Assert.Empty(Engine.errors);
	}

	[Fact]
	public void TheSliderAPinchAndAHandheldPanMoveTheView()
	{
		OpenEditor();
		Camera c = Camera.main;
		// Dragging down at the left edge from y 100 to 440 zooms out past 28; the pinch then
		// brings it to about 19.
		Engine.Down(10, 100);
		Engine.Move(10, 440);
		Engine.Up(10, 440);
		Assert.True(c.orthographicSize > 28);
		Engine.Pinch(400, 250, 100, 300);
		Assert.Equal(19, c.orthographicSize, 0);
		Engine.Run(0.1f);

		// On a handheld, a drag to the left pans the camera right by more than one unit.
		Engine.device = DeviceType.Handheld;
		Vector3 was = c.transform.position;
		Engine.Down(400, 300);
		Engine.Move(300, 300);
		Engine.Up(300, 300);
		Assert.True(c.transform.position.x > was.x + 1);
	}

	[Fact]
	public void PropertiesChangeThePickedPiece()
	{
		OpenEditor();
		GameObject room = Place("Room", 0, 1.5f);
		Engine.Run(1);

		GameObject bridge = Place("Bridge", -1, 1);
		Assert.Equal(bridge, Editor.lastPickedObject);
		// Two plus presses and one minus leave length 2 with two children, so a bridge starts at 1
		// (1 + 1 + 1 - 1). Each angle button turns by 30°, so two minus presses from 30 give -30,
		// read back as 330.
		Click("plusButton");
		Click("plusButton");
		Click("minusButton");
		Engine.Run(0.1f);
		Assert.Equal(2, Element(bridge).length);
		Assert.Equal(2, bridge.transform.childCount);
		Click("anglePlusButton");
		Assert.Equal(30, bridge.transform.eulerAngles.z, 3);
		Click("angleMinusButton");
		Click("angleMinusButton");
		Assert.Equal(330, bridge.transform.eulerAngles.z, 3);

		GameObject text = Place("Text", 1, 2);
		Click("textButton");
		// Markup, ampersand and quotes stay as typed in both textRef and the TextMesh.
		Type("<b>Hi</b> & \"you\"");
		Click("yes");
		Assert.Equal("<b>Hi</b> & \"you\"", Element(text).textRef);
		Assert.Equal("<b>Hi</b> & \"you\"", ((TextMesh)text.GetComponent(typeof(TextMesh))).text);
		Click("anglePlusButton");
		Assert.Equal(30, text.transform.eulerAngles.z, 3);

		// Two teleporters on the floor: picking the target of the first links both.
		GameObject a = Place("Teleporter", -2, 0), b = Place("Teleporter", 2, 0);
		ClickAt(-2, -0.3f);
		Assert.Equal(a, Editor.lastPickedObject);
		// The target button followed by a click on the second teleporter links the pair both ways,
		// in the components and in the element ids.
		Click("targetButton");
		ClickAt(2, -0.3f);
		Assert.Equal(b.transform, ((ActiveObject)a.GetComponent(typeof(ActiveObject))).teleporterTarget);
		Assert.Equal(a.transform, ((ActiveObject)b.GetComponent(typeof(ActiveObject))).teleporterTarget);
		Assert.Equal(Element(b).id, Element(a).teleporterTarget);
		Assert.Equal(Element(a).id, Element(b).teleporterTarget);

		// A receiver on the left wall, its target a bridge emitter on the right wall, inverse on.
		GameObject emitter = Place("BridgeEmitter", 2.5f, 2);
		GameObject receiver = Place("LaserReceiver", -2.5f, 2);
		ClickAt(receiver.transform.position.x + 0.3f, receiver.transform.position.y);
		Assert.Equal(receiver, Editor.lastPickedObject);
		// The receiver's inverse follows the on and off target buttons. The target click sets both
		// its saved id and the LaserReceiver's target.
		Click("defaultActiveOnTargetButton");
		Assert.True(Element(receiver).receiverInverse);
		Click("targetButton");
		ClickAt(emitter.transform.position.x - 0.3f, emitter.transform.position.y);
		Assert.Equal(Element(emitter).id, Element(receiver).receiverTarget);
		Assert.Equal(emitter, ((LaserReceiver)receiver.transform.Find("Receiver_point").GetComponent(typeof(LaserReceiver))).target.gameObject);
		ClickAt(receiver.transform.position.x + 0.3f, receiver.transform.position.y);
		Click("defaultActiveOffTargetButton");
		Assert.False(Element(receiver).receiverInverse);

		// The emitter's default state goes off and on again.
		ClickAt(emitter.transform.position.x - 0.3f, emitter.transform.position.y);
		// The asserts expect defaultActiveOnButton to leave defaultActive false and
		// defaultActiveOffButton to set it true.
		Click("defaultActiveOnButton");
		Assert.False(Element(emitter).defaultActive);
		Click("defaultActiveOffButton");
		Assert.True(Element(emitter).defaultActive);

		// The room moves towards a point clicked after its target button.
		ClickAt(-3, 1.5f);
		Assert.Equal(room, Editor.lastPickedObject);
		// moveOffButton gives the room speed 0.1 and moveOnButton gives 0. After the target
		// button, the next click sets the target and ends target choosing.
		Click("moveOffButton");
		Assert.Equal(0.1f, Element(room).roomSpeed);
		Click("moveOnButton");
		Assert.Equal(0, Element(room).roomSpeed);
		Click("moveOffButton");
		Click("targetButton");
		ClickAt(9, 1.5f);
		Assert.Equal(9, Element(room).roomTarget.x, 3);
		Assert.Equal(1.5f, Element(room).roomTarget.y, 3);
		Assert.False(Editor.roomTargetChoosing);
		Assert.Empty(Engine.errors);
	}

	[Fact]
	public void SaveNeedsADoorAndAName()
	{
		OpenEditor();
		Place("Room", 0, 1.5f);
		FileBar("saveButton");
		// With no door, a save stops at the No door message.
		Assert.True(Shows("\"No door\""));
		Click("okButton");
		Engine.Run(0.1f);
		Assert.False(Shows("\"No door\""));
		GameObject door = Place("Door", 1.8f, 0);

		FileBar("saveButton");
		Assert.True(Shows("\"File name\""));
		// With an empty name, yes leaves the name dialog open.
		Click("yes");
		Assert.True(Shows("\"File name\""));
		Type("first");
		Click("yes");
		Assert.False(Shows("\"File name\""));
		Assert.Equal("first", Levels.currentLevelName);
		Assert.Contains("type=\"Door\"", File.ReadAllText(LevelFile("first")));

		// Saved again, it keeps its name and asks nothing.
		Place("Spike", -1.8f, 0);
		// Once named, save writes the same file without asking; saveAs asks and changes the
		// current name.
		FileBar("saveButton");
		Assert.False(Shows("\"File name\""));
		Assert.Contains("type=\"Spike\"", File.ReadAllText(LevelFile("first")));

		FileBar("saveAsButton");
		Assert.True(Shows("\"File name\""));
		Type("second");
		Click("yes");
		Assert.Equal("second", Levels.currentLevelName);
		Assert.True(File.Exists(LevelFile("second")));
		Assert.Empty(Engine.errors);
	}

	[Fact]
	public void LoadKeepsTheWorkAndOpensALevelFromTheList()
	{
		OpenEditor();
		GameObject room = RoomAndDoor()[0];
		ClickAt(-3, 1.5f);
		Click("moveOffButton");
		FileBar("saveButton");
		Type("first");
		Click("yes");
		Place("Spike", -1.8f, 0);

		// The list shows "first" but not TestTrial, although TestTrial's file exists. Back keeps
		// the unsaved work, spike included, while choosing "first" loads the saved file: no spike,
		// and the room's 0.1 speed.
		FileBar("loadButton");
		Engine.Run(0.2f);
		Assert.Equal("levelList", Application.loadedLevelName);
		Assert.True(File.Exists(LevelFile("TestTrial")));
		Assert.True(Shows("\"first\""));
		Assert.False(Shows("\"TestTrial\""));
		Click("backButton");
		Engine.Run(0.5f);
		Assert.Equal("levelEditor", Application.loadedLevelName);
		Assert.Equal("first", Levels.currentLevelName);
		Assert.Equal(new[] { "Door", "Player", "Room", "Spike" }, Types());

		FileBar("loadButton");
		Engine.Run(0.2f);
		Click("first");
		Engine.Run(0.5f);
		Assert.Equal("levelEditor", Application.loadedLevelName);
		Assert.Equal(new[] { "Door", "Player", "Room" }, Types());
		Assert.Equal(0.1f, Element(GameObject.FindWithTag("Room")).roomSpeed);
		Assert.Empty(Engine.errors);

		// On a 1600x1000 screen a drag of 100 pixels scrolls the list by 50 GUI units.
		for (int i = 0; i < 7; i++)
			File.WriteAllText(LevelFile("more" + i), "<level />");
		FileBar("loadButton");
		Engine.Run(0.2f);
		Screen.width = 1600;
		Screen.height = 1000;
		try
		{
			Engine.Down(800, 600);
			Engine.Move(800, 500);
			Assert.Equal(50, ((LevelList)Camera.main.GetComponent(typeof(LevelList))).offset, 3);
		}
		finally
		{
			// Restored in finally so a failed assert does not leave later tests with the 1600x1000
			// screen.
			Screen.width = 800;
			Screen.height = 500;
		}
	}

	[Fact]
	public void TryPlaysTheWorkAndExitReturnsToIt()
	{
		OpenEditor();
		RoomAndDoor();
		FileBar("tryButton");
		Engine.Run(1.5f);
		Assert.Equal("Level", Application.loadedLevelName);
		Engine.Hold("right");
		// Walks right for up to 300 frames until the exit button appears on the end board.
		for (int i = 0; i < 300 && !Shows("texture exitButton"); i++)
			Engine.Frame();
		Engine.Release("right");
		Assert.True(Shows("\"Level complete!\""));
		Engine.Run(2.5f);
		Click("exitButton");
		Engine.Run(0.5f);
		// Exit returns to the editor with the pieces kept and an empty level name, so saving asks
		// for a name again.
		Assert.Equal("levelEditor", Application.loadedLevelName);
		Assert.Equal(string.Empty, Levels.currentLevelName);
		Assert.Equal(new[] { "Door", "Player", "Room" }, Types());
		FileBar("saveButton");
		Assert.True(Shows("\"File name\""));
		Assert.Empty(Engine.errors);
	}

	[Fact]
	public void NewAndExitAskFirst()
	{
		OpenEditor();
		Place("Room", 0, 1.5f);
		FileBar("newButton");
		Assert.True(Shows("\"Start a new level? Unsaved changes will be lost.\""));
		// No keeps the room; yes starts over with only the player.
		Click("menuExitNo");
		Assert.False(Shows("menuExitNo"));
		Assert.Equal(new[] { "Player", "Room" }, Types());
		FileBar("newButton");
		Click("menuExitYes");
		Engine.Run(0.5f);
		Assert.Equal("levelEditor", Application.loadedLevelName);
		Assert.Equal(new[] { "Player" }, Types());

		FileBar("exitButton");
		Assert.True(Shows("\"Are you sure you want to exit?\""));
		Click("menuExitNo");
		Assert.Equal("levelEditor", Application.loadedLevelName);
		// Escape brings the same exit question, and yes leads to menuOnline.
		Engine.Key("escape");
		Click("menuExitYes");
		Engine.Run(0.1f);
		Assert.Equal("menuOnline", Application.loadedLevelName);
		Assert.Empty(Engine.errors);
	}

	[Fact]
	public void SavedLevelLoadsBackEveryAttribute()
	{
		// The text mixes markup, an ampersand, both kinds of quote and a CDATA end marker, all of
		// which must survive the file.
		const string text = "<b>Tom</b> & \"Jerry\" 'n' <![CDATA[x]]>";
		OpenEditor();
		GameObject room = RoomAndDoor()[0];
		Element(room).roomSpeed = 0.1f;
		// The target is given z -10; the asserts expect it back with z 0.
		Element(room).roomTarget = new Vector3(9, 1.5f, -10);
		GameObject bridge = Place("Bridge", -1, 1);
		Click("plusButton");
		Click("plusButton");
		Click("anglePlusButton");
		GameObject words = Place("Text", 1, 2);
		Click("textButton");
		Type(text);
		Click("yes");
		GameObject a = Place("Teleporter", -2, 0), b = Place("Teleporter", 2, 0);
		Element(a).teleporterTarget = Element(b).id;
		Element(b).teleporterTarget = Element(a).id;
		GameObject emitter = Place("BridgeEmitter", 2.5f, 2), receiver = Place("LaserReceiver", -2.5f, 2);
		Element(emitter).defaultActive = false;
		Element(receiver).receiverTarget = Element(emitter).id;
		Element(receiver).receiverInverse = true;
		// Each non-player element's type, position and angles are recorded by id, to compare after
		// the reload.
		var saved = EditorElement.elements.Cast<GameObject>().Where(g => Element(g).type != "Player").ToDictionary(g => Element(g).id, g => new { Element(g).type, g.transform.position, g.transform.eulerAngles });
		int[] ids = new[] { room, bridge, words, a, b, emitter, receiver }.Select(g => Element(g).id).ToArray();
		// Saved under de-DE, where the comma is the decimal separator, then set to invariant so
		// the reload and the asserts run under it.
		System.Globalization.CultureInfo.CurrentCulture = new System.Globalization.CultureInfo("de-DE");
		FileBar("saveButton");
		Type("all");
		Click("yes");
		System.Globalization.CultureInfo.CurrentCulture = System.Globalization.CultureInfo.InvariantCulture;

		FileBar("newButton");
		Click("menuExitYes");
		Engine.Run(0.5f);
		FileBar("loadButton");
		Engine.Run(0.2f);
		Click("all");
		Engine.Run(1);
		// After loading, the next id is one above the highest id in the file.
		Assert.Equal(saved.Keys.Max() + 1, EditorElement.nextId);
		foreach (var pair in saved)
		{
			GameObject g = GameObject.Find(pair.Key.ToString());
			Assert.Equal(pair.Value.type, Element(g).type);
			Assert.Equal(pair.Key, Element(g).id);
			Near(pair.Value.position, g.transform.position);
			Near(pair.Value.eulerAngles, g.transform.eulerAngles);
		}
		// ids follows the order room, bridge, text, teleporter a, teleporter b, emitter, receiver,
		// so Loaded(3) is teleporter a.
		GameObject Loaded(int piece) { return GameObject.Find(ids[piece].ToString()); }
		ActiveObject Device(int piece) { return (ActiveObject)Loaded(piece).GetComponent(typeof(ActiveObject)); }

		Assert.Equal(0.1f, Device(0).roomSpeed);
		Assert.Equal(new Vector3(9, 1.5f, 0), Device(0).roomTarget);
		Assert.Equal(new Vector3(9, 1.5f, 0), Element(Loaded(0)).roomTarget);
		Assert.Equal(3, Element(Loaded(1)).length);
		Assert.Equal(3, Loaded(1).transform.childCount);
		Assert.Equal(30, Loaded(1).transform.eulerAngles.z, 3);
		Assert.Equal(text, Element(Loaded(2)).textRef);
		Assert.Equal(text, ((TextMesh)Loaded(2).GetComponent(typeof(TextMesh))).text);
		Assert.Equal(Loaded(4).transform, Device(3).teleporterTarget);
		Assert.Equal(Loaded(3).transform, Device(4).teleporterTarget);
		Assert.Equal(ids[4], Element(Loaded(3)).teleporterTarget);
		Assert.Equal(ids[3], Element(Loaded(4)).teleporterTarget);
		// Teleporter a, left untouched, keeps defaultActive true, while the emitter's false comes
		// back in both component and element.
		Assert.True(Device(3).defaultActive);
		Assert.False(Device(5).defaultActive);
		Assert.False(Element(Loaded(5)).defaultActive);
		LaserReceiver point = (LaserReceiver)Loaded(6).transform.Find("Receiver_point").GetComponent(typeof(LaserReceiver));
		Assert.Equal(Action.inverse, point.action);
		Assert.Equal(Device(5), point.target);
		Assert.True(Element(Loaded(6)).receiverInverse);
		Assert.Equal(ids[5], Element(Loaded(6)).receiverTarget);
		Assert.Empty(Engine.errors);
	}
}
