/*
 * Fetches the Steam store's app-details JSON for the running app as a lemon Action and reports the
 * outcome through a caller-supplied PetitionChecker. OnStart builds the query from
 * SteamManager.s_appID, starts the download and marks the checker Processing. Step polls until the
 * download is done, reshapes the text so JsonUtility can map it onto Stats, and leaves the checker
 * Succeeded or Failed.
 */
using lemon;
using UnityEngine;
using System;
using System.Collections.Generic;

namespace flatHeroes
{
	public class RequestSteamGameStats : lemon.Action
	{
		[Serializable]
		public class Stats
		{
			[Serializable]
			public class GameData
			{
				[Serializable]
				public class PriceOverview
				{
					public string currency;
					public int initial;
					public int final;
					public float discount_percent;
				}
				public PriceOverview price_overview;
			}
			public bool success;
			public GameData data;
		}

		//https://store.steampowered.com/api/appdetails?appids=228280

		private WWW m_postResult;
		private string m_queryUrl = "http://store.steampowered.com/api/appdetails";

		private PetitionChecker<Stats> m_petitionChecker;

		public RequestSteamGameStats( PetitionChecker<Stats> petitionChecker )
		{
			m_petitionChecker = petitionChecker;
		}

		protected override void OnStart()
		{
			uint appId = SteamManager.s_appID;
			string appIdString = "?appids=" + appId;
			m_postResult = new WWW( m_queryUrl + appIdString );
			m_petitionChecker.state = PetitionChecker<Stats>.State.Processing;
		}

		protected override ActionStatus Step()
		{
			// While the download is pending the action keeps running; once it ends, Step always
			// returns Stopped.
			if (!m_postResult.isDone)
			{
				return ActionStatus.Started;
			}
			if (m_postResult.error != null)
			{
				m_petitionChecker.state = PetitionChecker<Stats>.State.Failed;
			}
			else
			{
				// Succeeded is set first and downgraded below if parsing throws or the payload's
				// success is false.
				m_petitionChecker.state = PetitionChecker<Stats>.State.Succeeded;
				string s = m_postResult.text;
				// The reply wraps the details in an object keyed by the app id, which no Stats
				// field can match. Removing that prefix and one brace near the end leaves the
				// inner object.
				string key = "{\"" + SteamManager.s_appID + "\":"; //Hack
				s = s.Replace( key, string.Empty );
				//Slice
				s = s.Remove(s.Length-2, 1);
				try
				{
					m_petitionChecker.result = JsonUtility.FromJson<Stats>(s);
					if( m_petitionChecker.result.success == false )
						m_petitionChecker.state = PetitionChecker<Stats>.State.Failed;
				}
				catch
				{
					m_petitionChecker.state = PetitionChecker<Stats>.State.Failed;
				}
			}
			return ActionStatus.Stopped;
		}
	}
}
