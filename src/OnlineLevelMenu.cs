using System;
using UnityEngine;

[Serializable]
public class OnlineLevelMenu : MonoBehaviour
{
	[NonSerialized]
	public static string order = "highrating", search = string.Empty, crit = string.Empty;
	[NonSerialized]
	public static int limit = 100, currentLevel = 0;
}
