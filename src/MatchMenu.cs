/*
 * Shows the level of a turn-based match and lets the player play it or resign. Start runs as a
 * coroutine. It checks the connection and the Google Play Games login, posts the user id, match id
 * and encrypted token to the server, and reads the level and the opponent's time from the reply.
 * For a finished match it fetches a second record the same way and sets winner. OnGUI draws from
 * those fields, PlayLevel hands the level to the Level scene through the Levels statics, and Back
 * resigns an open match before returning to Menu.
 */
using UnityEngine;
using System.Collections;
using System.Xml;
using System;
using MyGooglePlay;
using GooglePlayGames.BasicApi.Multiplayer;

[Serializable]
public class MatchMenu : MonoBehaviour
{
	public Texture background;
	public Texture bgBorder;
	public GUIStyle style;
	public GUIStyle descStyle;
	public Texture hexagon;
	public Texture hexagonPressed;
	public Texture @lock;
	public int offset;
	public bool slideLeft;
	public bool slideRight;
	public float slideStart;
	private float slideSpeed = 4000f;
	public int stage = Levels.currentStage;
	public Vector2 touchStartPosition;
	private float swipeMin  = 100f;

	private string order = "newer";
	private string search = string.Empty;
	private int limit = 10;
	private UnityScript.Lang.Array levels = new UnityScript.Lang.Array();

	public int currentLevel = 1;
	bool internet_ok;
	bool noLevels = false;
	public Texture menuExitBG, menuExitYes, menuExitNo, menuExitYesPressed, menuExitNoPressed;
	bool inExit = false;


	Global global;



	public OnlineLevel c_level;
	public string opponent = string.Empty;
	public float opponentTime = 0;
	public string opponent2 = string.Empty;
	public float opponentTime2 = 0;
	public bool winner = false;

	public virtual IEnumerator Start()
	{
		// A won match goes straight back to Menu, clearing both flags so later scenes do not see
		// them.
		if (Levels.matchWon)
		{
			Levels.match = false;
			Levels.matchWon = false;
			Application.LoadLevel("Menu");
			yield break;
		}
		internet_ok = MyUtils.CheckForInternetConnection();
		Levels.isUserLevel = false;
		// Only PlayLevel plays in the match; whatever leaves this scene otherwise plays without it.
		Levels.match = false;
		Levels.backScene = "Menu";
		global = (Global)GameObject.FindGameObjectsWithTag("Global")[0].GetComponent(typeof(Global));
		if(!internet_ok){
			StartCoroutine(errMan());
			yield break;
		}else{
			((MyGPG)Global.global.GetComponent(typeof(MyGPG))).Login();
			if(!MyGPG.ok){
				StartCoroutine(errMan());
				yield break;
			}
		}
		if (MyGPG.ok)
		{
			XmlDocument xmlDoc = null;
			XmlNode root = null;
			xmlDoc = new XmlDocument();
			// With no resolver set, external references in the reply are not fetched.
			xmlDoc.XmlResolver = null;
			WWWForm form = new WWWForm();
			
			form.AddField("userid", MyGPG.id);
			form.AddField("game", MyGPG.match);
			form.AddField("token", Encryptation.Encrypt(MyGPG.myidtoken));
			
			WWW www = new WWW(Global.serverUrl + "getGame.php" , form);
			yield return www;
			// A failed or empty answer is shown as no connection.
			if (!string.IsNullOrEmpty(www.error) || string.IsNullOrEmpty(www.text)) {
				internet_ok = false;
				StartCoroutine(errMan());
				yield break;
			}
			MyGPG.asa = www.text;
			Debug.Log(www.text);
			
			xmlDoc.LoadXml(www.text); 
			XmlNodeList node = null;
			
			root = xmlDoc.DocumentElement;
			string query = "descendant::level";
			node = root.SelectNodes(query);
			// Each level element overwrites c_level, opponent and opponentTime, so with several
			// elements the last one is used. The id must parse as an integer, while rating, liked
			// and time fall back to 0.
			foreach (XmlNode n  in node)
			{
				
				int id = int.Parse(n.Attributes["id"].Value);
				int rating;
				if (!int.TryParse(n.Attributes["rating"].Value, out rating))
					rating = 0;
				int liked;
				if (!int.TryParse(n.Attributes["liked"].Value, out liked))
					liked = 0;
				c_level = new OnlineLevel(n.Attributes["name"].Value, id, n.Attributes["description"].Value, n.Attributes["author"].Value, n.Attributes["levelurl"].Value, n.Attributes["imageurl"].Value, rating, liked,0,0);
				opponent = n.Attributes["opponent"].Value;
				if (!float.TryParse(n.Attributes["time"].Value, out opponentTime))
					opponentTime = 0;
			}
			// Only a finished match gets the second request, sent for match2 and handled the same
			// way, and its record is compared with the first to decide winner.
			if (MyGPG.myMatch.Status == TurnBasedMatch.MatchStatus.Complete)
			{
				XmlDocument xmlDoc2 = null;
				XmlNode root2 = null;
				xmlDoc2 = new XmlDocument();
				xmlDoc2.XmlResolver = null;
				WWWForm form2 = new WWWForm();
				
				form2.AddField("userid", MyGPG.id);
				form2.AddField("game", MyGPG.match2);
				form2.AddField("token", Encryptation.Encrypt(MyGPG.myidtoken));
				
				WWW www2 = new WWW(Global.serverUrl + "getGame.php" , form2);
				yield return www2;
				if (!string.IsNullOrEmpty(www2.error) || string.IsNullOrEmpty(www2.text)) {
					internet_ok = false;
					StartCoroutine(errMan());
					yield break;
				}
				MyGPG.asa = www2.text;
				Debug.Log(www2.text);
				
				xmlDoc2.LoadXml(www2.text); 
				XmlNodeList node2 = null;
				
				root2 = xmlDoc2.DocumentElement;
				string query2 = "descendant::level";
				node2 = root2.SelectNodes(query2);
				foreach (XmlNode n in node2)
				{
					opponent2 = n.Attributes["opponent"].Value;
					if (!float.TryParse(n.Attributes["time"].Value, out opponentTime2))
						opponentTime2 = 0;
					// The lower time wins and a tie loses: when the second record's opponent is this
					// player, opponentTime2 must be the lower one; otherwise opponentTime must.
					if (n.Attributes["opponentid"].Value == MyGPG.id && opponentTime2 < opponentTime || n.Attributes["opponentid"].Value != MyGPG.id && !(opponentTime >= opponentTime2))
					{
						winner = true;
					}
					else
					{
						winner = false;
					}
				}
			}
		}
	}

