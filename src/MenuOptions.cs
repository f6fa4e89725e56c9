/*
 * Shows the options screen with three settings: audio, language and Play Games sign-in. Each
 * button changes state on the shared Global object. The audio and language buttons persist their
 * change with SaveOptions, and the audio button also reapplies the volume. Sign-in calls Login or
 * Logout on the MyGPG component attached to Global. Button labels are rebuilt every OnGUI pass
 * from the current state, so they always show the live value.
 */
using System;
using UnityEngine;

[Serializable]
public class MenuOptions : MonoBehaviour
{
	public Texture background;
	public GUIStyle style;
	private Global global;

	public virtual void Start()
	{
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
		GUI.Label(new Rect(175, 150, 150, 38), Language.localizedGlobalText("audio"), global.whiteScoreStyleLeft);
		// The label shows the current state, and a press flips it.
		string audioText = string.Empty;
		if (global.audioOn)
		{
			audioText = "ON";
		}
		else
		{
			audioText = "OFF";
		}
		if (Button(new Rect(475, 150, 150, 38), audioText, global.whiteScoreStyleRight))
		{
			global.audioOn = !global.audioOn;
			global.ApplyVolume();
			global.SaveOptions();
		}
		GUI.Label(new Rect(175, 225, 150, 38), Language.localizedText("lang"), global.whiteScoreStyleLeft);
		int i;
		if (Button(new Rect(475, 225, 150, 38), Language.languageName(), global.whiteScoreStyleRight))
		{
			// Cycles to the next language: find the current one in langs, step forward one and
			// wrap past the end. Example: with three languages and the current one at index 2, i
			// becomes 3 and wraps to 0. If the current language is not in langs, nothing changes
			// and nothing is saved.
			for (i = 0; i < global.langs.Length; i++)
			{
				if (global.langs[i] == global.language)
				{
					i++;
					if (i >= global.langs.Length)
					{
						i = 0;
					}
					global.language = global.langs[i];
					global.SaveOptions();
					break;
				}
			}
		}
		string loginText = string.Empty;
		if (Social.localUser.authenticated)
		{
			loginText = "LOGOUT";
		}
		else
		{
			loginText = "LOGIN";
		}
		// The label and the action both read authenticated at the moment of the press, so the
		// button acts as a sign-in toggle.
		if (Button(new Rect(325, 300, 150, 38), loginText, global.whiteScoreStyle))
		{
			if (Social.localUser.authenticated)
			{
				((MyGPG) global.GetComponent(typeof(MyGPG))).Logout();
			}
			else
			{
				((MyGPG) global.GetComponent(typeof(MyGPG))).Login();
			}
		}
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
