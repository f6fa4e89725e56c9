using System;
using UnityEngine;

/// <summary>
/// Options: audio on/off, language cycle and Play Games sign-in. Each change is stored at once
/// through Global.SaveOptions.
/// </summary>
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
		MenuOptions menu;
		menu = this;
		MyUtils.Resize();
		GUI.DrawTexture(new Rect((float) -100, (float) 0, MyUtils.w + 200, MyUtils.h), background);
		GUI.Label(new Rect((float) 325, (float) 57, (float) 150, (float) 38), Language.localizedText("title"), global.gtScoreStyle);
		if (menu.MultitouchButtonUp(new Rect((float) 362, (float) 372, (float) 76, (float) 68), global.backButton, global.backButtonPressed))
		{
			Back();
		}
		GUI.Label(new Rect((float) 175, (float) 150, (float) 150, (float) 38), Language.localizedGlobalText("audio"), global.whiteScoreStyleLeft);
		string audioText;
		audioText = string.Empty;
		if (global.audioOn)
		{
			audioText = "ON";
		}
		else
		{
			audioText = "OFF";
		}
		if (menu.Button(new Rect((float) 475, (float) 150, (float) 150, (float) 38), audioText, global.whiteScoreStyleRight))
		{
			global.audioOn = !global.audioOn;
			// Volume is applied first so the change is heard right away, then saved.
			global.ApplyVolume();
			global.SaveOptions();
		}
		GUI.Label(new Rect((float) 175, (float) 225, (float) 150, (float) 38), Language.localizedText("lang"), global.whiteScoreStyleLeft);
		int i;
		if (menu.Button(new Rect((float) 475, (float) 225, (float) 150, (float) 38), Language.languageName(), global.whiteScoreStyleRight))
		{
			// Moves to the next entry in langs, wrapping to the first after the last. If the
			// current language is not in the list, nothing changes.
			for (i = 0; i < global.langs.Length; i++)
			{
				if (global.langs[i] == global.language)
				{
					// Changing the loop index here is safe only because the loop breaks right
					// after.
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
		string loginText;
		loginText = string.Empty;
		// The label follows the current sign-in state, so it is read fresh on every frame.
		if (Social.localUser.authenticated)
		{
			loginText = "LOGOUT";
		}
		else
		{
			loginText = "LOGIN";
		}
		if (menu.Button(new Rect((float) 325, (float) 300, (float) 150, (float) 38), loginText, global.whiteScoreStyle))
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
