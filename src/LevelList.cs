/*
 * Lists the level files saved under the persistent data folder, lets the player scroll them by
 * dragging, and opens the chosen one in the level editor. Start collects the names once, Update
 * turns drags into a clamped scroll offset, and OnGUI lays the rows out from that offset. A row
 * opens only if the drag that ended on it moved less than 5 units, so a scroll is not taken as a
 * tap.
 */
using UnityEngine;
using System.IO;
using System;

[Serializable]
public class LevelList : MonoBehaviour
{
	public bool web;

	private UnityScript.Lang.Array fileNames = new UnityScript.Lang.Array();

	private Global global;
	public float offset;
	public float startOffset;
	public float startY;
	public float currentOffset;
	public Texture background;
	public Texture bgBorder;
	private float maxOffset;

	public virtual void Start()
	{
		global = (Global)GameObject.FindGameObjectsWithTag("Global")[0].GetComponent(typeof(Global));
		DirectoryInfo dir = new DirectoryInfo(Application.persistentDataPath + "/Levels/");
		// Only .xml files are read, and the Levels folder must exist, since GetFiles throws when
		// it does not.
		FileInfo[] info = dir.GetFiles("*.xml");
		foreach (FileInfo f in info)
		{
			if (RemoveExtension(f.Name) != "TestTrial")
				fileNames.Push(RemoveExtension(f.Name));
		}

		// Rows are 50 units tall and five fit without scrolling, so 8 files allow an offset of up
		// to 150; five or fewer give 0 and the list stays put.
		maxOffset = fileNames.length * 50 - 250;
		if (!(maxOffset >= 0))
			maxOffset = 0;
	}

	public virtual void Update()
	{
		if (UnityEngine.Input.GetKeyDown("escape"))
		{SoundMan.Play(global.menuClick);
			Back();
		}
		
		if (UnityEngine.Input.GetMouseButtonDown(0))
		{
			startOffset = offset;
			startY = UnityEngine.Input.mousePosition.y / Screen.height * MyUtils.h;
		}
		
		if (UnityEngine.Input.GetMouseButton(0))
		{
			// This also runs on the press frame, where it gives 0, so currentOffset holds the
			// latest drag's distance when a row reports its click on release.
			currentOffset = UnityEngine.Input.mousePosition.y / Screen.height * MyUtils.h - startY;
			offset = startOffset + currentOffset;
		}
		
		if (!(offset >= 0))
			offset = 0;
		if (!(offset <= maxOffset))
			offset = maxOffset;
	}

	public virtual void OnGUI()
	{
		MyUtils.Resize();
		GUI.DrawTexture(new Rect(-100, 0, MyUtils.w + 200, MyUtils.h), background);

		for (int i = 0; i < fileNames.length; i++)
		{
			// Row i sits at 130 + 50*i, moved up by offset; only rows strictly between 100 and 350
			// are clickable, and the others are drawn as plain labels.
			float y = 130 + 50 * i - offset;
			if (y <= 100 || y >= 350)
				GUI.Label(new Rect(MyUtils.w / 2 - 150, y, 300, 50), fileNames[i].ToString(), global.whiteScoreStyle);
			else
			{
				if (Button(new Rect(MyUtils.w / 2 - 150, y, 300, 50), (string)fileNames[i], global.whiteScoreStyle))
				{
					if (!(Mathf.Abs(currentOffset) >= 5))
					{
						Levels.fromTheWeb = false;
						Levels.oldCurrentLevelName = string.Empty;
						Levels.currentLevelName = (string)fileNames[i];
						UnityEngine.Application.LoadLevel("levelEditor");
					}
				}
			}
		}
		GUI.DrawTexture(new Rect(-100, 0, MyUtils.w + 200, MyUtils.h), bgBorder);
		GUI.Label(new Rect(325, 57, 150, 38), Language.localizedGlobalText("loadlevel"), global.gtScoreStyle);
		if (MultitouchButtonUp(new Rect(362, 372, 76, 68), global.backButton, global.backButtonPressed))
		{
			Back();
		}
	}
	
	public virtual void Back()
	{
		if (web)
			UnityEngine.Application.LoadLevel("menuLevel");
		else
			UnityEngine.Application.LoadLevel("levelEditor");
	}

	/// <summary>
	/// Displays a button and if clicked returns true
	/// </summary>
	/// <param name="rect">The button's position and size.</param>
	/// <param name="text">The text to show.</param>
	/// <param name="style">The graphics.</param>
	private bool Button(Rect rect, string text, GUIStyle style)
	{
		if (GUI.Button(rect, text, style)) {SoundMan.Play(global.menuClick);return true;} else return false;
	}
	
	private bool MultitouchButtonUp(Rect rect, Texture texture, Texture texturePressed)
	{
		if (MyUtils.MultitouchButtonUp(rect, texture, texturePressed)){SoundMan.Play(global.menuClick);return true;} else return false;
	}
	
	
	private string RemoveExtension(string name)
	{
		// Cuts at the last dot, so "a.b.xml" gives "a.b"; a name without a dot is returned as is.
		var index = name.LastIndexOf(".");
		return index < 0 ? name : name.Substring(0, index);
	}

	public virtual void Main()
	{
	}
}