	public virtual void Update()
	{
		c_level.urlToImage();
		// Input is ignored until both the connection and the login are good; errMan handles those
		// cases.
		if (!internet_ok || !MyGPG.ok)
			return;

		if (UnityEngine.Input.GetKeyDown("escape"))
		{SoundMan.Play(global.menuClick);
			// A finished match is left at once. An open one asks for confirmation first, since
			// leaving it resigns.
			if (MyGPG.myMatch.Status == TurnBasedMatch.MatchStatus.Complete)
				Back();
			else
			{
				inExit = true;
			}
		}
	}

	public virtual void OnGUI()
	{
		MyUtils.Resize();
		GUI.DrawTexture(new Rect(-100, 0, MyUtils.w + 200, MyUtils.h), background);
		if (internet_ok && MyGPG.ok)
		{
			if (MultitouchButtonUp(new Rect(212, 372, 76, 68), global.backButton, global.backButtonPressed))
			{
				if (MyGPG.myMatch.Status == TurnBasedMatch.MatchStatus.Complete)
					Back();
				else
				{
					inExit = true;
				}
			}

			GUI.Label(new Rect(325, 57, 150, 38), c_level.levelName, global.gtScoreStyle);
			GUI.Label(new Rect(400, 115, 200, 25), "by " + c_level.author, descStyle);

			// A white square 2 units larger on each side frames the level image.
			GUI.DrawTexture(new Rect(118, 148, 204, 204), global.whiteMat.mainTexture, ScaleMode.ScaleAndCrop);
			if (MultitouchButtonUp(new Rect(120, 150, 200, 200),c_level.image, c_level.image))
			{
				// The image doubles as a play button, but only while the match is still open.
				if (MyGPG.myMatch.Status != TurnBasedMatch.MatchStatus.Complete)
					PlayLevel();
			}

			// A finished match shows the outcome and both recorded times; an open one shows only
			// the opponent's time and a button to play.
			if (MyGPG.myMatch.Status == TurnBasedMatch.MatchStatus.Complete)
			{
				string str = string.Empty;
				
				if (winner)
					str = "winner";
				else
					str = "loser";
				GUI.Label(new Rect(360, 145, 200, 25), Language.localizedGlobalText(str), descStyle);
				GUI.Label(new Rect(360, 170, 200, 25), opponent + " " + MyUtils.TimeToString(opponentTime), descStyle);
				GUI.Label(new Rect(360, 195, 200, 25), opponent2 + " " + MyUtils.TimeToString(opponentTime2), descStyle);
				GUI.Label(new Rect(360, 220, 200, 100), c_level.description, descStyle);
			}
			else
			{
				GUI.Label(new Rect(360, 145, 200, 25), opponent + " " + MyUtils.TimeToString(opponentTime), descStyle);
				GUI.Label(new Rect(360, 170, 200, 150), c_level.description, descStyle);
				if (MultitouchButtonUp(new Rect(355, 366, 90, 80), global.continueButton, global.continueButtonPressed))
				{
					PlayLevel();
				}
			}
			GUI.DrawTexture(new Rect(-100, 0, MyUtils.w + 200, MyUtils.h), bgBorder);
		}
		if (inExit)
		{
			// Exit confirmation drawn over everything: No closes it, and Yes calls Back, which
			// resigns an open match.
			GUI.DrawTexture(new Rect(-100, 0, MyUtils.w + 200, MyUtils.h), Global.global.pauseOpacity);
			GUI.DrawTexture(new Rect(200, 191.6f, 400, 116.8f), menuExitBG);
			GUI.Label(new Rect(MyUtils.w / 2 - 125 , 215.6f, 250, 38), Language.localizedGlobalText("resign"), Global.global.gtScoreStyle);

			if (MultitouchButtonUp(new Rect(MyUtils.w / 2 - 83 - 49, 261.6f, 98, 90), menuExitNo, menuExitNoPressed))
			{
				inExit = false;
			}
			if (MultitouchButtonUp(new Rect(MyUtils.w / 2 + 83 - 49, 261.6f, 98, 90), menuExitYes, menuExitYesPressed))
			{
				Back();
			}
		}
	}

