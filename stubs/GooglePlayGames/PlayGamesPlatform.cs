// Stand-in for the Play Games plug-in: sign-in from GAME_PLAYER, turn-based matches kept as files in GAME_MATCHES.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using GooglePlayGames.BasicApi.Multiplayer;
using UnityEngine;
using UnityEngine.SocialPlatforms;

namespace GooglePlayGames
{
	public class PlayGamesPlatform : ISocialPlatform
	{
		static PlayGamesPlatform instance;
		readonly LocalUser user = new LocalUser();
		readonly TurnBasedClient turnBased = new TurnBasedClient();

		public static PlayGamesPlatform Instance { get { return instance ?? (instance = new PlayGamesPlatform()); } }

		public static PlayGamesPlatform Activate()
		{
			Social.Active = Instance;
			return Instance;
		}

		public ILocalUser localUser { get { return user; } }
		public ITurnBasedMultiplayerClient TurnBased { get { return turnBased; } }
		/// <summary>
		/// The real plug-in returns a token issued at Google sign-in; here it is "idtoken-" plus
		/// the GAME_PLAYER name, or null before sign-in.
		/// </summary>
		public string GetIdToken() { return user.authenticated ? "idtoken-" + user.id : null; }
		public void SignOut() { user.signedIn = null; }
		/// <summary>
		/// Unlike the real call, which reports achievement progress, this records nothing and only
		/// tells whether a player is signed in.
		/// </summary>
		public void ReportProgress(string achievementID, double progress, Action<bool> callback) { callback(user.authenticated); }

		internal static string Player { get { return Instance.user.signedIn; } }

		class LocalUser : ILocalUser
		{
			internal string signedIn;
			public bool authenticated { get { return signedIn != null; } }
			public string id { get { return signedIn ?? "0"; } }
			public string userName { get { return signedIn ?? ""; } }

			/// <summary>Succeeds at once when GAME_PLAYER names a player.</summary>
			public void Authenticate(Action<bool> callback)
			{
				// The real plug-in may show a sign-in screen and answer later; here the answer
				// comes before Authenticate returns, from GAME_PLAYER alone.
				string player = Environment.GetEnvironmentVariable("GAME_PLAYER");
				signedIn = string.IsNullOrEmpty(player) ? null : player;
				callback(signedIn != null);
			}
		}
	}
}

namespace GooglePlayGames.BasicApi.Multiplayer
{
	public delegate void MatchDelegate(TurnBasedMatch match, bool shouldAutoLaunch);

	public interface ITurnBasedMultiplayerClient
	{
		void CreateWithInvitationScreen(uint minOpponents, uint maxOpponents, uint variant, Action<bool, TurnBasedMatch> callback);
		void AcceptFromInbox(Action<bool, TurnBasedMatch> callback);
		void TakeTurn(TurnBasedMatch match, byte[] data, string pendingParticipantId, Action<bool> callback);
		void Finish(TurnBasedMatch match, byte[] data, MatchOutcome outcome, Action<bool> callback);
		void RegisterMatchDelegate(MatchDelegate del);
	}

	public class Participant
	{
		public string ParticipantId { get; internal set; }
		public string DisplayName { get; internal set; }
	}

	public class TurnBasedMatch
	{
		public enum MatchStatus { Active, AutoMatching, Cancelled, Complete, Expired, Unknown, Deleted }
		public string MatchId { get; internal set; }
		public byte[] Data { get; internal set; }
		public List<Participant> Participants { get; internal set; }
		public string SelfParticipantId { get; internal set; }
		public string PendingParticipantId { get; internal set; }
		public uint AvailableAutomatchSlots { get; internal set; }
		public MatchStatus Status { get; internal set; }
	}

	public class MatchOutcome
	{
		public enum ParticipantResult { None = 0, Win = 1, Loss = 2, Tie = 3 }
		internal Dictionary<string, ParticipantResult> results = new Dictionary<string, ParticipantResult>();
		/// <summary>
		/// placement is ignored.
		/// </summary>
		public void SetParticipantResult(string participantId, ParticipantResult result, uint placement) { results[participantId] = result; }
	}

	/// <summary>Each match is one XML file: participants with their results and what they last saw, the data, whose turn it is.</summary>
	class TurnBasedClient : ITurnBasedMultiplayerClient
	{
		static string Folder
		{
			get
			{
				string dir = Environment.GetEnvironmentVariable("GAME_MATCHES");
				if (string.IsNullOrEmpty(dir)) dir = Path.Combine(Application.persistentDataPath, "matches");
				Directory.CreateDirectory(dir);
				return dir;
			}
		}

		static string Pid(string player) { return "p_" + player; }

		static IEnumerable<XElement> All()
		{
			return Directory.GetFiles(Folder, "*.xml").Select(f => XElement.Load(f)).OrderBy(m => (long)m.Attribute("created"));
		}

		static void Save(XElement m) { m.Save(Path.Combine(Folder, (string)m.Attribute("id") + ".xml")); }

		static XElement Load(TurnBasedMatch match) { return XElement.Load(Path.Combine(Folder, match.MatchId + ".xml")); }

