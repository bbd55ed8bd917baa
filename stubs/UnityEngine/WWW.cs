// Stand-in for Unity's WWW: the real HTTP request (GET, or POST of form data) run in the background;
// without a network it finishes with its error.
using System;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading.Tasks;

namespace UnityEngine
{
	/// <summary>
	/// The constructor starts the request. Until it completes, text reads empty and error reads
	/// null. After that, a failing status code or a thrown exception sets error, and a failing
	/// response's body still sets text.
	/// </summary>
	public class WWW
	{
		static readonly HttpClient s_client = new HttpClient();
		readonly Task m_task;
		string m_text = "";
		string m_error;

		public WWW(string url) : this(url, null) { }

		public WWW(string url, byte[] postData)
		{
			m_task = Send(url, postData);
		}

		async Task Send(string url, byte[] postData)
		{
			try
			{
				HttpResponseMessage response;
				if (postData == null)
					response = await s_client.GetAsync(url).ConfigureAwait(false);
				else
				{
					ByteArrayContent content = new ByteArrayContent(postData);
					content.Headers.ContentType = new MediaTypeHeaderValue("application/x-www-form-urlencoded");
					response = await s_client.PostAsync(url, content).ConfigureAwait(false);
				}
				m_text = await response.Content.ReadAsStringAsync().ConfigureAwait(false);
				if (!response.IsSuccessStatusCode)
					m_error = (int)response.StatusCode + " " + response.ReasonPhrase;
			}
			catch (Exception e)
			{
				m_error = e.Message;
			}
		}

		public bool isDone { get { return m_task.IsCompleted; } }
		public string error { get { return isDone ? m_error : null; } }
		public string text { get { return isDone ? m_text : ""; } }
	}
}
