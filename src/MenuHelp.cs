/*
 * Shows a help screen. Each OnGUI pass scales the GUI to the 800x500 canvas and draws the
 * background, a localized title and text, and a back button. The back button and the escape key
 * both return to the Menu scene, and the escape key also plays the click sound.
 */
using System;
using UnityEngine;

[Serializable]
public class MenuHelp : MonoBehaviour
{
	public Texture background;
	public GUIStyle style;
	private Global global;

	public virtual void Start()
	{
		// Global is taken from the first object tagged Global and cached; later calls read styles,
		// button textures and the click sound from it, so Start must run before any of them.
		global = (Global) GameObject.FindGameObjectsWithTag("Global")[0].GetComponent(typeof(Global));
	}

	public virtual void Update()
	{
		if (Input.GetKeyDown("escape"))
		{
			SoundMan.Play(global.menuClick);
			Back();
		}
	}

	public virtual void OnGUI()
	{
		MyUtils.Resize();
		GUI.DrawTexture(new Rect(-100, 0, MyUtils.w + 200, MyUtils.h), background);
		GUI.Label(new Rect(325, 57, 150, 38), Language.localizedText("title"), global.gtScoreStyle);
		if (MultitouchButtonUp(new Rect(362, 372, 76, 68), global.backButton, global.backButtonPressed))
		{
			Back();
		}
		GUI.Label(new Rect(50, 150, 700, 250), Language.localizedText("text"), style);
	}

	public virtual void Back()
	{
		Application.LoadLevel("Menu");
	}

	private bool Button(Rect rect, string text, GUIStyle style)
	{
		if (GUI.Button(rect, text, style))
		{
			SoundMan.Play(global.menuClick);
			return true;
		}
		return false;
	}

	private bool MultitouchButtonUp(Rect rect, Texture texture, Texture texturePressed)
	{
		if (MyUtils.MultitouchButtonUp(rect, texture, texturePressed))
		{
			SoundMan.Play(global.menuClick);
			return true;
		}
		return false;
	}

	public virtual void Main()
	{
	}
}