	public virtual void PlayLevel()
	{
		// Records this scene as the return target, marks the run as a match and passes the
		// opponent's time along with the level URL and id.
		Levels.backScene = Application.loadedLevelName;
		Levels.fromTheWeb = true;
		Levels.oldCurrentLevelName = string.Empty;
		Levels.currentLevelName = c_level.url;
		Levels.onlineId = c_level.id;
		Levels.liked = c_level.liked;
		Levels.match = true;
		Levels.opponentTime = opponentTime;
		print("id="+Levels.onlineId);
		UnityEngine.Application.LoadLevel("Level");
	}

	public virtual void Back()
	{
		// Resigning gives every other participant Win and this player Loss, each with placing 0,
		// then finishes the match with its current data. The scene change does not wait for
		// OnFinishingMatch.
		if (MyGPG.myMatch.Status != TurnBasedMatch.MatchStatus.Complete)
		{
			MatchOutcome outcome = new MatchOutcome();
			foreach(Participant p in MyGPG.myMatch.Participants)
			{
				MatchOutcome.ParticipantResult pr = MatchOutcome.ParticipantResult.None;
				int placing = 0;
				if(!p.ParticipantId.Equals(MyGPG.myMatch.SelfParticipantId))
				{
					pr = MatchOutcome.ParticipantResult.Win;
					
					outcome.SetParticipantResult(p.ParticipantId, pr, (uint)placing);
				}
				else
				{
					pr = MatchOutcome.ParticipantResult.Loss;
					
					outcome.SetParticipantResult(p.ParticipantId, pr, (uint)placing);
				}
			}
			
			
			GooglePlayGames.PlayGamesPlatform.Instance.TurnBased.Finish(MyGPG.myMatch, MyGPG.myMatch.Data, outcome, OnFinishingMatch);
		}

		UnityEngine.Application.LoadLevel("Menu");
	}

	public virtual void OnFinishingMatch(bool success)
	{
	}

	private bool Button(Rect rect, string text, GUIStyle style)
	{
		if (GUI.Button(rect, text, style)) {SoundMan.Play(global.menuClick);return true;} else return false;
	}


	private bool MultitouchButtonUp(Rect rect, Texture texture, Texture texturePressed)
	{
		// Besides the button press, this needs the size of offset to be under swipeMin, so a tap
		// that is part of a swipe is not taken.
		if (MyUtils.MultitouchButtonUp(rect, texture, texturePressed) && !(Mathf.Abs(offset) >= swipeMin)){SoundMan.Play(global.menuClick);return true;} else return false;

	}

	private IEnumerator errMan()
	{
		// Each failed check shows its dialog, waits for it to close, then loads Menu.
		if(!internet_ok){
			yield return StartCoroutine(Dialog.ShowDialog("NoConnection"));
			UnityEngine.Application.LoadLevel("Menu");
		}
		if(!MyGPG.ok){
			yield return StartCoroutine(Dialog.ShowDialog("NoLogin"));
			UnityEngine.Application.LoadLevel("Menu");
		}
		if(noLevels){
			yield return StartCoroutine(Dialog.ShowDialog("NoLevels"));
			UnityEngine.Application.LoadLevel("Menu");
		}
	}
	public virtual void Main()
	{
	}
}
