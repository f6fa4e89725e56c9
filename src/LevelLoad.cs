/*
 * On Awake, a coroutine clears the editor elements and id counter, then loads the current level,
 * or TestTrial once when loadOld is set. Levels.ready stays false and the global loading flag
 * stays true until that load ends.
 */
using UnityEngine;
using System.Collections;
using System;

[Serializable]
public class LevelLoad : MonoBehaviour
{
	[NonSerialized]
	public static bool loadOld = false;

	public virtual void Awake()
	{
		StartCoroutine(MyAwake());
	}

	public virtual IEnumerator MyAwake()
	{
		Levels.ready = false;
		Global.global.loading = true;
		EditorElement.nextId = 0;
		EditorElement.elements.Clear();
		string levelname = Levels.currentLevelName;
		if (loadOld)
		{
			levelname = "TestTrial";
			// The flag is used once, so the next load goes back to the current level name.
			loadOld = false;
		}
		
		yield return StartCoroutine(XmlLevelHandler.XmlLevelLoad(levelname, Levels.isUserLevel));
		Global.global.loading = false;
		Levels.ready = true;
	}

	public virtual void Start()
	{
	}

	public virtual void Main()
	{
	}
}
