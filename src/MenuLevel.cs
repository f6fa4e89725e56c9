/*
 * Shows the stage and level select screen as three side-by-side pages: the current stage, the next
 * one to its right and the previous one to its left. Update turns a touch drag into a horizontal
 * offset and animates slides, changing Levels.currentStage when a slide finishes. OnGUI draws
 * every page shifted by that shared offset. Level buttons open once PlayerPrefs marks them
 * unlocked, and they load the Level scene through Levels' static fields. While the offset is at
 * least swipeMin, every button press is ignored, so a swipe never also counts as a tap.
 */
using System;
using UnityEngine;

[Serializable]
public class MenuLevel : MonoBehaviour
{
	public Texture background;
	public Texture bgBorder;
	public GUIStyle style;
	public Texture hexagon;
	public Texture hexagonPressed;
	public Texture @lock;
	public int offset;
	public bool slideLeft;
	public bool slideRight;
	public float slideStart;
	/// <summary>
	/// Set to 4000 units per second; a full 800-wide slide therefore takes about 0.2 seconds,
	/// roughly 67 units per frame at 60 frames per second.
	/// </summary>
	private float slideSpeed;
	public int stage;
	public Vector2 touchStartPosition;
	/// <summary>
	/// Drags shorter than 100 snap back to the current page; offsets of 100 or more also disable
	/// presses on the back, arrow and level buttons.
	/// </summary>
	private float swipeMin;
	public Texture onlineButton;
	public Texture onlineButtonPressed;
	public Texture editorButton;
	public Texture editorButtonPressed;
	private Global global;

	public MenuLevel()
	{
		slideSpeed = 4000f;
		// Only a starting value: OnGUI reassigns stage for each of the three pages it draws, and
		// LevelButton reads it to build level names.
		stage = Levels.currentStage;
		swipeMin = 100f;
	}

	public virtual void Start()
	{
		Levels.isUserLevel = false;
		Levels.backScene = "menuLevel";
		global = (Global) GameObject.FindGameObjectsWithTag("Global")[0].GetComponent(typeof(Global));
		// A flag set before this scene loads makes it start already sliding one stage to the
		// right, unless it is the last stage.
		if (Levels.stageChange)
		{
			Levels.stageChange = false;
			slideRight = Levels.currentStage < Levels.stages;
		}
	}

