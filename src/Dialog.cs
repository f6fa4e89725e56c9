/*
 * Shows a modal GUI dialog on the main camera. ShowDialog and FreeDialog add the component and
 * fill its title and text. They then wait frame by frame until Escape or the OK button sets exit,
 * and destroy it. With small set, a smaller panel shows localized text for messageCode, and its
 * buttons disable the component instead of setting exit.
 */
using System;
using UnityEngine;
using System.Collections;

[Serializable]
public class Dialog : MonoBehaviour
{
	private Global global;
	public string messageCode = "";
	public bool exit = false;
	public string title = "";
	public string text = "";
	
	public bool small = false;
	public Texture smallBg;
	public Texture buttonBorder;
	
	/// <summary>
	/// Switches the small panel to yes, no and later buttons.
	/// </summary>
	public bool yesnolater = false;
	
	public virtual void Start ()
	{
		global = Global.global;
	}
	
	public virtual void Update ()
	{
		if(Input.GetKeyDown("escape"))
		{
			SoundMan.Play(global.menuClick);
			Back();
		}
	}
	
	public virtual void OnGUI ()
	{
		// A very low depth draws this GUI above OnGUI calls with higher depth.
		GUI.depth = -100000;
		
		MyUtils.Resize();
		// Full background extends 100 px past each horizontal edge.
		if(!small)
		{
			//sfondo
			GUI.DrawTexture(new Rect(-100, 0, MyUtils.w + 200, MyUtils.h), global.menuBg);
			
			GUI.Label(new Rect(325, 57, 150, 38), title, global.gtScoreStyle);
			
			//exit button
			if(MultitouchButtonUp(new Rect(362, 372, 76, 68), global.okButton, global.okButtonPressed))
			    Back();
			GUI.Label(new Rect(50, 150, 700, 250), text, global.whiteScoreStyle);
		}
		else
		{
			//sfondo
			GUI.DrawTexture(new Rect(150, 150, MyUtils.w - 300, MyUtils.h - 300), smallBg);
			
			GUI.Label(new Rect(325, 57, 150, 38), title, global.gtScoreStyle);
			
			// 3 buttons, yes no later
			if(yesnolater)
			{
				// Yes and No both store noMoreRateUs as 1, and Yes also opens an external page;
				// Later only hides the dialog and leaves the preference unset.
				if(GUI.Button(new Rect(175, 314, 150, 68), Language.localizedGlobalText("yes"), global.whiteScoreStyle))
				{
					PlayerPrefs.SetInt("noMoreRateUs", 1);
					Application.OpenURL("https://play.google.com/store/apps/details?id=YOUR_APP_ID");
					enabled = false;
				}
				if(GUI.Button(new Rect(325, 314, 150, 68), Language.localizedGlobalText("no"), global.whiteScoreStyle))
				{
					PlayerPrefs.SetInt("noMoreRateUs", 1);
					enabled = false;
				}
				if(GUI.Button(new Rect(475, 314, 150, 68), Language.localizedGlobalText("later"), global.whiteScoreStyle))
					enabled = false;
			}
			else
			{
				//exit button
				if(MultitouchButtonUp(new Rect(362, 314, 76, 68), global.okButton, global.okButtonPressed))
				    enabled = false;
			}
			GUI.Label(new Rect(50, 200, 700, 250), Language.localizedGlobalText(messageCode), global.whiteScoreStyle);
		}
	}
	
	public virtual void Back ()
	{
		exit = true;
	}
	
	/// <summary>
	/// Text button that plays the menu click when pressed.
	/// </summary>
	private bool Button(Rect rect, string text, GUIStyle style)
	{
		if(GUI.Button(rect, text, style))
		{
			SoundMan.Play(global.menuClick);
			return true;
		}
		return false;
	}
	
	/// <summary>
	/// Wraps MyUtils.MultitouchButtonUp and plays the menu click when it reports a press.
	/// </summary>
	private bool MultitouchButtonUp(Rect rect, Texture texture, Texture texturePressed)
	{
		if(MyUtils.MultitouchButtonUp(rect, texture, texturePressed))
		{
			SoundMan.Play(global.menuClick);
			return true;
		}
		return false;
	}
	
	/// <summary>
	/// Title and text come from the localized message table for msgCode; the component is destroyed
	/// once exit turns true.
	/// </summary>
	public static IEnumerator ShowDialog(string msgCode)
	{
		Dialog dlg = (Dialog)Camera.main.gameObject.AddComponent(typeof(Dialog));
		dlg.title = Language.localizedMsgText(msgCode, "title");
		dlg.text = Language.localizedMsgText(msgCode, "text");
		while(!dlg.exit)
			yield return null;
		Destroy(dlg);
	}
	
	public static IEnumerator FreeDialog(string _title, string _text)
	{
		Dialog dlg = (Dialog)Camera.main.gameObject.AddComponent(typeof(Dialog));
		dlg.title = _title;
		dlg.text = _text;
		while(!dlg.exit)
			yield return null;
		Destroy(dlg);
	}
}
