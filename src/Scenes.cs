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
		Add(global, typeof(Global));
		global.AddComponent(typeof(MyGPG));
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

	static void LevelEditor()
	{
		Scene(typeof(levelEditor), typeof(LevelLoad));
	}

	static void Level()
	{
		Scene(typeof(Level), typeof(LevelLoad));
	}
}
