using System;
using System.Reflection;
using UnityEngine;
using MyGooglePlay;

/// <summary>
/// What Unity keeps in scenes and prefabs: for each scene, its objects, tags, components and
/// inspector values. Art is blank: each texture, style, material and clip is a placeholder named
/// after its field.
/// </summary>
public class Scenes
{
	public static void Register()
	{
		Engine.RegisterScene("Splash", () => Scene(typeof(Splash)));
		Engine.RegisterScene("Menu", Menu);
		Engine.RegisterScene("menuLevel", () => Scene(typeof(MenuLevel)));
		Engine.RegisterScene("options", () => Scene(typeof(MenuOptions)));
		Engine.RegisterScene("credits", () => Scene(typeof(MenuCredits)));
		Engine.RegisterScene("help", () => Scene(typeof(MenuHelp)));
		Engine.RegisterScene("menuOnline", () => Scene(typeof(MenuOnline)));
		Engine.RegisterScene("onlineLevelMenu", () => Scene(typeof(OnlineLevelMenu)));
		Engine.RegisterScene("matchMenu", () => Scene(typeof(MatchMenu)));
		Engine.RegisterScene("levelList", () => Scene(typeof(LevelList)));
		Engine.RegisterScene("endingCredits", () => Scene(typeof(EndingCredits)));
		Engine.RegisterScene("levelEditor", LevelEditor);
		Engine.RegisterScene("Level", Level);
	}

