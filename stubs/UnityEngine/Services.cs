// Stand-in for the Unity services the scripts import: social platform, ads, analytics and image effects; plain state, no network.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.SocialPlatforms;

namespace UnityEngine.SocialPlatforms
{
	public interface ILocalUser
	{
		bool authenticated { get; }
		string id { get; }
		string userName { get; }
		void Authenticate(Action<bool> callback);
	}

	public interface ISocialPlatform
	{
		ILocalUser localUser { get; }
		void ReportProgress(string achievementID, double progress, Action<bool> callback);
	}
}

namespace UnityEngine
{
	public static class Social
	{
		/// <summary>The platform in use; with none set, the user is never signed in.</summary>
		public static ISocialPlatform Active = new Offline();

		public static ILocalUser localUser { get { return Active.localUser; } }
		public static void ReportProgress(string achievementID, double progress, Action<bool> callback) { Active.ReportProgress(achievementID, progress, callback); }

		class Offline : ISocialPlatform, ILocalUser
		{
			public ILocalUser localUser { get { return this; } }
			public bool authenticated { get { return false; } }
			public string id { get { return "0"; } }
			public string userName { get { return ""; } }
			public void Authenticate(Action<bool> callback) { callback(false); }
			public void ReportProgress(string achievementID, double progress, Action<bool> callback) { callback(false); }
		}
	}
}

namespace UnityEngine.Advertisements
{
	public static class Advertisement
	{
		/// <summary>How many ads were shown.</summary>
		public static int shown;
		public static bool IsReady() { return true; }
		public static void Show()
		{
			shown++;
			Engine.Log("ad shown");
		}
	}
}

namespace UnityEngine.Analytics
{
	public enum AnalyticsResult { Ok }

	public static class Analytics
	{
		/// <summary>The events sent, each with its parameters.</summary>
		public static List<KeyValuePair<string, IDictionary<string, object>>> events = new List<KeyValuePair<string, IDictionary<string, object>>>();

		public static AnalyticsResult CustomEvent(string name, IDictionary<string, object> data)
		{
			events.Add(new KeyValuePair<string, IDictionary<string, object>>(name, new Dictionary<string, object>(data)));
			Engine.Log("event " + name + string.Concat(data.Select(p => " " + p.Key + "=" + p.Value)));
			return AnalyticsResult.Ok;
		}
	}
}

namespace UnityStandardAssets.ImageEffects
{
	public class ColorCorrectionCurves : UnityEngine.MonoBehaviour
	{
		public UnityEngine.AnimationCurve redChannel, greenChannel, blueChannel;
		public int updates;
		public void UpdateParameters() { updates++; }
	}
}

/// <summary>Stand-in for an imported image effect on the camera.</summary>
public class GlitchEffect : UnityEngine.MonoBehaviour
{
	public float intensity;
}
