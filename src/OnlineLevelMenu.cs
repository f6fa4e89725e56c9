/*
 * Browses server levels one at a time. Start checks the connection and the Play Games login.
 * GetLevels then posts the player id, the encrypted token and the static query fields to
 * getLevels.php, and turns each level element of the XML reply into an OnlineLevel. OnGUI shows
 * the level at currentLevel with buttons to step, search or play. PlayLevel hands the choice to
 * the Level scene through Levels' static fields, and errMan turns failures into a dialog and a
 * return to menuOnline.
 */
using UnityEngine;
using System.Collections;
using System.Xml;
using System;

[Serializable]
public class OnlineLevelMenu : MonoBehaviour
{
	public Texture background;
	public Texture bgBorder;
	public GUIStyle descStyle;

	[NonSerialized]
	public static string order = "highrating", search = string.Empty, crit = string.Empty;
	[NonSerialized]
	public static int limit = 100, currentLevel = 0;

	/// <summary>
	/// Holds OnlineLevel items in reply order and is replaced on each fetch; Update and OnGUI cast
	/// them back by index.
	/// </summary>
	private UnityScript.Lang.Array levels = new UnityScript.Lang.Array();
	private string searchText = string.Empty;
	bool internet_ok;
	bool noLevels = false;

	Global global;

	public virtual IEnumerator Start()
	{
		internet_ok = MyUtils.CheckForInternetConnection();
		Levels.isUserLevel = false;
		global = (Global)GameObject.FindGameObjectsWithTag("Global")[0].GetComponent(typeof(Global));
		// Without a connection or a Play Games login, errMan shows a dialog and leaves the scene.
		if(!internet_ok){
			// Start ends here with levels empty, so OnGUI draws only the background, the back
			// button and the border while the dialog shows.
			StartCoroutine(errMan());
			yield break;
		}else{
			((MyGPG)Global.global.GetComponent(typeof(MyGPG))).Login();
			// MyGPG.ok is read right after Login with no wait, so this depends on the
			// authentication callback having already run.
			if(!MyGPG.ok){
				StartCoroutine(errMan());
				yield break;
			}
		}
		searchText = search;
		yield return StartCoroutine(GetLevels());
	}

	private IEnumerator GetLevels()
	{
		XmlDocument xmlDoc = new XmlDocument();
		// With no resolver, the parser does not fetch external DTDs or entities that the reply
		// refers to.
		xmlDoc.XmlResolver = null;
		WWWForm form = new WWWForm();

		form.AddField("userid", MyGPG.id);
		form.AddField("token", Encryptation.Encrypt(MyGPG.myidtoken));
		form.AddField("order", order);
		form.AddField("search", search);
		form.AddField("crit", crit);
		form.AddField("limit", limit);

		WWW www = new WWW(Global.serverUrl + "getLevels.php", form);
		yield return www;
		Debug.Log(www.text);

		levels = new UnityScript.Lang.Array();
		xmlDoc.LoadXml(www.text);
		foreach (XmlNode n in xmlDoc.DocumentElement.SelectNodes("descendant::level"))
		{
			int rating, liked, finished;
			float besttime;
			// A value that does not parse gives 0, while the id uses int.Parse and throws instead;
			// Program sets the invariant culture, so besttime "12.5" reads as 12.5.
			int.TryParse(n.Attributes["rating"].Value, out rating);
			int.TryParse(n.Attributes["liked"].Value, out liked);
			float.TryParse(n.Attributes["besttime"].Value, out besttime);
			int.TryParse(n.Attributes["finished"].Value, out finished);
			levels.Push(new OnlineLevel(n.Attributes["name"].Value, int.Parse(n.Attributes["id"].Value), n.Attributes["description"].Value, n.Attributes["author"].Value, n.Attributes["levelurl"].Value, n.Attributes["imageurl"].Value, rating, liked, besttime, finished));
		}
		if (levels.length == 0)
		{
			// noLevels makes errMan show the NoLevels dialog and leave for menuOnline.
			noLevels = true;
			StartCoroutine(errMan());
		}
		// The list may have shrunk since the index was kept.
		else if (currentLevel >= levels.length)
			currentLevel = levels.length - 1;
	}

	public virtual void Update()
	{
		// Only the shown level's image is requested, and urlToImage returns early once it has one.
		if (levels.length > 0)
			((OnlineLevel)levels[currentLevel]).urlToImage();
		if (UnityEngine.Input.GetKeyDown("escape"))
		{
			SoundMan.Play(global.menuClick);
			Back();
		}
	}

