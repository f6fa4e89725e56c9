using System;
using UnityEngine;
using GooglePlayGames;
using GooglePlayGames.BasicApi.Multiplayer;

/// <summary>
/// Play Games session, kept on the Global object: sign-in, the player's id and token, and the match
/// being played.
/// </summary>
[Serializable]
public class MyGPG : MonoBehaviour
{
	[NonSerialized]
	public static bool ok = false;
	[NonSerialized]
	public static bool matchWaiting = false;
	[NonSerialized]
	public static string id = string.Empty;
	[NonSerialized]
	public static string myidtoken = string.Empty;
	[NonSerialized]
	public static string asa = string.Empty;
	[NonSerialized]
	public static int match = 0, match2 = 0;
	[NonSerialized]
	public static TurnBasedMatch myMatch;

	// The platform answers at once when it can, so ok is already set when Login returns.
	public virtual void Login()
	{
		PlayGamesPlatform.Activate();
		Social.localUser.Authenticate(OnAuthenticated);
	}

	public virtual void OnAuthenticated(bool success)
	{
		ok = success;
		if (success)
		{
			id = Social.localUser.id;
			myidtoken = PlayGamesPlatform.Instance.GetIdToken();
			PlayGamesPlatform.Instance.TurnBased.RegisterMatchDelegate(OnGotMatch);
		}
	}

	public static void OnGotMatch(TurnBasedMatch m, bool shouldAutoLaunch)
	{
		matchWaiting = true;
	}

	public virtual void Logout()
	{
		PlayGamesPlatform.Instance.SignOut();
		ok = false;
		matchWaiting = false;
	}

	/// <summary>
	/// The match's data holds the game ids as ints: the challenger's game, then the answer's.
	/// </summary>
	public static void OnMatchStarted(bool success, TurnBasedMatch m)
	{
		if (!success)
			return;
		myMatch = m;
		match = m.Data != null && m.Data.Length >= 4 ? BitConverter.ToInt32(m.Data, 0) : 0;
		match2 = m.Data != null && m.Data.Length >= 8 ? BitConverter.ToInt32(m.Data, 4) : 0;
		matchWaiting = false;
		Application.LoadLevel("matchMenu");
	}
}
