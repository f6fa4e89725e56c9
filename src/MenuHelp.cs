using System;
using UnityEngine;

/// <summary>
/// Help screen: a title, one block of localized text and a back button, drawn in the 800x500
/// virtual space that MyUtils.Resize sets up.
/// </summary>
[Serializable]
public class MenuHelp : MonoBehaviour
{
	public Texture background;
	public GUIStyle style;
	private Global global;

	public virtual void Start()
	{
		// Takes the first object tagged "Global"; the scene must hold one, or indexing the empty
		// array throws.
		global = (Global) GameObject.FindGameObjectsWithTag("Global")[0].GetComponent(typeof(Global));
	}

	public virtual void Update()
	{
		// The Android back key arrives as "escape", so the hardware back button and the on-screen
		// one both return to the main menu.
		if (Input.GetKeyDown("escape"))
		{
			SoundMan.Play(global.menuClick);
			Back();
		}
	}

	public virtual void OnGUI()
	{
		MenuHelp menu;
		menu = this;
		MyUtils.Resize();
		// The texture reaches 100 units past each side so wider screens, where the virtual area is
		// centred, show no bare bars.
		GUI.DrawTexture(new Rect((float) -100, (float) 0, MyUtils.w + 200, MyUtils.h), background);
		GUI.Label(new Rect((float) 325, (float) 57, (float) 150, (float) 38), Language.localizedText("title"), global.gtScoreStyle);
		if (menu.MultitouchButtonUp(new Rect((float) 362, (float) 372, (float) 76, (float) 68), global.backButton, global.backButtonPressed))
		{
			Back();
		}
		GUI.Label(new Rect((float) 50, (float) 150, (float) 700, (float) 250), Language.localizedText("text"), style);
	}

	public virtual void Back()
	{
		Application.LoadLevel("Menu");
	}

	private bool Button(Rect rect, string text, GUIStyle style)
	{
		int result;
		if (GUI.Button(rect, text, style))
		{
			SoundMan.Play(global.menuClick);
			result = 1;
		}
		else
		{
			result = 0;
		}
		return result != 0;
	}

	/// <summary>
	/// Wraps the shared touch button so a release inside the rect also plays the click sound.
	/// </summary>
	private bool MultitouchButtonUp(Rect rect, Texture texture, Texture texturePressed)
	{
		int result;
		if (MyUtils.MultitouchButtonUp(rect, texture, texturePressed))
		{
			SoundMan.Play(global.menuClick);
			result = 1;
		}
		else
		{
			result = 0;
		}
		return result != 0;
	}

	public virtual void Main()
	{
	}
}
