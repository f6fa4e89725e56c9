/*
 * Shows the custom-levels hub. Besides the back button, it offers three texture buttons: the
 * online level browser, the level editor scene, and accepting a turn-based match from the Google
 * Play Games inbox through MyGPG.OnMatchStarted. Start records this scene in Levels.backScene and
 * caches Global. The border texture is drawn last so it sits over all the buttons.
 */
using System;
using GooglePlayGames;
using GooglePlayGames.BasicApi.Multiplayer;
using UnityEngine;

[Serializable]
public class MenuOnline : MonoBehaviour
{
	public Texture background;
	public Texture bgBorder;
	public GUIStyle style;
	public Texture onlineButton;
	public Texture onlineButtonPressed;
	public Texture editorButton;
	public Texture editorButtonPressed;
	public Texture matchButton;
	public Texture matchButtonPressed;
	private Global global;

	public virtual void Start()
	{
		Levels.backScene = "menuOnline";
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
		if (MultitouchButtonUp(new Rect(362, 372, 76, 68), global.backButton, global.backButtonPressed))
		{
			Back();
		}
		GUI.Label(new Rect(325, 57, 150, 38), Language.localizedGlobalText("customlevels"), global.gtScoreStyle);
		if (MultitouchButtonUp(new Rect(290, 140, 220, 220), onlineButton, onlineButtonPressed))
		{
			// The browser query is reset before loading: highest rated, no search text or
			// criterion, a limit of 100, starting at entry 0. Any earlier search therefore does
			// not carry over.
			OnlineLevelMenu.order = "highrating";
			OnlineLevelMenu.search = string.Empty;
			OnlineLevelMenu.crit = string.Empty;
			OnlineLevelMenu.limit = 100;
			OnlineLevelMenu.currentLevel = 0;
			Application.LoadLevel("onlineLevelMenu");
		}
		if (MultitouchButtonUp(new Rect(100, 160, 180, 180), editorButton, editorButtonPressed))
		{
			Application.LoadLevel("levelEditor");
		}
		if (MultitouchButtonUp(new Rect(520, 160, 180, 180), matchButton, matchButtonPressed))
		{
			// Opens the Play Games match inbox; the callback receives a success flag and the
			// accepted match.
			PlayGamesPlatform.Instance.TurnBased.AcceptFromInbox(new Action<bool, TurnBasedMatch>(MyGPG.OnMatchStarted));
		}
		// Drawn after every button, so the border overlaps them rather than the reverse.
		GUI.DrawTexture(new Rect(-100, 0, MyUtils.w + 200, MyUtils.h), bgBorder);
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