	/// <summary>Gives every art field of a component a blank placeholder named after the field.</summary>
	public static Component Blank(Component c)
	{
		foreach (FieldInfo f in c.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public))
		{
			if (f.FieldType == typeof(Texture))
				f.SetValue(c, new Texture(f.Name));
			else if (f.FieldType == typeof(GUIStyle))
				f.SetValue(c, new GUIStyle(f.Name));
			else if (f.FieldType == typeof(Material))
				f.SetValue(c, new Material(f.Name));
			else if (f.FieldType == typeof(AudioClip))
				f.SetValue(c, new AudioClip(f.Name));
			else if (f.FieldType == typeof(AudioClip[]))
				f.SetValue(c, new AudioClip[] { new AudioClip(f.Name) });
			else if (f.FieldType == typeof(GUISkin))
				f.SetValue(c, new GUISkin { name = f.Name });
		}
		return c;
	}

	static Component Add(GameObject g, Type type)
	{
		return Blank(g.AddComponent(type));
	}

	/// <summary>The objects every scene holds: the camera with the scene's script, Global, SoundMan and Music.</summary>
	static GameObject Scene(params Type[] scripts)
	{
		GameObject global = new GameObject("Global");
		global.tag = "Global";
		Global g = (Global)Add(global, typeof(Global));
		global.AddComponent(typeof(MyGPG));
		g.prefabTypeObject = Prefabs();
		g.prefabTypeName = new string[prefabs.Length];
		g.prefabTypeIcons = new Texture[prefabs.Length];
		for (int i = 0; i < prefabs.Length; i++)
		{
			g.prefabTypeName[i] = prefabs[i].name;
			g.prefabTypeIcons[i] = new Texture(prefabs[i].name);
		}
		g.fgFx = effects;
		GameObject soundMan = new GameObject("SoundMan");
		soundMan.AddComponent(typeof(SoundMan));
		soundMan.AddComponent(typeof(AudioSource));
		GameObject music = new GameObject("Music");
		music.tag = "Music";
		Add(music, typeof(Music));
		music.AddComponent(typeof(AudioSource));
		GameObject camera = new GameObject("Main Camera");
		camera.tag = "MainCamera";
		camera.transform.position = new Vector3(0, 0, -10);
		camera.AddComponent(typeof(Camera));
		camera.AddComponent(typeof(AudioListener));
		foreach (Type script in scripts)
			Add(camera, script);
		return camera;
	}

	static void Menu()
	{
		GameObject camera = Scene(typeof(Menu), typeof(Purchaser));
		GameObject rateUs = new GameObject("RateUs");
		Dialog dialog = (Dialog)Add(rateUs, typeof(Dialog));
		dialog.small = true;
		dialog.yesnolater = true;
		dialog.messageCode = "rateus";
		rateUs.SetActive(false);
		((Menu)camera.GetComponent(typeof(Menu))).rateUsGUI = rateUs;
	}

	/// <summary>The hero comes first, so his Start has set Player.player when the editor's Start reads it.</summary>
	static void LevelEditor()
	{
		Player();
		GameObject camera = Scene(typeof(levelEditor), typeof(LevelLoad));
		((Camera)camera.GetComponent(typeof(Camera))).orthographicSize = 8;
	}

	static void Level()
	{
		GameObject camera = Scene(typeof(Level), typeof(LevelLoad), typeof(FollowPlayer), typeof(LevelBackground), typeof(CameraColorChange), typeof(UnityStandardAssets.ImageEffects.ColorCorrectionCurves), typeof(GlitchEffect));
		((Camera)camera.GetComponent(typeof(Camera))).orthographicSize = 8;
		((GlitchEffect)camera.GetComponent(typeof(GlitchEffect))).enabled = false;
		((AudioSource)camera.AddComponent(typeof(AudioSource))).clip = new AudioClip("levelEnd");
		((FollowPlayer)camera.GetComponent(typeof(FollowPlayer))).target = Player().transform;
	}

	/// <summary>The hero of the Level and levelEditor scenes, made from the Player prefab.</summary>
	public static GameObject Player()
	{
		GameObject player = (GameObject)UnityEngine.Object.Instantiate(Prefabs()[0]);
		player.name = "Player";
		return player;
	}

	// The level pieces. A block is a plate one unit wide and 0.2 thick, centred on its transform: its
	// forward is the side the hero stands on and its up points out of the play plane, so devices sit
	// 0.12 off its centre as SnapToRoom puts them.

	static GameObject[] prefabs, effects;

	/// <summary>One prefab per element type, built once, in the order of the editor's palette; and the
	/// background effects LevelBackground picks from.</summary>
	static GameObject[] Prefabs()
	{
		if (prefabs == null)
		{
			prefabs = new GameObject[] { PlayerPrefab(), DoorPrefab(), RoomPrefab(), Piece("Hexagon"), TextPrefab(), BridgePrefab(), BridgeEmitterPrefab(), LaserPrefab(), LaserReceiverPrefab(), TeleporterPrefab(), TeslaPrefab(), OverturnerEmitterPrefab(), SpikePrefab() };
			effects = new GameObject[] { Effect("FgFx1", "Untagged"), Effect("FgFx2", "Untagged"), Effect("FgFx3", "Untagged"), Effect("FgFx4", "Untagged") };
		}
		return prefabs;
	}

	static GameObject Look(GameObject g)
	{
		((Renderer)g.AddComponent(typeof(MeshRenderer))).sharedMaterial = new Material(g.name);
		return g;
	}

	/// <summary>A prefab root with a renderer.</summary>
	static GameObject Piece(string name)
	{
		return Look(Engine.Prefab(name));
	}

	static GameObject Part(GameObject parent, string name, Vector3 at)
	{
		GameObject g = new GameObject(name);
		g.transform.parent = parent.transform;
		g.transform.localPosition = at;
		return g;
	}

	static void Box(GameObject g, Vector3 center, Vector3 size)
	{
		BoxCollider box = (BoxCollider)g.AddComponent(typeof(BoxCollider));
		box.center = center;
		box.size = size;
	}

	static void Sound(GameObject g, string clip)
	{
		((AudioSource)g.AddComponent(typeof(AudioSource))).clip = new AudioClip(clip);
	}

	static GameObject Effect(string name, string tag)
	{
		GameObject g = Engine.Prefab(name);
		g.tag = tag;
		g.AddComponent(typeof(ParticleSystem));
		return g;
	}

	static GameObject Plate(GameObject parent, Vector3 at, Vector3 forward, Vector3 up)
	{
		GameObject g = Look(Part(parent, "Block", at));
		g.tag = "Block";
		g.transform.localRotation = Quaternion.LookRotation(forward, up);
		Box(g, Vector3.zero, new Vector3(1, 1, 0.2f));
		return g;
	}

	static ActiveObject Device(GameObject g, ObjectType type)
	{
		ActiveObject device = (ActiveObject)Add(g, typeof(ActiveObject));
		device.type = type;
		Sound(g, g.name);
		return device;
	}

	static GameObject PlayerPrefab()
	{
		GameObject g = Piece("Player");
		g.tag = "Player";
		Player player = (Player)Add(g, typeof(Player));
		player.speed = 0.1f;
		player.jumpForce = 5;
		player.gravityForce = 500;
		Rigidbody body = (Rigidbody)g.AddComponent(typeof(Rigidbody));
		body.mass = 1;
		body.drag = 0;
		CapsuleCollider capsule = (CapsuleCollider)g.AddComponent(typeof(CapsuleCollider));
		capsule.radius = 0.3f;
		capsule.height = 1.5f;
		capsule.center = new Vector3(0, 0.85f, 0);
		((Animation)g.AddComponent(typeof(Animation)))["jump"].length = 0.25f;
		g.AddComponent(typeof(AudioSource));
		g.AddComponent(typeof(EditorElement));
		Add(g, typeof(LaserReceiver));
		return g;
	}

	static GameObject DoorPrefab()
	{
		GameObject g = Piece("Door");
		g.tag = "Door";
		g.AddComponent(typeof(Door));
		return g;
	}

	/// <summary>A ring of 20 blocks round a 6 x 4 inside, facing in.</summary>
	static GameObject RoomPrefab()
	{
		GameObject g = Engine.Prefab("Room");
		g.tag = "Room";
		g.AddComponent(typeof(Room));
		Device(g, ObjectType.room).isRoom = true;
		for (int i = 0; i < 6; i++)
		{
			Plate(g, new Vector3(i - 2.5f, -2, 0), Vector3.up, Vector3.forward);
			Plate(g, new Vector3(i - 2.5f, 2, 0), -Vector3.up, Vector3.forward);
		}
		for (int i = 0; i < 4; i++)
		{
			Plate(g, new Vector3(-3, i - 1.5f, 0), Vector3.right, Vector3.forward);
			Plate(g, new Vector3(3, i - 1.5f, 0), -Vector3.right, Vector3.forward);
		}
		foreach (Transform block in g.transform)
		{
			block.gameObject.AddComponent(typeof(Block));
			Sound(block.gameObject, "overturn");
		}
		return g;
	}

	static GameObject TextPrefab()
	{
		GameObject g = Piece("Text");
		g.AddComponent(typeof(TextMesh));
		return g;
	}

	/// <summary>A plank of blocks that are not part of a room, growing to the right.</summary>
	static GameObject BridgePrefab()
	{
		GameObject g = Engine.Prefab("Bridge");
		g.AddComponent(typeof(Bridge));
		Plate(g, new Vector3(0.5f, 0, 0), Vector3.up, -Vector3.forward);
		return g;
	}

	static GameObject BridgeEmitterPrefab()
	{
		GameObject g = Piece("BridgeEmitter");
		GameObject ray = Engine.Prefab("BridgeRay");
		GameObject block = Look(Part(ray, "Bridge_ray", Vector3.zero));
		block.tag = "Block";
		block.layer = 8;
		Box(block, new Vector3(0.5f, 0, 0), new Vector3(1, 1, 0.2f));
		Device(g, ObjectType.bridge).bridgeRay = ray;
		Part(g, "BridgeEmitterPoint", new Vector3(0, 0, -0.12f));
		Part(g, "Collider", Vector3.zero);
		return g;
	}

	static GameObject LaserPrefab()
	{
		GameObject g = Piece("Laser");
		GameObject sparks = Effect("Scintille", "Untagged");
		Sound(sparks, "sparks");
		Device(g, ObjectType.laser).scintille = sparks;
		Part(g, "EmitterPoint", new Vector3(0, 0, 0.3f));
		return g;
	}

	static GameObject LaserReceiverPrefab()
	{
		GameObject g = Piece("LaserReceiver");
		Device(g, ObjectType.laserReceiver);
		GameObject point = Part(g, "Receiver_point", new Vector3(0, 0, 0.25f));
		((LaserReceiver)Add(point, typeof(LaserReceiver))).action = Action.direct;
		Box(point, Vector3.zero, new Vector3(0.6f, 1, 0.4f));
		Look(Part(g, "Led", new Vector3(0, 0, 0.1f)));
		return g;
	}

	/// <summary>The pad is tagged Block, so the hero's feet find it (ActiveObject.Teleporter).</summary>
	static GameObject TeleporterPrefab()
	{
		GameObject g = Engine.Prefab("Teleporter");
		g.tag = "Block";
		Device(g, ObjectType.teleporter);
		Box(g, new Vector3(0, 0, -0.06f), new Vector3(0.8f, 1, 0.12f));
		Look(Part(g, "Teleporter", Vector3.zero));
		Part(g, "Teleporter flash", Vector3.zero).AddComponent(typeof(ParticleSystem));
		return g;
	}

	/// <summary>Its thunder runs out along the device's forward for 2.45 units, from just inside the block, so the
	/// Linecast that kills (ThunderGenerator.MyUpdate) does not start inside a hero standing at the coil.</summary>
	static GameObject TeslaPrefab()
	{
		GameObject g = Engine.Prefab("Tesla");
		Device(g, ObjectType.tesla);
		Look(Part(g, "Coil", Vector3.zero));
		ThunderGenerator thunder = (ThunderGenerator)Add(Part(g, "ThunderGenerator", new Vector3(0, 0, -0.05f)), typeof(ThunderGenerator));
		thunder.target = Part(g, "Target", new Vector3(0, 0, 2.4f)).transform;
		return g;
	}

	static GameObject OverturnerEmitterPrefab()
	{
		GameObject g = Piece("OverturnerEmitter");
		Device(g, ObjectType.overturnRay).overturnBall = Effect("OverturnBall", "partri");
		Part(g, "OverturnBallEmitter", new Vector3(0, 0, 0.3f));
		return g;
	}

	/// <summary>A placeholder device, so it holds on to its block like the others.</summary>
	static GameObject SpikePrefab()
	{
		GameObject g = Piece("Spike");
		g.AddComponent(typeof(Spike));
		Device(g, ObjectType.placeholder);
		Box(g, new Vector3(0, 0, 0.1f), new Vector3(0.8f, 1, 0.3f));
		return g;
	}
}