	public virtual void OnGUI()
	{
		MyUtils.Resize();
		GUI.DrawTexture(new Rect(-100, 0, MyUtils.w + 200, MyUtils.h), background);
		if (MultitouchButtonUp(new Rect(212, 372, 76, 68), global.backButton, global.backButtonPressed))
			Back();
		if (levels.length > 0)
		{
			OnlineLevel level = (OnlineLevel)levels[currentLevel];
			GUI.Label(new Rect(325, 57, 150, 38), level.levelName, global.gtScoreStyle);
			GUI.Label(new Rect(400, 115, 200, 25), "by " + level.author, descStyle);

			// A white square two units larger on each side frames the 200 by 200 image button.
			GUI.DrawTexture(new Rect(118, 148, 204, 204), global.whiteMat.mainTexture, ScaleMode.ScaleAndCrop);
			if (MultitouchButtonUp(new Rect(120, 150, 200, 200), level.image, level.image))
				PlayLevel(level);

			GUI.DrawTexture(new Rect(360, 145, 25, 25), global.likeButtonLiked);
			GUI.Label(new Rect(390, 145, 170, 25), level.rating.ToString(), descStyle);
			GUI.Label(new Rect(360, 170, 200, 25), Language.localizedGlobalText("besttime") + " " + MyUtils.TimeToString(level.bestTime), descStyle);
			GUI.Label(new Rect(360, 195, 200, 125), level.description, descStyle);
			if (MultitouchButtonUp(new Rect(355, 366, 90, 80), global.continueButton, global.continueButtonPressed))
				PlayLevel(level);

			// The && skips drawing the up button on the first level, and the down button on the
			// last.
			if (currentLevel > 0 && MultitouchButtonUp(new Rect(620, 150, 76, 68), global.upButton, global.upButtonPressed))
				currentLevel--;
			if (currentLevel < levels.length - 1 && MultitouchButtonUp(new Rect(620, 240, 76, 68), global.downButton, global.downButtonPressed))
				currentLevel++;

			searchText = GUI.TextField(new Rect(470, 390, 150, 25), searchText);
			if (MultitouchButtonUp(new Rect(630, 372, 76, 68), global.searchButton, global.searchButtonPressed))
			{
				// A search keeps order, crit and limit, starts again from the first result and
				// fetches again.
				search = searchText;
				currentLevel = 0;
				StartCoroutine(GetLevels());
			}
		}
		GUI.DrawTexture(new Rect(-100, 0, MyUtils.w + 200, MyUtils.h), bgBorder);
	}

	public virtual void PlayLevel(OnlineLevel level)
	{
		// Levels' static fields carry the choice into the Level scene; currentLevelName takes the
		// level's url, not its name.
		Levels.backScene = "onlineLevelMenu";
		Levels.fromTheWeb = true;
		Levels.match = false;
		Levels.isUserLevel = false;
		Levels.oldCurrentLevelName = string.Empty;
		Levels.currentLevelName = level.url;
		Levels.onlineId = level.id;
		Levels.liked = level.liked;
		Levels.bestTime = level.bestTime;
		UnityEngine.Application.LoadLevel("Level");
	}

	public virtual void Back()
	{
		UnityEngine.Application.LoadLevel("menuOnline");
	}

	private bool MultitouchButtonUp(Rect rect, Texture texture, Texture texturePressed)
	{
		if (MyUtils.MultitouchButtonUp(rect, texture, texturePressed)){SoundMan.Play(global.menuClick);return true;} else return false;
	}

	private IEnumerator errMan()
	{
		// These checks run in order, and each one that fails shows a dialog and then goes back
		// to the online menu.
		if(!internet_ok){
			yield return StartCoroutine(Dialog.ShowDialog("NoConnection"));
			UnityEngine.Application.LoadLevel("menuOnline");
		}
		if(!MyGPG.ok){
			yield return StartCoroutine(Dialog.ShowDialog("NoLogin"));
			UnityEngine.Application.LoadLevel("menuOnline");
		}
		// noLevels is set only by GetLevels, on a reply with no level elements.
		if(noLevels){
			yield return StartCoroutine(Dialog.ShowDialog("NoLevels"));
			UnityEngine.Application.LoadLevel("menuOnline");
		}
	}
}
