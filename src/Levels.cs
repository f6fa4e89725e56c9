/*
 * Holds static state that scenes write and read to pass a level choice between them: the current
 * stage and level, the name or URL to load, whether it came from the web or a match, and the scene
 * to return to.
 */
using UnityEngine;
using System;

[Serializable]
public class Levels : MonoBehaviour
{
	[NonSerialized]
	public static int stages = 4, currentStage = 1, currentLevel = 1, onlineId = 0, liked = 0, gameid = 0;
	
	/// <summary>
	/// Level count per stage, one entry for each of the four stages.
	/// </summary>
	[NonSerialized]
	public static int[] levels = new int[] {5, 10, 10, 10};

	[NonSerialized]
	public static string currentLevelName = string.Empty;

	[NonSerialized]
	public static string oldCurrentLevelName = string.Empty;

	[NonSerialized]
	public static bool isUserLevel = false;

	[NonSerialized]
	public static bool inEditor = false;

	[NonSerialized]
	public static bool ready = false;
	
	[NonSerialized]
	public static bool fromTheWeb = false,match = false;
	
	[NonSerialized]
	public static float opponentTime = 0,bestTime = 0;

	[NonSerialized]
	public static string backScene = "menuLevel";

	[NonSerialized]
	public static bool matchWon = false;

	[NonSerialized]
	public static bool stageChange = false;

	public virtual void Main()
	{
	}
}
