using System;
using UnityEngine;

/// <summary>
/// Stage picker: the current stage and its two neighbours are drawn side by side and moved by
/// offset, so a swipe or arrow press scrolls from one stage to the next.
/// </summary>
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
	private float slideSpeed;
	public int stage;
	public Vector2 touchStartPosition;
	private float swipeMin;
	public Texture onlineButton;
	public Texture onlineButtonPressed;
	public Texture editorButton;
	public Texture editorButtonPressed;
	private Global global;

	public MenuLevel()
	{
		slideSpeed = 4000f;
		// Field initialiser: the screen reopens on the stage the player last viewed.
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
			float delta;
			// Measured against the previous touch start; it only counts once a Began phase has set
			// touchStartPosition.
			delta = Input.touches[0].position.x - touchStartPosition.x;
			if (Input.touches[0].phase == TouchPhase.Began)
			{
				touchStartPosition = Input.touches[0].position;
			}
			if (Input.touches[0].phase == TouchPhase.Moved)
			{
				// Past the first or last stage the drag is held at swipeMin, so the edge stage
				// moves a little but never reveals a neighbour that does not exist.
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
				// Releasing after a drag of at least swipeMin (100 units) starts a slide; shorter
				// drags snap back to offset 0.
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
			// Slides at 4000 units per second and stops once it has moved a full screen width
			// (800), then shifts currentStage and resets offset so the new stage is drawn in the
			// centre.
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
		MenuLevel menu;
		menu = this;
		MyUtils.Resize();
		GUI.DrawTexture(new Rect((float) -100, (float) 0, MyUtils.w + 200, MyUtils.h), background);
		if (menu.MultitouchButtonUp(new Rect((float) 362, (float) 372, (float) 76, (float) 68), global.backButton, global.backButtonPressed))
		{
			Back();
		}
		// Pass 0 draws the next stage one width to the right, pass 1 the previous stage one width
		// to the left, pass 2 the current one. Each side pass undoes its offset change at the end,
		// so offset comes out unchanged.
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
			// Stage 0 and stage stages+1 are drawn too at the edges; no level layout matches them,
			// so only their title appears.
			GUI.Label(new Rect((float) (325 + offset), (float) 57, (float) 150, (float) 38), Language.localizedGlobalText("stageName" + stage), global.gtScoreStyle);
			int shownStage;
			shownStage = stage;
			if (shownStage == 1)
			{
				menu.LevelButton(new Rect((float) 215, (float) 190, (float) 90, (float) 80), 1);
				menu.LevelButton(new Rect((float) 285, (float) 230, (float) 90, (float) 80), 2);
				menu.LevelButton(new Rect((float) 355, (float) 190, (float) 90, (float) 80), 3);
				menu.LevelButton(new Rect((float) 425, (float) 230, (float) 90, (float) 80), 4);
				menu.LevelButton(new Rect((float) 495, (float) 190, (float) 90, (float) 80), 5);
			}
			else
			{
				if (shownStage == 2)
				{
					menu.LevelButton(new Rect((float) 215, (float) 150, (float) 90, (float) 80), 1);
					menu.LevelButton(new Rect((float) 285, (float) 190, (float) 90, (float) 80), 2);
					menu.LevelButton(new Rect((float) 355, (float) 150, (float) 90, (float) 80), 3);
					menu.LevelButton(new Rect((float) 425, (float) 190, (float) 90, (float) 80), 4);
					menu.LevelButton(new Rect((float) 495, (float) 150, (float) 90, (float) 80), 5);
					menu.LevelButton(new Rect((float) 215, (float) 230, (float) 90, (float) 80), 6);
					menu.LevelButton(new Rect((float) 285, (float) 270, (float) 90, (float) 80), 7);
					menu.LevelButton(new Rect((float) 355, (float) 230, (float) 90, (float) 80), 8);
					menu.LevelButton(new Rect((float) 425, (float) 270, (float) 90, (float) 80), 9);
					menu.LevelButton(new Rect((float) 495, (float) 230, (float) 90, (float) 80), 10);
				}
				else
				{
					if (shownStage == 3)
					{
						menu.LevelButton(new Rect((float) 215, (float) 150, (float) 90, (float) 80), 1);
						menu.LevelButton(new Rect((float) 285, (float) 190, (float) 90, (float) 80), 2);
						menu.LevelButton(new Rect((float) 355, (float) 150, (float) 90, (float) 80), 3);
						menu.LevelButton(new Rect((float) 425, (float) 190, (float) 90, (float) 80), 4);
						menu.LevelButton(new Rect((float) 495, (float) 150, (float) 90, (float) 80), 5);
						menu.LevelButton(new Rect((float) 215, (float) 230, (float) 90, (float) 80), 6);
						menu.LevelButton(new Rect((float) 285, (float) 270, (float) 90, (float) 80), 7);
						menu.LevelButton(new Rect((float) 355, (float) 230, (float) 90, (float) 80), 8);
						menu.LevelButton(new Rect((float) 425, (float) 270, (float) 90, (float) 80), 9);
						menu.LevelButton(new Rect((float) 495, (float) 230, (float) 90, (float) 80), 10);
					}
					else
					{
						if (shownStage == 4)
						{
							menu.LevelButton(new Rect((float) 215, (float) 150, (float) 90, (float) 80), 1);
							menu.LevelButton(new Rect((float) 285, (float) 190, (float) 90, (float) 80), 2);
							menu.LevelButton(new Rect((float) 355, (float) 150, (float) 90, (float) 80), 3);
							menu.LevelButton(new Rect((float) 425, (float) 190, (float) 90, (float) 80), 4);
							menu.LevelButton(new Rect((float) 495, (float) 150, (float) 90, (float) 80), 5);
							menu.LevelButton(new Rect((float) 215, (float) 230, (float) 90, (float) 80), 6);
							menu.LevelButton(new Rect((float) 285, (float) 270, (float) 90, (float) 80), 7);
							menu.LevelButton(new Rect((float) 355, (float) 230, (float) 90, (float) 80), 8);
							menu.LevelButton(new Rect((float) 425, (float) 270, (float) 90, (float) 80), 9);
							menu.LevelButton(new Rect((float) 495, (float) 230, (float) 90, (float) 80), 10);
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
		// Drawn after the stages so the border hides the neighbouring stages as they slide past
		// the edges.
		GUI.DrawTexture(new Rect((float) -100, (float) 0, MyUtils.w + 200, MyUtils.h), bgBorder);
		// Arrow buttons only on non-handheld, non-web-player platforms, where there is no swipe.
		if (MyUtils.OnPc())
		{
			if (Levels.currentStage > 1)
			{
				if (menu.MultitouchButtonUp(new Rect((float) 60, (float) 210, (float) 80, (float) 80), global.leftArrowMenu, global.leftArrowMenuPressed))
				{
					slideLeft = true;
					slideStart = Time.time;
				}
			}
			if (Levels.currentStage < Levels.stages)
			{
				if (menu.MultitouchButtonUp(new Rect((float) 660, (float) 210, (float) 80, (float) 80), global.rightArrowMenu, global.rightArrowMenuPressed))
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
		int result;
		if (GUI.Button(rect, text, style))
		{
			SoundMan.Play(global.menuClick);
			result = 1;
		}
		else
		{
			result = 0;
		}
		return result != 0;
	}

	private bool MultitouchButtonUp(Rect rect, Texture texture, Texture texturePressed)
	{
		int result;
		// A release that ends a drag of swipeMin or more counts as a swipe, not a press.
		if (MyUtils.MultitouchButtonUp(rect, texture, texturePressed) && !(Mathf.Abs(offset) >= swipeMin))
		{
			SoundMan.Play(global.menuClick);
			result = 1;
		}
		else
		{
			result = 0;
		}
		return result != 0;
	}

	/// <summary>
	/// Level names take the form "&lt;stage&gt;x&lt;n&gt;", e.g. "2x7". Level 1 of stage 1 is
	/// always open; other levels are open only when PlayerPrefs holds "Unlocked" under that name.
	/// </summary>
	private void LevelButton(Rect rect, int n)
	{
		MenuLevel menu;
		menu = this;
		string levelName;
		levelName = stage + "x" + n;
		rect.x = rect.x + offset;
		// Draws only the hexagon; the click is handled by the button drawn over it.
		MyUtils.MultitouchButtonUp(rect, hexagon, hexagonPressed);
		if (PlayerPrefs.GetString(levelName, string.Empty) == "Unlocked" || stage == 1 && n == 1)
		{
			if (menu.Button(rect, "" + n, style) && !(Mathf.Abs(offset) >= swipeMin))
			{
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
