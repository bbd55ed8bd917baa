using UnityEngine;
using System.Collections.Generic;
using System.Text;
using lemon;

namespace flatHeroes
{
	/// <summary>
	/// Posts to Twitter through the sign-in service at Publishing.twitterServiceUrl, using WWW:
	/// request_token gives the page where the player authorises the game and gets a PIN,
	/// access_token trades the PIN for the account, and tweet posts a message with an encoded GIF.
	/// The account is kept in PlayerPrefs. NeedsAccess: no account, sign-in can start; Initial: a
	/// sign-in request is under way, nothing to do but wait. When a request fails, or a PIN is
	/// refused, the state falls back to NeedsAccess and the failure is logged. Get() returns the
	/// instance set in Awake.
	/// </summary>
	public class PostOnTwitter : MonoBehaviour
	{
		public enum State { Initial, NeedsAccess, NeedsPIN, CanTweet }

		public State currentState { get; private set; }
		public string userID { get; private set; }
		public string userHandle { get; private set; }

		private string m_requestToken;
		private string m_accessToken;
		private WWW m_request;
		private System.Action<Dictionary<string, string>> m_onSuccess;
		private System.Action<string> m_onError;

		private static PostOnTwitter ms_instance;

		public static PostOnTwitter Get() { return ms_instance; }

		void Awake()
		{
			ms_instance = this;
			m_accessToken = PlayerPrefs.GetString("TwitterAccessToken", string.Empty);
			userID = PlayerPrefs.GetString("TwitterUserID", string.Empty);
			userHandle = PlayerPrefs.GetString("TwitterHandle", string.Empty);
			currentState = m_accessToken.Length > 0 ? State.CanTweet : State.NeedsAccess;
		}

		/// <summary>
		/// Opens the authorisation page; the player then types or copies the PIN it shows.
		/// </summary>
		public void RequestAccess()
		{
			currentState = State.Initial;
			Send("request_token", string.Empty, answer =>
			{
				m_requestToken = Read(answer, "oauth_token");
				Application.OpenURL(Read(answer, "authorize_url"));
				currentState = State.NeedsPIN;
			}, error => currentState = State.NeedsAccess);
		}

		public void EnterPIN(string pin)
		{
			currentState = State.Initial;
			Send("access_token", "oauth_token=" + Escape(m_requestToken) + "&oauth_verifier=" + Escape(pin), answer =>
			{
				m_accessToken = Read(answer, "access_token");
				userID = Read(answer, "user_id");
				userHandle = Read(answer, "screen_name");
				PlayerPrefs.SetString("TwitterAccessToken", m_accessToken);
				PlayerPrefs.SetString("TwitterUserID", userID);
				PlayerPrefs.SetString("TwitterHandle", userHandle);
				PlayerPrefs.Save();
				currentState = State.CanTweet;
			}, error => currentState = State.NeedsAccess);
		}

		/// <summary>
		/// Posts the message with the GIF (base 64); petition follows the request and its result is
		/// 1 once posted.
		/// </summary>
		public void TweetMessage(string message, string encodedGif, PetitionChecker<int> petition)
		{
			petition.state = PetitionChecker<int>.State.Processing;
			Send("tweet", "access_token=" + Escape(m_accessToken) + "&status=" + Escape(message) + "&media=" + Escape(encodedGif), answer =>
			{
				petition.result = 1;
				petition.state = PetitionChecker<int>.State.Succeeded;
			}, error => petition.state = PetitionChecker<int>.State.Failed);
		}

		/// <summary>
		/// Forgets the account and any sign-in in progress.
		/// </summary>
		public void ResetState()
		{
			m_request = null;
			m_requestToken = m_accessToken = userID = userHandle = string.Empty;
			PlayerPrefs.DeleteKey("TwitterAccessToken");
			PlayerPrefs.DeleteKey("TwitterUserID");
			PlayerPrefs.DeleteKey("TwitterHandle");
			currentState = State.NeedsAccess;
		}

		void Send(string endpoint, string form, System.Action<Dictionary<string, string>> onSuccess, System.Action<string> onError)
		{
			m_onSuccess = onSuccess;
			m_onError = onError;
			m_request = new WWW(Publishing.Get().twitterServiceUrl.TrimEnd('/') + "/" + endpoint, Encoding.UTF8.GetBytes(form.Length > 0 ? form : "-"));
		}

		void Update()
		{
			if (m_request == null || !m_request.isDone)
				return;
			WWW request = m_request;
			m_request = null;
			if (request.error != null)
			{
				Debug.LogWarning("Twitter: " + request.error);
				m_onError(request.error);
				return;
			}
			Dictionary<string, string> answer = new Dictionary<string, string>();
			foreach (string pair in request.text.Split('&'))
			{
				int equal = pair.IndexOf('=');
				if (equal > 0)
					answer[System.Uri.UnescapeDataString(pair.Substring(0, equal))] = System.Uri.UnescapeDataString(pair.Substring(equal + 1));
			}
			m_onSuccess(answer);
		}

		static string Read(Dictionary<string, string> answer, string key)
		{
			string value;
			return answer.TryGetValue(key, out value) ? value : string.Empty;
		}

		static string Escape(string text)
		{
			return System.Uri.EscapeDataString(text ?? string.Empty);
		}
	}
}
