/*
 * Credits screen: it draws the localized title and text, a button that opens the studio's web page
 * and a back button. The back button and Escape both return to Menu.
 */
using UnityEngine;
using System;

[Serializable]
public class MenuCredits : MonoBehaviour
{
	public Texture background;
	public GUIStyle style;

	private Global global;

	public virtual void Start()
	{
		// Takes the Global component from the first object tagged Global, which supplies the
		// styles, the back button textures and the click sound.
		global = (Global)GameObject.FindGameObjectsWithTag("Global")[0].GetComponent(typeof(Global));
	}

	public virtual void Update()
	{
		if (UnityEngine.Input.GetKeyDown("escape"))
		{SoundMan.Play(global.menuClick);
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

		GUI.Label(new Rect(50, 120, 700, 200), Language.localizedText("text"), style);
		if (Button(new Rect(50, 320, 700, 50), "www.studio.example", style))
		{
			UnityEngine.Application.OpenURL("http://www.studio.example");
		}
	}

	public virtual void Back()
	{
		UnityEngine.Application.LoadLevel("Menu");
	}

	private bool Button(Rect rect, string text, GUIStyle style)
	{
		// Plays the click sound only on the frame the button reports a click.
		if (GUI.Button(rect, text, style)) {SoundMan.Play(global.menuClick);return true;} else return false;
	}

	private bool MultitouchButtonUp(Rect rect, Texture texture, Texture texturePressed)
	{
		if (MyUtils.MultitouchButtonUp(rect, texture, texturePressed)){SoundMan.Play(global.menuClick);return true;} else return false;
	}

	public virtual void Main()
	{
	}
}
