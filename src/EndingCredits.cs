/*
 * Shows nScritte localized captions, "text1", "text2" and so on, one after another, each fading in
 * and out over permanenza seconds. Returns to the Menu scene when the last caption ends or when
 * Escape is pressed. On start it sets the shared Global's endnessFactor to 0, which turns off its
 * audio noise, and destroys the object tagged Music.
 */
using UnityEngine;
using System;

[Serializable]
public class EndingCredits : MonoBehaviour
{
	public Texture background;
	public GUIStyle style;
	public float nScritte = 4;
	public float permanenza = 3;

	Global global;


	public virtual void Start ()
	{
		global = (Global) GameObject.FindGameObjectsWithTag("Global")[0].GetComponent(typeof(Global));
		Global.global.endnessFactor = 0;
		Destroy(GameObject.FindGameObjectWithTag("Music"));
	}
	
	public virtual void  Update ()
	{
		if (Input.GetKeyDown("escape")) {
			SoundMan.Play(global.menuClick);
			Back ();
		}
		// With the defaults of 4 captions at 3 seconds each, the credits leave after 12 seconds.
		if (Time.timeSinceLevelLoad > nScritte * permanenza) {
			Back();
		}
	}

	public virtual void OnGUI ()
	{
		MyUtils.Resize ();

		// Each caption's slot is split into thirds: fade in, full alpha, fade out. For example,
		// with permanenza 3 and i = 1, t = 3.5 gives alpha 0.5, t = 4.5 gives 1, and t = 5.5 gives
		// 1 - (5.5 - 5) / 1 = 0.5. Every caption is drawn in the same rectangle with its own
		// alpha.
		for (int i= 0; i<nScritte; i++)
		{
			if (Time.timeSinceLevelLoad < permanenza * i + permanenza/3 * 1)
			{
				float alpha = (Time.timeSinceLevelLoad - permanenza * i) / (permanenza/3);
				Color col = GUI.color;
				col.a = alpha;
				GUI.color = col;
			}
			else if (Time.timeSinceLevelLoad < permanenza * i + permanenza/3 * 2)
			{
				int alpha = 1;
				Color col = GUI.color;
				col.a = alpha;
				GUI.color = col;
			}
			else if (Time.timeSinceLevelLoad < permanenza * i + permanenza/3 * 3)
			{
				float alpha = (1 - (Time.timeSinceLevelLoad - (permanenza * i + permanenza/3 * 2) ) / (permanenza/3) );
				Color col = GUI.color;
				col.a = alpha;
				GUI.color = col;
			}

			else
			{
				int alpha = 0;
				Color col = GUI.color;
				col.a = alpha;
				GUI.color = col;
			}
			GUI.Label(new Rect(50, 120, 700, 200), Language.localizedText("text" + (i+1) ), style);
		}

	}

	public virtual void Back()
	{
		Application.LoadLevel("Menu");
	}

	bool Button (Rect rect, string text, GUIStyle style)
	{
		if (GUI.Button (rect, text, style)) {
			SoundMan.Play(global.menuClick);
			return true;
		}

		return false;
	}

	bool MultitouchButtonUp (Rect rect, Texture texture, Texture texturePressed)
	{
		if (MyUtils.MultitouchButtonUp (rect, texture, texturePressed)) {
			SoundMan.Play(global.menuClick);
			return true;
		}

		return false;
	}
}
