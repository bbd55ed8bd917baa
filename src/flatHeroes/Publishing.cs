using UnityEngine;
using System;
using System.Globalization;

namespace flatHeroes
{
	/// <summary>
	/// Publishing settings of this build: what kind of build it is, how it is distributed and which
	/// content it carries. The scene holds one; Get() returns the instance set in Awake.
	/// </summary>
	public class Publishing : MonoBehaviour
	{
		public enum Build { Final, Release, Test, Debug, DEV, Development, Peru2019 }
		public enum Distribution { Steam, SurvivalDemo }
		public enum Content { Complete, Demo, DaDemo, TestEvent }

		public Build build = Build.Final;
		public Distribution distribution = Distribution.Steam;
		public Content content = Content.Complete;

		public bool allowUseKeyboard = true;
		public bool betaMessage = false;

		[Header("Unlocks")]
		public bool modesUnlocked;
		public bool darkWorldsUnlocked;
		public bool palletesUnlocked;
		public bool crazyPalettesUnlocked;
		public bool allPalettesUnlocked;
		public bool levelsUnlocked;

		[Header("Teaser expiry")]
		/// <summary>
		/// When set (or for TestEvent content) a Final build stops being playable after limitDate.
		/// </summary>
		public bool expiryDate;
		/// <summary>
		/// Expiry day in UTC, written yyyy-MM-dd.
		/// </summary>
		public string limitDateText = "2019-01-01";

		[Header("Outside services")]
		/// <summary>
		/// The Twitter sign-in service: a setting (TWITTER_SERVICE_HOST, host and port), this machine by default.
		/// </summary>
		public string twitterServiceUrl = "http://" + (Environment.GetEnvironmentVariable("TWITTER_SERVICE_HOST") ?? "localhost:8770") + "/";

		private static Publishing ms_instance;

		public static Publishing Get() { return ms_instance; }

		/// <summary>
		/// A text that does not parse gives DateTime.MinValue, so the build counts as expired.
		/// </summary>
		public DateTime limitDate
		{
			get
			{
				DateTime date;
				if (DateTime.TryParseExact(limitDateText, "yyyy-MM-dd", CultureInfo.InvariantCulture, DateTimeStyles.AssumeUniversal | DateTimeStyles.AdjustToUniversal, out date))
					return date;
				return DateTime.MinValue;
			}
		}

		void Awake()
		{
			ms_instance = this;
		}
	}
}