	public virtual void Update()
	{
		if (Input.GetKeyDown("escape"))
		{
			SoundMan.Play(global.menuClick);
			Back();
		}
		if (Input.touchCount == 1)
		{
			// delta is the horizontal drag since the touch began, taken before a Began phase
			// resets the start point.
			float delta = Input.touches[0].position.x - touchStartPosition.x;
			if (Input.touches[0].phase == TouchPhase.Began)
			{
				touchStartPosition = Input.touches[0].position;
			}
			if (Input.touches[0].phase == TouchPhase.Moved)
			{
				// Toward a side with no stage, the drag is capped: at stage 1 a rightward drag of
				// 250 gives offset 100 instead of 250, and the last stage does the same for
				// leftward drags.
				if ((Levels.currentStage > 1 || !(delta > swipeMin)) && (Levels.currentStage < Levels.stages || !(delta < -swipeMin)))
				{
					offset = (int) (Input.touches[0].position.x - touchStartPosition.x);
				}
				else
				{
					offset = (int) (swipeMin * Mathf.Sign(delta));
				}
			}
			if (Input.touches[0].phase == TouchPhase.Ended)
			{
				// On release, a rightward drag of at least swipeMin slides to the previous stage
				// and a leftward one to the next, each only if that stage exists; otherwise the
				// page snaps back. Example: delta -150 at stage 2 of 4 starts slideRight.
				if (!(delta < swipeMin) && Levels.currentStage > 1)
				{
					slideLeft = true;
					slideStart = Time.time;
				}
				else
				{
					if (!(delta > -swipeMin) && Levels.currentStage < Levels.stages)
					{
						slideRight = true;
						slideStart = Time.time;
					}
					else
					{
						offset = 0;
					}
				}
			}
		}
		if (slideRight)
		{
			// The slide ends when the next step would reach -w. Example: offset -760 and deltaTime
			// 0.016 gives -824, so offset resets to 0 and the stage is incremented, and the page
			// that was drawn at +w is now drawn in the centre.
			if (!(offset - Time.deltaTime * slideSpeed > -MyUtils.w))
			{
				offset = 0;
				slideRight = false;
				Levels.currentStage++;
			}
			else
			{
				offset = (int) (offset - Time.deltaTime * slideSpeed);
			}
		}
		if (slideLeft)
		{
			// Mirror of the right slide: the offset grows toward +w, then the stage is decremented
			// and the offset resets to 0.
			if (!(offset + Time.deltaTime * slideSpeed < MyUtils.w))
			{
				offset = 0;
				slideLeft = false;
				Levels.currentStage--;
			}
			else
			{
				offset = (int) (offset + Time.deltaTime * slideSpeed);
			}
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
		// Pass 0 draws the next stage at offset+w, pass 1 the previous stage at offset-w, and pass
		// 2 the current stage at offset. Each pass undoes its own shift afterwards, so the offset
		// is back to its original value when the loop ends.
		for (int i = 0; i < 3; i++)
		{
			stage = Levels.currentStage;
			if (i == 0)
			{
				offset = (int) (offset + MyUtils.w);
				stage++;
			}
			if (i == 1)
			{
				offset = (int) (offset - MyUtils.w);
				stage--;
			}
			GUI.Label(new Rect(325 + offset, 57, 150, 38), Language.localizedGlobalText("stageName" + stage), global.gtScoreStyle);
			// Stage 1 has five levels in one zigzag row; stages 2 to 4 have ten levels in two
			// zigzag rows. Any other stage value gets only its title label.
			if (stage == 1)
			{
				LevelButton(new Rect(215, 190, 90, 80), 1);
				LevelButton(new Rect(285, 230, 90, 80), 2);
				LevelButton(new Rect(355, 190, 90, 80), 3);
				LevelButton(new Rect(425, 230, 90, 80), 4);
				LevelButton(new Rect(495, 190, 90, 80), 5);
			}
			else
			{
				if (stage == 2)
				{
					LevelButton(new Rect(215, 150, 90, 80), 1);
					LevelButton(new Rect(285, 190, 90, 80), 2);
					LevelButton(new Rect(355, 150, 90, 80), 3);
					LevelButton(new Rect(425, 190, 90, 80), 4);
					LevelButton(new Rect(495, 150, 90, 80), 5);
					LevelButton(new Rect(215, 230, 90, 80), 6);
					LevelButton(new Rect(285, 270, 90, 80), 7);
					LevelButton(new Rect(355, 230, 90, 80), 8);
					LevelButton(new Rect(425, 270, 90, 80), 9);
					LevelButton(new Rect(495, 230, 90, 80), 10);
				}
				else
				{
					if (stage == 3)
					{
						LevelButton(new Rect(215, 150, 90, 80), 1);
						LevelButton(new Rect(285, 190, 90, 80), 2);
						LevelButton(new Rect(355, 150, 90, 80), 3);
						LevelButton(new Rect(425, 190, 90, 80), 4);
						LevelButton(new Rect(495, 150, 90, 80), 5);
						LevelButton(new Rect(215, 230, 90, 80), 6);
						LevelButton(new Rect(285, 270, 90, 80), 7);
						LevelButton(new Rect(355, 230, 90, 80), 8);
						LevelButton(new Rect(425, 270, 90, 80), 9);
						LevelButton(new Rect(495, 230, 90, 80), 10);
					}
					else
					{
						if (stage == 4)
						{
							LevelButton(new Rect(215, 150, 90, 80), 1);
							LevelButton(new Rect(285, 190, 90, 80), 2);
							LevelButton(new Rect(355, 150, 90, 80), 3);
							LevelButton(new Rect(425, 190, 90, 80), 4);
							LevelButton(new Rect(495, 150, 90, 80), 5);
							LevelButton(new Rect(215, 230, 90, 80), 6);
							LevelButton(new Rect(285, 270, 90, 80), 7);
							LevelButton(new Rect(355, 230, 90, 80), 8);
							LevelButton(new Rect(425, 270, 90, 80), 9);
							LevelButton(new Rect(495, 230, 90, 80), 10);
						}
					}
				}
			}
			if (i == 0)
			{
				offset = (int) (offset - MyUtils.w);
			}
			if (i == 1)
			{
				offset = (int) (offset + MyUtils.w);
			}
		}
		// The border is drawn after the pages so that it covers content sliding in from either
		// side.
		GUI.DrawTexture(new Rect(-100, 0, MyUtils.w + 200, MyUtils.h), bgBorder);
		// Arrow buttons replace swiping on PCs and appear only when a stage exists in that
		// direction.
		if (MyUtils.OnPc())
		{
			if (Levels.currentStage > 1)
			{
				if (MultitouchButtonUp(new Rect(60, 210, 80, 80), global.leftArrowMenu, global.leftArrowMenuPressed))
				{
					slideLeft = true;
					slideStart = Time.time;
				}
			}
			if (Levels.currentStage < Levels.stages)
			{
				if (MultitouchButtonUp(new Rect(660, 210, 80, 80), global.rightArrowMenu, global.rightArrowMenuPressed))
				{
					slideRight = true;
					slideStart = Time.time;
				}
			}
		}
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
		// A release is ignored while the page is dragged by swipeMin or more, so ending a swipe
		// over a button does not also trigger it.
		if (MyUtils.MultitouchButtonUp(rect, texture, texturePressed) && !(Mathf.Abs(offset) >= swipeMin))
		{
			SoundMan.Play(global.menuClick);
			return true;
		}
		return false;
	}

	private void LevelButton(Rect rect, int n)
	{
		// The name has the form stage, "x", level, for example "2x7". It serves both as the
		// PlayerPrefs unlock key and as Levels.currentLevelName.
		string levelName = stage + "x" + n;
		rect.x = rect.x + offset;
		// This call only draws the hexagon face, or its pressed texture while touched; its result
		// is ignored.
		MyUtils.MultitouchButtonUp(rect, hexagon, hexagonPressed);
		// Level 1x1 is always open; every other level needs the stored value "Unlocked", and
		// otherwise a lock icon is drawn over it.
		if (PlayerPrefs.GetString(levelName, string.Empty) == "Unlocked" || stage == 1 && n == 1)
		{
			if (Button(rect, "" + n, style) && !(Mathf.Abs(offset) >= swipeMin))
			{
				// The chosen level is handed over through Levels' static fields before the Level
				// scene loads.
				Levels.currentLevel = n;
				Levels.currentLevelName = levelName;
				Levels.fromTheWeb = false;
				Application.LoadLevel("Level");
			}
		}
		else
		{
			GUI.DrawTexture(rect, @lock, ScaleMode.ScaleToFit);
		}
	}

	public virtual void Main()
	{
	}
}
