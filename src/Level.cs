/*
 * Runs one play session of a level. Awake counts sessions and may show an ad, and Start loads the
 * best time and the like state. Update turns keyboard, scroll and pinch input into the static
 * horizontal, jump and overturn values and into camera zoom. OnGUI draws the HUD, the pause menu
 * or the score board. EndLevel freezes the run time once, records campaign unlocks and best times
 * in PlayerPrefs, and stops time after two seconds; for web levels it posts the result through
 * newGame, which may finish a Google Play Games turn-based match. Pause and the score board both
 * set Time.timeScale to 0, and resuming or destroying this object sets it back to 1.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityStandardAssets.ImageEffects;

[System.Serializable]
public partial class Level : MonoBehaviour {
	/// <summary>
	/// Set by EndLevel once the end effects start; it switches OnGUI from the HUD or pause menu to
	/// the score board and stops zoom input in Update.
	/// </summary>
	public bool 				isEndLevel = false;
	
	/// <summary>
	/// Guard raised on the first EndLevel call so endTime and the stored results are computed once;
	/// once set, the HUD timer shows endTime instead of a live value.
	/// </summary>
	public bool 				isEndingLevel = false;
	public bool 				isSuccess = false;
	/// <summary>
	/// Run length in seconds, Time.timeSinceLevelLoad minus timeBeforeStart, frozen at the first
	/// EndLevel call.
	/// </summary>
	float 						endTime;
	
	public GUIStyle 			style;

	public int 					overturnNum = 0;
	
	public bool 				isPaused = false;
	
	bool						exitPause = false;
	/// <summary>
	/// Vertical position of the pause menu: -160 is fully above the screen and 0 is fully shown;
	/// OnGUI slides it between these by guiSpeed per call.
	/// </summary>
	float 						pauseGuiOffset = -160;
	/// <summary>
	/// Input shared with the player: horizontal is rewritten each Update, while jump and overturn
	/// are only ever set to true in this class and are never cleared here.
	/// </summary>
	public static float			horizontal;
	public static bool			jump;
	public static bool			overturn;

	/// <summary>
	/// Touch-arrow direction of -1, 0 or 1, reset at each OnGUI pass and added to the keyboard axis
	/// in Update.
	/// </summary>
	private float				hGUI;
	private Global 				global;
	
	//zooming control
	public float 				minZoom = 20;
	/// <summary>
	/// Bounds on Camera.orthographicSize as used below: minZoom is the upper cap (widest view) and
	/// maxZoom is the lower one (closest view).
	/// </summary>
	public float 				maxZoom = 3;
	public float 				pinchSensitivity = 0.05f;
	/// <summary>
	/// -1 means there is no previous two-finger sample, so the first pinch frame only records a
	/// distance.
	/// </summary>
	private float 				lastDistance = -1;
	private Vector2 			lastPosition;
	
	/// <summary>
	/// Shared by EndLevel and OnGUI so the unlock key is written to PlayerPrefs only once per
	/// session.
	/// </summary>
	bool 						saved = false;
	
	/// <summary>
	/// 0 means there is no record yet; compared with endTime for the new record label.
	/// </summary>
	public float				bestTime;
	public Texture				hudUp;
	public Texture				hudDown;
	
	public bool					started;
	/// <summary>
	/// Seconds after level load before the run begins; subtracted from Time.timeSinceLevelLoad by
	/// every timer here.
	/// </summary>
	public float				timeBeforeStart;
	
	public Texture				frame;
	
	public float 				myDeltaTime;
	
	public bool 				liked;
	
	public Player 				player;
	
	public float 				randomNumber;

	/// <summary>
	/// Pause menu step per OnGUI call, fixed from the frame time seen in Start. A fixed step is
	/// needed because Time.deltaTime is 0 while Time.timeScale is 0. At 60 fps it is about 240 ×
	/// 0.0167 ≈ 4 pixels.
	/// </summary>
	float						guiSpeed;
	
	int							guiMaxOffset = -160;
	bool 						randomDisabled;
	bool						panning;
	
	public void Awake () {
		Levels.inEditor = false;
		// numberofgames is static, so it counts sessions across scene reloads. With NoAds unset,
		// every fifth session (5, 10, …) shows an ad if one is ready.
		Level.numberofgames++;
		if(PlayerPrefs.GetInt("NoAds", 0) == 0) {
			if(Level.numberofgames % 5 == 0) {
				if(UnityEngine.Advertisements.Advertisement.IsReady()) {
					UnityEngine.Advertisements.Advertisement.Show();
				}
			}
		}
	}
	
	public void Start () {		
		// Uses the first object tagged Global; indexing the empty array throws if there is none.
		global = (Global) GameObject.FindGameObjectsWithTag("Global") [0].GetComponent(typeof(Global));
		if(!Levels.fromTheWeb) {
			// Campaign best times are stored under the level name plus BestTime, defaulting to 0;
			// web levels take theirs from Levels.bestTime instead.
			bestTime = PlayerPrefs.GetFloat(Levels.currentLevelName + "BestTime", 0);
		}
		else {
			bestTime = Levels.bestTime;
		}
		
		myDeltaTime = Time.deltaTime;
		
		guiSpeed = 240 * myDeltaTime;
		
		if(Levels.liked == 0) {
			liked = false;
		}
		else {
			liked = true;
		}
		
		// The Player reference is cached by a coroutine because Levels.ready may not be set yet.
		StartCoroutine(MyStart());
		
		var parameters = new Dictionary<string, object>();
		parameters["name"] = Levels.currentLevelName;
		
		UnityEngine.Analytics.Analytics.CustomEvent("LevelStart", parameters);
	}
	
	/// <summary>
	/// Polls once per frame until Levels.ready is set, then caches Player.player.
	/// </summary>
	public IEnumerator MyStart () {
		while(!Levels.ready) {
			yield return null;
		}
		player = Player.player;
	}
	
	public void Update () {
		Rect zoomableRect = new Rect(80, 80, 640, 340);
		Vector2 nullPos = new Vector2(10, 10);
		// On TheEnd, progress past x = 300 drives endnessFactor: x = 450 gives 0.5, the factor
		// clamps to 1 at x = 600, and past x = 615 (factor 1.05) the credits scene loads. Each
		// color curve runs from endnessFactor to 1, so at factor 1 it is flat at 1.
		if(Levels.currentLevelName == "TheEnd") {
			if(Player.player.transform.position.x > 300) {
				Global.global.endnessFactor = (Player.player.transform.position.x - 300) / 300;
				if(Global.global.endnessFactor > 1) {
					Global.global.endnessFactor = 1;
				}
				if((Player.player.transform.position.x - 300) / 300 > 1.05f) {
					Application.LoadLevel("endingCredits");
				}
				Camera.main.GetComponent<ColorCorrectionCurves>().redChannel = AnimationCurve.Linear(0, Global.global.endnessFactor, 1, 1);
				Camera.main.GetComponent<ColorCorrectionCurves>().greenChannel = AnimationCurve.Linear(0, Global.global.endnessFactor, 1, 1);
				Camera.main.GetComponent<ColorCorrectionCurves>().blueChannel = AnimationCurve.Linear(0, Global.global.endnessFactor, 1, 1);
				Camera.main.GetComponent<ColorCorrectionCurves>().UpdateParameters();
			}
		}
		// Reads hGUI as left by the most recent OnGUI pass, so the touch arrows and the keyboard
		// axis add up.
		horizontal = hGUI + Input.GetAxis("Horizontal");
		
		if(Input.GetButtonDown("Turn InsideOut")) {
			overturn = true;
		}
		if(Input.GetButtonDown("Jump")) {
			jump = true;
		}
		// Escape opens the pause menu at once but only asks OnGUI to close it, so the menu slides
		// out before time resumes.
		if(Input.GetKeyDown(KeyCode.Escape)) {
			if(!isPaused) {
				PauseGame();
			}
			else {
				exitPause = true;
			}
		}
		
		if(!isEndLevel) {
			if(!isPaused) {
				// Keys and scroll change the size by 20 units per second, kept between maxZoom and
				// minZoom.
				if(Input.GetAxis("Mouse ScrollWheel") < 0 || Input.GetKey(KeyCode.C)) {
					Camera.main.orthographicSize = Mathf.Max(Camera.main.orthographicSize - 20 * Time.deltaTime, maxZoom);
				}
				if(Input.GetAxis("Mouse ScrollWheel") > 0 || Input.GetKey(KeyCode.V)) {
					Camera.main.orthographicSize = Mathf.Min(Camera.main.orthographicSize + 20 * Time.deltaTime, minZoom);
				}
	
				if(Input.touchCount >= 2) {
					Vector2 pos1;
					Vector2 pos2;
					float dist;
					pos1 = Input.GetTouch(0).position;
					pos2 = Input.GetTouch(1).position;
	
					// A pinch only counts while both touches, mapped by MyUtils.ResizePoint, lie
					// inside the 640x340 rectangle inset 80 from the corner.
					if (zoomableRect.Contains(MyUtils.ResizePoint(pos1)) && zoomableRect.Contains(MyUtils.ResizePoint(pos2))) {
						dist = Vector2.Distance(pos1, pos2);
						// Spreading the fingers shrinks the size: with lastDistance 200, dist 240
						// and sensitivity 0.05 it drops by 2, then it is clamped to 3..20 with the
						// default bounds.
						if (lastDistance >= 0) GetComponent<Camera>().orthographicSize = Mathf.Clamp(GetComponent<Camera>().orthographicSize - (dist - lastDistance) * pinchSensitivity, maxZoom, minZoom);
						lastDistance = dist;
					}
				} else {
					lastDistance = -1;
				}
			}
		} 
	}
	
	/// <summary>
	/// Posts the user id, the level id and the encrypted token; the reply text is stored in
	/// MyGPG.asa and not checked here.
	/// </summary>
	private IEnumerator like () {
		WWWForm form = new WWWForm ();
		form.AddField("userid", MyGPG.id);
		form.AddField("levelid", Levels.onlineId);
		form.AddField("token", Encryptation.Encrypt(MyGPG.myidtoken));
		WWW w = new WWW (Global.serverUrl + "likeLevel.php", form);
		yield return w;
		
		MyGPG.asa = w.text;
	}
	
	/// <summary>
	/// Same request as like, posted to unlikeLevel.php.
	/// </summary>
	private IEnumerator unlike () {
		WWWForm form = new WWWForm ();
		form.AddField("userid", MyGPG.id);
		form.AddField("levelid", Levels.onlineId);
		form.AddField("token", Encryptation.Encrypt(MyGPG.myidtoken));
		WWW w = new WWW (Global.serverUrl + "unlikeLevel.php", form);
		yield return w;
		
		MyGPG.asa = w.text;
	}
	
	// The finished time is stored as a game on the server; in a match it answers the opponent's game.
	private IEnumerator newGame () {
		WWWForm form = new WWWForm ();
		form.AddField("userid", MyGPG.id);
		form.AddField("token", Encryptation.Encrypt(MyGPG.myidtoken));
		form.AddField("levelid", Levels.onlineId);
		// The game field carries the match id only during a match, otherwise 0.
		form.AddField("time", endTime.ToString());
		form.AddField("game", Levels.match ? MyGPG.match : 0);
		WWW w = new WWW (Global.serverUrl + "newGame.php", form);
		yield return w;
		
		// The reply is read as the new game id; int.TryParse leaves Levels.gameid at 0 when the
		// reply is not a number.
		int.TryParse(w.text, out Levels.gameid);
		// Beating the opponent's time ends the match: its data becomes both games, and this player wins.
		if(Levels.match && endTime < Levels.opponentTime) {
			// Match data is eight bytes: the match id at offset 0 and this game id at offset 4, in
			// BitConverter's platform byte order.
			byte[] data = new byte[8];
			BitConverter.GetBytes(MyGPG.match).CopyTo(data, 0);
			BitConverter.GetBytes(Levels.gameid).CopyTo(data, 4);
			GooglePlayGames.BasicApi.Multiplayer.MatchOutcome outcome = new GooglePlayGames.BasicApi.Multiplayer.MatchOutcome();
			foreach(GooglePlayGames.BasicApi.Multiplayer.Participant participant in MyGPG.myMatch.Participants) {
				// Each participant gets Loss except the local one, who gets Win; placement is 0
				// for all.
				outcome.SetParticipantResult(participant.ParticipantId, participant.ParticipantId.Equals(MyGPG.myMatch.SelfParticipantId) ? GooglePlayGames.BasicApi.Multiplayer.MatchOutcome.ParticipantResult.Win : GooglePlayGames.BasicApi.Multiplayer.MatchOutcome.ParticipantResult.Loss, 0);
			}
			GooglePlayGames.PlayGamesPlatform.Instance.TurnBased.Finish(MyGPG.myMatch, data, outcome, OnFinishingMatch);
			Levels.matchWon = true;
		}
	}
	
	public IEnumerator EndLevel (bool success) {
		// Later calls skip this block but still run the rest, so the effects and the final pause
		// can repeat while endTime stays frozen.
		if(!isEndingLevel) {
			isEndingLevel = true;
			endTime = Time.timeSinceLevelLoad - timeBeforeStart;
			// Only campaign levels store a best time, and only when there is none yet (0) or the
			// new time is lower.
			if(success && !Levels.isUserLevel && !Levels.fromTheWeb && (bestTime == 0 || endTime < bestTime))
				PlayerPrefs.SetFloat(Levels.currentLevelName + "BestTime", endTime);
			if(success && Levels.fromTheWeb)
				StartCoroutine(newGame());
		}
		var parameters = new Dictionary<string, object>();
		parameters["name"] = Levels.currentLevelName;
		
		// Removes all objects tagged partri before the score board shows.
		GameObject[] partri = GameObject.FindGameObjectsWithTag("partri");
		for(int i = 0; i < partri.Length; i++) {
			Destroy(partri[i]);
		}
		Quaternion rotation = new Quaternion();
		// Both outcomes play the same AudioSource unless it is already playing.
		if(success) {
			if(!GetComponent<AudioSource>().isPlaying) {
				GetComponent<AudioSource>().Play();
			}
		}
		else {
			if(!GetComponent<AudioSource>().isPlaying) {
				GetComponent<AudioSource>().Play();
			}
		}
		isEndLevel = true;
		isSuccess = success;
		
		if(success) {
			if(!Levels.isUserLevel && !Levels.fromTheWeb) {
				int lvl = Levels.currentLevel + 1;
				int stg = Levels.currentStage;
				bool newStage = false;
				// Unlocks the next level under the key stage x level. For example, finishing level
				// 10 of stage 2 when Levels.levels[1] is 10 rolls over to key 3x1 and flags a
				// stage change.
				if(lvl > Levels.levels[Levels.currentStage - 1]) {
					lvl = 1;
					stg++;
					Levels.stageChange = true;
					newStage = true;
				}
				var key = stg + "x" + lvl;
				if(!saved) {
					PlayerPrefs.SetString(key, "Unlocked");
					PlayerPrefs.Save();
					saved = true;
				}
			}
		}
		
		// Two one-second waits in scaled time let the end effects play before time is stopped for
		// the score board.
		yield return new WaitForSeconds(1);
		
		yield return new WaitForSeconds(1);
		isPaused = true;
		Time.timeScale = 0;
	}

	// The score board stops time; whatever scene its buttons load must run again.
	public void OnDestroy () {
		Time.timeScale = 1;
	}

	/// <summary>
	/// Callback for the achievement report; the result is ignored.
	/// </summary>
	public void DoNothing (bool success) {
		
	}

	/// <summary>
	/// Callback for TurnBased.Finish; the outcome is ignored.
	/// </summary>
	public void OnFinishingMatch (bool success) {
	}
    /// <summary>
    /// Runs for each GUI event. It draws the frame, then either the score board, the sliding pause
    /// menu, or the HUD with its touch controls.
    /// </summary>
    public void OnGUI () {
        MyUtils.Resize();
        hGUI = 0;
		
		// The frame fades as endnessFactor nears 1 (alpha 1 - factor^6); at 0.5 the alpha is still
		// about 0.98.
		GUI.color = new Color(1,1,1,1 - (Mathf.Pow(Global.global.endnessFactor, 6)));
		GUI.DrawTexture(new Rect(-100, 0, MyUtils.w + 200, MyUtils.h), frame);
		
        if(isEndLevel) {
			int extraY = 0;
			if(isSuccess) {
				if(Levels.isUserLevel) {
					extraY = 70;
				}
				GUI.DrawTexture(new Rect(112, 10, 576, 480), Global.global.scoreBoardWindow);
				GUI.Label(new Rect(275, 64, 250, 38), Language.localizedGlobalText("success"), Global.global.gtScoreStyle);
			} else {
				extraY = 70;
				GUI.DrawTexture(new Rect(112, 10, 576, 480), Global.global.scoreBoardWindow);
				GUI.Label(new Rect(275, 64, 250, 38), Language.localizedGlobalText("fail"), Global.global.gtScoreStyle);
			}
            // bestTime was read at Start, so this compares with the previous record; with no
            // record (0) the label does not appear.
            if(endTime < bestTime && isSuccess) {
                GUI.Label(new Rect(150, 135, 500, 38), Language.localizedGlobalText("newrecord"), Global.global.recordScoreStyle);
			}
			// In a match the opponent's time replaces the best time.
			if(!Levels.match) {
				GUI.Label(new Rect(180, 190, 350, 38), Language.localizedGlobalText("besttime"), Global.global.whiteScoreStyleLeft);
				GUI.Label(new Rect(270, 190, 350, 38), MyUtils.TimeToString(bestTime), Global.global.whiteScoreStyleRight);
			}
			else {
				GUI.Label(new Rect(180, 190, 350, 38), Language.localizedGlobalText("opponenttime"), Global.global.whiteScoreStyleLeft);
				GUI.Label(new Rect(270, 190, 350, 38), MyUtils.TimeToString(Levels.opponentTime), Global.global.whiteScoreStyleRight);
			}
			GUI.Label(new Rect(180, 235, 350, 38), Language.localizedGlobalText("time"), Global.global.whiteScoreStyleLeft);
			GUI.Label(new Rect(270, 235, 350, 38), MyUtils.TimeToString(endTime), Global.global.whiteScoreStyleRight);
			
            // On campaign success this recomputes the same next-level key as EndLevel; saved keeps
            // the PlayerPrefs write from repeating.
            if(isSuccess && !Levels.isUserLevel && !Levels.fromTheWeb) {
				int lvl = Levels.currentLevel + 1;
				int stg = Levels.currentStage;
				bool newStage = false;
				if(lvl > Levels.levels[Levels.currentStage - 1]) {
					lvl = 1;
					stg++;
					Levels.stageChange = true;
					newStage = true;
				}
				var key = stg + "x" + lvl;
				if(!saved) {
					PlayerPrefs.SetString(key, "Unlocked");
					PlayerPrefs.Save();
					saved = true;
				}
                if(MultitouchButtonUp(new Rect(MyUtils.w / 2 - 49, 380, 98, 90), Global.global.continueButton, Global.global.continueButtonPressed)) {
					Levels.currentLevel = lvl;
					Levels.currentStage = stg;
					// Within a stage the next level loads by its key. A stage rollover undoes the
					// stage increment. Past the last stage TheEnd plays: with 3 stages, finishing
					// stage 3 gives stage 4 > 3, so TheEnd loads with currentStage back at 3.
					// Otherwise the game returns to the back scene.
					if(!newStage) {
						Levels.currentLevelName = key;
						Application.LoadLevel("Level");
					}
					else {
						if(Levels.currentStage > Levels.stages) {
							Levels.currentLevelName = "TheEnd";
							Levels.currentStage--;
							Application.LoadLevel("Level");
						}
						else {
							Levels.currentStage--;
							Application.LoadLevel(Levels.backScene);
						}
						// Leaves OnGUI so that no other button in this pass acts after the scene
						// load is requested.
						return;
					}
                }

                if(MultitouchButtonUp(new Rect(MyUtils.w / 2 - 110 - 38, 390, 76, 70), Global.global.retryButton, Global.global.retryButtonPressed)) {
					Application.LoadLevel("Level");
                }

                if(MultitouchButtonUp(new Rect(MyUtils.w / 2 + 110 - 38, 390, 76, 70), Global.global.exitButton, Global.global.exitButtonPressed)) {
					// Returning to the editor clears fromTheWeb.
					if(Levels.backScene == "levelEditor") {
						Levels.fromTheWeb = false;
					}
					Application.LoadLevel(Levels.backScene);
                }
            } else {
				if(Levels.isUserLevel) {
					if(MultitouchButtonUp(new Rect(MyUtils.w / 2 - 49, 380, 98, 90), Global.global.retryButton, Global.global.retryButtonPressed)) {
						Application.LoadLevel("Level");
	                }
	
	                if(MultitouchButtonUp(new Rect(MyUtils.w / 2 - 110 - 38, 390, 76, 70), Global.global.exitButton, Global.global.exitButtonPressed)) {
						Application.LoadLevel(Levels.backScene);
	                }
				}
				else if(isSuccess && Levels.fromTheWeb) {
					// Challenging a friend needs MyGPG.ok; during a match the retry button is
					// hidden.
					if(MyGPG.ok) {
						if(MultitouchButtonUp(new Rect(MyUtils.w / 2 - 49, 270, 98, 90), Global.global.matchButton, Global.global.matchButtonPressed)) {
							ChallengeFriend();
						}
					}
					
					if(!Levels.match) {
		                if(MultitouchButtonUp(new Rect(MyUtils.w / 2 + 110 - 38, 390, 76, 70), Global.global.retryButton, Global.global.retryButtonPressed)) {
							Application.LoadLevel("Level");
		                }
					}
					
					// liked flips at once and the matching request runs in the background; the
					// like and unlike buttons share one spot.
					if(!liked) {
						if(MultitouchButtonUp(new Rect(MyUtils.w / 2 - 49, 380, 98, 90), Global.global.likeButton, Global.global.likeButton)) {
							StartCoroutine(like());
							liked = true;
						}
					}
					else {
						if(MultitouchButtonUp(new Rect(MyUtils.w / 2 - 49, 380, 98, 90), Global.global.likeButtonLiked, Global.global.likeButtonLiked)) {
							StartCoroutine(unlike());
							liked = false;
						}
					}

	                if(MultitouchButtonUp(new Rect(MyUtils.w / 2 - 110 - 38, 390, 76, 70), Global.global.exitButton, Global.global.exitButtonPressed)) {
						Application.LoadLevel(Levels.backScene);
	                }
				}
				else {
					if(MultitouchButtonUp(new Rect(MyUtils.w / 2 - 49, 380, 98, 90), Global.global.retryButton, Global.global.retryButtonPressed)) {
						Application.LoadLevel("Level");
	                }
	
	                if(MultitouchButtonUp(new Rect(MyUtils.w / 2 - 110 - 38, 390, 76, 70), Global.global.exitButton, Global.global.exitButtonPressed)) {
						Application.LoadLevel(Levels.backScene);
	                }
				}
            }
        } else {
			if(isPaused) {
				// While sliding out, the pause ends and time resumes once the menu reaches -160;
				// otherwise the menu slides in until it reaches 0.
				if(exitPause) {
					pauseGuiOffset -= guiSpeed;
					if(pauseGuiOffset <= guiMaxOffset) {
						exitPause = false;
						isPaused = false;
						Time.timeScale = 1;
					}
				}
				else {
					if(pauseGuiOffset < 0) {
						pauseGuiOffset += guiSpeed;
					}
				}
				// Gain and the backdrop alpha both follow how far the menu is shown: at -160 gain
				// is 1 and alpha is 0, at 0 gain is 1 - 0.95 = 0.05 and alpha is 1.
				Global.global.gain = 1 - Mathf.Abs((guiMaxOffset - pauseGuiOffset) / guiMaxOffset) * .95f; 
				
				//opacidade do fundo
				Color fadeColor = GUI.color;
				fadeColor.a = Mathf.Abs((guiMaxOffset - pauseGuiOffset) / guiMaxOffset);
				GUI.color = fadeColor;
				GUI.DrawTexture(new Rect(-100, 0, MyUtils.w + 200, MyUtils.h), Global.global.pauseOpacity);
				
				fadeColor = GUI.color;
				fadeColor.a = 1;
				GUI.color = fadeColor;
				GUI.DrawTexture(new Rect(MyUtils.w / 2 - 200, 0 + pauseGuiOffset, 400, 160), Global.global.pauseMenu);
				
				GUI.Label(new Rect(MyUtils.w/2-125, 24 + pauseGuiOffset, 250, 38), Language.localizedGlobalText("pause"), Global.global.gtScoreStyle);
				
				// Retry and exit restore time and gain before loading, since the scene is still
				// paused.
				if(MultitouchButtonUp(new Rect(MyUtils.w / 2 - 110 - 38, 80 + pauseGuiOffset, 76, 70), Global.global.retryButton, Global.global.retryButtonPressed)) {
					Time.timeScale = 1;
					Global.global.gain = 1;
					isPaused = false;
					Application.LoadLevel("Level");
                }

                if(MultitouchButtonUp(new Rect(MyUtils.w / 2 - 49, 70 + pauseGuiOffset, 98, 90), Global.global.continueButton, Global.global.continueButtonPressed)) {
					exitPause = true;
                }

                if(MultitouchButtonUp(new Rect(MyUtils.w / 2 + 110 - 38, 80 + pauseGuiOffset, 76, 70), Global.global.exitButton, Global.global.exitButtonPressed)) {
					Time.timeScale = 1;
					Global.global.gain = 1;
					isPaused = false;
					Application.LoadLevel(Levels.backScene);
                }
			} else {
				// The HUD bars slide in over 0.25 s after the start, with hFactor = 100 - elapsed
				// × 400: 60 at 0.1 s and 0 from 0.25 s. Before the start they sit 100 pixels off
				// screen.
				float hFactor = 100;
				if(started) {
					hFactor = 100 - (Time.timeSinceLevelLoad - timeBeforeStart) * 400;
				}
				if(hFactor < 0) {
					hFactor = 0;
				}
				GUI.DrawTexture(new Rect(-100, 0 - hFactor, MyUtils.w + 200, MyUtils.h), hudUp);
				GUI.DrawTexture(new Rect(20, 11 - hFactor, 180, 80), Global.global.timerBar);
				float num = 0;
				if(!isEndingLevel) {
					if(!Levels.match) {
						num = Time.timeSinceLevelLoad - timeBeforeStart;
					}
					else {
						// In a match the timer counts down the opponent's time. The glitch effect
						// flickers in short windows just before 10, 8, 5, 3, 2 and 1 seconds
						// remain; for example, opponent 30 s and elapsed 20.1 s leave 9.9, which
						// turns it on. At 0 the player dies.
						num = Levels.opponentTime - (Time.timeSinceLevelLoad - timeBeforeStart);
						if((num > 9.8f && num < 10) || (num > 7.8f && num < 8) || (num > 4.7f && num < 5) || (num > 2.7f && num < 3) || (num > 1.7f && num < 2) || (num > 0.6f && num < 1)) {
							Camera.main.GetComponent<GlitchEffect>().enabled = true;
						}
						else {
							Camera.main.GetComponent<GlitchEffect>().enabled = false;
						}
						if(num <= 0) {
							Player.player.Die();
						}
					}
				}
				else {
					if(!Levels.match) {
						num = endTime;
					}
					else {				
						// After the end, the match timer shows the time left, floored at 0.
						num = Levels.opponentTime - endTime;
						if(num < 0) {
							num = 0;
						}
					}
				}
				GUI.Label(new Rect(49, 38 - hFactor, 200, 80), MyUtils.TimeToString(num), Global.global.timerStyle);
				
				if(MyUtils.MultitouchButtonUp(new Rect(690, 11 - hFactor, 90, 80), Global.global.pauseButton, Global.global.pauseButtonPressed)) {
					PauseGame();
				}
				
				// Touch controls are shown only off PC; the arrows act while held, and overturn
				// and jump act once per press.
				if(!MyUtils.OnPc()) {
					//foreground
					GUI.DrawTexture(new Rect(-100, 0 + hFactor, MyUtils.w + 200, MyUtils.h), hudDown);
					
					if(MyUtils.MultitouchButton(new Rect(20, 401 + hFactor, 90, 80), Global.global.leftArrow, Global.global.leftArrowPressed)) {
	                    hGUI = -1;
	                }
	
	                if(MyUtils.MultitouchButton(new Rect(120, 401 + hFactor, 90, 80), Global.global.rightArrow, Global.global.rightArrowPressed)) {
	                    hGUI = 1;
	                }
	
	                if(MyUtils.MultitouchButtonOnce(new Rect(590, 401 + hFactor, 90, 80), Global.global.overturnControl, Global.global.overturnControlPressed)) {
	                    overturn = true;
	                }
	
	                if(MyUtils.MultitouchButtonOnce(new Rect(690, 401 + hFactor, 90, 80), Global.global.jumpArrow, Global.global.jumpArrowPressed)) {
	                    jump = true;
	                }
				}
			}
		}
    }
	
	/// <summary>
	/// Static so it survives scene loads; incremented and read in Awake.
	/// </summary>
	public static int numberofgames = 0;
	
	/// <summary>
	/// Time stops immediately, and OnGUI then slides the menu in from -160.
	/// </summary>
	public void PauseGame () {
		isPaused = true;
		Time.timeScale = 0;
	}
	
	/// <summary>
	/// Opens the invitation screen for exactly one opponent, and OnMatchStarted then takes the
	/// first turn. Also reports the achievement at 100%.
	/// </summary>
	public void ChallengeFriend () {
		uint minOpponents = 1;
		uint maxOpponents = 1;
		uint variant = 0; // default
		GooglePlayGames.PlayGamesPlatform.Instance.TurnBased.CreateWithInvitationScreen(minOpponents, maxOpponents, variant, OnMatchStarted);
		Social.ReportProgress("ACHIEVEMENT_ID_PLACEHOLDER", 100.0f, DoNothing);
	}
	
	public void OnMatchStarted(bool success, GooglePlayGames.BasicApi.Multiplayer.TurnBasedMatch match) {
	    if(success) {
	        // The turn data is the bytes of Levels.gameid as set by newGame.
	        byte[] data = BitConverter.GetBytes(Levels.gameid);
			string nextParticipantId = String.Empty;
			// nextParticipantId starts as null when automatch slots remain and as empty otherwise.
			// Any other participant found replaces it, so with one known opponent the turn passes
			// to that opponent.
			if(match.AvailableAutomatchSlots > 0) {
				nextParticipantId = null;
			}
			foreach( GooglePlayGames.BasicApi.Multiplayer.Participant participant in match.Participants ) {
		        if (!participant.ParticipantId.Equals( match.SelfParticipantId ) ) {
		          nextParticipantId = participant.ParticipantId;
		        }
			}
	
	        GooglePlayGames.PlayGamesPlatform.Instance.TurnBased.TakeTurn(match, data, nextParticipantId, OnTurnTaken);
	    }
	}
	
	/// <summary>
	/// Callback for TakeTurn; the result is ignored.
	/// </summary>
	public void OnTurnTaken(bool success) {
	}
	
	/// <summary>
	/// Returns an enumerator over an empty list, so as a coroutine it ends at once.
	/// </summary>
	public System.Collections.IEnumerator GenerateRandomVaules () {
	    return new List<object>().GetEnumerator();
	}
}
