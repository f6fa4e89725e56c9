/*
 * Main menu: it fades in over dissolveTime, offers buttons that load other scenes, shows a
 * purchase button for removing ads and has an exit confirmation that quits the application. Start
 * also counts launches in PlayerPrefs to decide when to show the rate-us panel.
 */
using UnityEngine;
using System;
using MyGooglePlay;

[Serializable]
public class Menu : MonoBehaviour
{
	public Texture background;
	public GUIStyle style;
	public Global global;
	public float dissolveTime = 0.3f;
	public Texture playButton;
	public Texture optionButton;
	public Texture helpButton;
	public Texture creditsButton;
	public Texture exitButton;
	public Texture playButtonPressed;
	public Texture optionButtonPressed;
	public Texture helpButtonPressed;
	public Texture creditsButtonPressed;
	public Texture exitButtonPressed;
	public Texture menuExitBG;
	public Texture menuExitYes, menuExitNo, menuExitYesPressed, menuExitNoPressed;

	public GameObject rateUsGUI;
	bool inExit = false;

	public virtual void Start()
	{

		global = (Global)GameObject.FindGameObjectsWithTag("Global")[0].GetComponent(typeof(Global));
		int counter;
		Color startColor = GUI.color;
		// Alpha starts at 0 so the first frame is invisible, and OnGUI raises it from there.
		startColor.a = 0;
		GUI.color = startColor;
		// Launches are counted only until noMoreRateUs is set, and the panel shows on every third.
		// For example, the count going from 5 to 6 shows it, while 6 to 7 does not.
		if(PlayerPrefs.GetInt("noMoreRateUs",0) == 0){
			print("Inizio");
			counter = PlayerPrefs.GetInt("numberOfAccess",0);
			counter++;
			print("n=" + counter);
			if(counter%3==0)
				rateUsGUI.active =true;
			PlayerPrefs.SetInt("numberOfAccess",counter);
		}

	}

	public virtual void Update()
	{
		if (UnityEngine.Input.GetKeyDown("escape"))
		{SoundMan.Play(global.menuClick);
			// Escape opens the exit dialog, or closes it when it is already open.
			if (!inExit)
				Exit();
			else
				inExit = false;
		}
	}

	public virtual void OnGUI()
	{
		MyUtils.Resize();
		if (Time.timeSinceLevelLoad < dissolveTime)
		{
			// Alpha grows linearly with time, so 0.15 s into a 0.3 s fade gives 0.5; after the
			// fade it is held at 1.
			float a = Time.timeSinceLevelLoad / dissolveTime;
			Color c = GUI.color;
			c.a = a;
			GUI.color = c;
		}
		else
		{
			int a = 1;
			Color c = GUI.color;
			c.a = a;
			GUI.color = c;
		}
		GUI.DrawTexture(new Rect(-100, 0, MyUtils.w + 200, MyUtils.h), background);
		// Passing !inExit makes the main buttons inert while the exit dialog is shown.
		if (Button(new Rect(276, 148, 248, 248), playButton, playButtonPressed, style, !inExit))
			UnityEngine.Application.LoadLevel("menuLevel");
		
		if (Button(new Rect(477, 250, 160, 160), helpButton, helpButtonPressed, style, !inExit))
			UnityEngine.Application.LoadLevel("menuOnline");
		if (Button(new Rect(163, 250, 160, 160), optionButton, optionButtonPressed, style, !inExit))
			UnityEngine.Application.LoadLevel("options");
		if (Button(new Rect(76, 210, 124, 124), creditsButton, creditsButtonPressed, style, !inExit))
			UnityEngine.Application.LoadLevel("credits");
		if (Button(new Rect(600, 210, 124, 124), exitButton, exitButtonPressed, style, !inExit))
			Exit();
		// The remove-ads button shows until the NoAds preference is set, and the purchase is
		// handled by a Purchaser component on this object.
		if (PlayerPrefs.GetInt("NoAds", 0) == 0)
		{
			if (GUI.Button(new Rect(480, 450, 300, 50), "REMOVE ADS", style))
			{
				GetComponent<Purchaser>().BuyRemoveAds();
			}
		}
		if (inExit)
		{
			GUI.DrawTexture(new Rect(-100, 0, MyUtils.w + 200, MyUtils.h), Global.global.pauseOpacity);
			GUI.DrawTexture(new Rect(200, 191.6f, 400, 116.8f), menuExitBG);
			GUI.Label(new Rect(MyUtils.w / 2 - 125 , 215.6f, 250, 38), Language.localizedGlobalText("suretoexit"), Global.global.gtScoreStyle);

			if (Button(new Rect(MyUtils.w / 2 - 83 - 49, 261.6f, 98, 90), menuExitNo, menuExitNoPressed, style, true))
			{
				inExit = false;
			}
			if (Button(new Rect(MyUtils.w / 2 + 83 - 49, 261.6f, 98, 90), menuExitYes, menuExitYesPressed, style, true))
			{
				Application.Quit();
			}
		}
	}

	public virtual void Exit()
	{
		inExit = true;
	}
	
	private bool Button(Rect rect, Texture texture, Texture texturePressed, GUIStyle style, bool enabled)
	{
		// During the fade, or while disabled, the button is only drawn and never reports a press,
		// so even the dialog buttons wait for the fade to end.
		if (enabled && !(Time.timeSinceLevelLoad < dissolveTime))
		{
			if (MyUtils.MultitouchButtonUp(rect, texture, texturePressed)) {SoundMan.Play(global.menuClick);return true;} else return false;
		}
		else
		{
			GUI.DrawTexture(rect, texture);
			return false;
		}
	}

	public virtual void Main()
	{
	}
}