		static TurnBasedMatch View(XElement m)
		{
			string status = (string)m.Attribute("status");
			return new TurnBasedMatch {
				MatchId = (string)m.Attribute("id"),
				Data = Convert.FromBase64String((string)m.Attribute("data")),
				Participants = m.Elements("participant").Select(p => new Participant { ParticipantId = (string)p.Attribute("id"), DisplayName = (string)p.Attribute("name") }).ToList(),
				SelfParticipantId = Pid(PlayGamesPlatform.Player),
				PendingParticipantId = (string)m.Attribute("pending"),
				AvailableAutomatchSlots = (uint)m.Attribute("slots"),
				Status = (TurnBasedMatch.MatchStatus)Enum.Parse(typeof(TurnBasedMatch.MatchStatus), status)
			};
		}

		static XElement Participant(string player)
		{
			return new XElement("participant", new XAttribute("id", Pid(player)), new XAttribute("name", player), new XAttribute("result", "None"), new XAttribute("seen", "1"));
		}

		/// <summary>
		/// Unlike the real plug-in, no invitation screen is shown: the opponent comes from
		/// GAME_OPPONENT, and a slot stays open if it is unset.
		/// </summary>
		public void CreateWithInvitationScreen(uint minOpponents, uint maxOpponents, uint variant, Action<bool, TurnBasedMatch> callback)
		{
			string self = PlayGamesPlatform.Player;
			if (self == null) {
				callback(false, null);
				return;
			}
			string opponent = Environment.GetEnvironmentVariable("GAME_OPPONENT");
			long created = DateTime.UtcNow.Ticks;
			XElement m = new XElement("match", new XAttribute("id", "m" + created), new XAttribute("created", created), new XAttribute("status", "Active"),
				new XAttribute("data", ""), new XAttribute("pending", Pid(self)), new XAttribute("slots", string.IsNullOrEmpty(opponent) ? 1 : 0), Participant(self));
			if (!string.IsNullOrEmpty(opponent)) m.Add(Participant(opponent));
			Save(m);
			callback(true, View(m));
		}

		/// <summary>The oldest match that waits for this player (or has an open slot), or that ended since the player last saw it.</summary>
		public void AcceptFromInbox(Action<bool, TurnBasedMatch> callback)
		{
			XElement found = Waiting().FirstOrDefault();
			if (found == null) {
				callback(false, null);
				return;
			}
			string self = Pid(PlayGamesPlatform.Player);
			XElement me = found.Elements("participant").FirstOrDefault(p => (string)p.Attribute("id") == self);
			if (me == null) {
				found.Add(me = Participant(PlayGamesPlatform.Player));
				found.SetAttributeValue("slots", 0);
				found.SetAttributeValue("pending", self);
			}
			me.SetAttributeValue("seen", "1");
			Save(found);
			callback(true, View(found));
		}

		static IEnumerable<XElement> Waiting()
		{
			if (PlayGamesPlatform.Player == null) return new XElement[0];
			string self = Pid(PlayGamesPlatform.Player);
			return All().Where(m => {
				XElement me = m.Elements("participant").FirstOrDefault(p => (string)p.Attribute("id") == self);
				if ((string)m.Attribute("status") == "Complete") return me != null && (string)me.Attribute("seen") == "0";
				if (me != null) return (string)m.Attribute("pending") == self;
				return (string)m.Attribute("pending") == "" && (int)m.Attribute("slots") > 0;
			});
		}

		public void TakeTurn(TurnBasedMatch match, byte[] data, string pendingParticipantId, Action<bool> callback)
		{
			XElement m = Load(match);
			m.SetAttributeValue("data", Convert.ToBase64String(data));
			m.SetAttributeValue("pending", pendingParticipantId ?? "");
			Save(m);
			callback(true);
		}

		public void Finish(TurnBasedMatch match, byte[] data, MatchOutcome outcome, Action<bool> callback)
		{
			XElement m = Load(match);
			m.SetAttributeValue("data", Convert.ToBase64String(data));
			m.SetAttributeValue("status", "Complete");
			m.SetAttributeValue("pending", "");
			string self = Pid(PlayGamesPlatform.Player);
			foreach (XElement p in m.Elements("participant")) {
				string id = (string)p.Attribute("id");
				MatchOutcome.ParticipantResult result;
				if (outcome.results.TryGetValue(id, out result)) p.SetAttributeValue("result", result.ToString());
				p.SetAttributeValue("seen", id == self ? "1" : "0");
			}
			Save(m);
			callback(true);
		}

		static readonly HashSet<string> announced = new HashSet<string>();

		/// <summary>Calls back at once for each match that waits for the signed-in player, once a match and player in a run, as a notification would.</summary>
		public void RegisterMatchDelegate(MatchDelegate del)
		{
			// The real delegate is called on later match notifications; here it is called only for
			// matches waiting at the moment of registering.
			foreach (XElement m in Waiting().ToList())
				if (announced.Add(PlayGamesPlatform.Player + "/" + (string)m.Attribute("id") + "/" + (string)m.Attribute("status"))) del(View(m), false);
		}
	}
}
