// Stand-in for Twitter's PIN sign-in and posting service (src/flatHeroes/PostOnTwitter.cs), a plain HTTP server on this machine.
// request_token gives a fresh token and its authorize address and prints the PIN for it (GET authorize shows it, as Twitter's page
// does); access_token takes only that PIN for that token and answers with an access token and the account signed in here (the
// handle given on the command line, else this machine's user; its id follows from the handle); tweet takes only that access token
// and writes the message and the decoded GIF into the tweets folder.
// Arguments: [tweets folder (default: twitter-tweets under the temp dir)] [port (default 8770)] [handle].
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Security.Cryptography;
using System.Text;

namespace TwitterStandIn
{
	static class Program
	{
		static void Main(string[] args)
		{
			string folder = Path.GetFullPath(args.Length > 0 && args[0] != "" ? args[0] : Path.Combine(Path.GetTempPath(), "twitter-tweets"));
			string port = args.Length > 1 && args[1] != "" ? args[1] : "8770";
			string handle = args.Length > 2 && args[2] != "" ? args[2] : Environment.UserName;
			string userId = (BitConverter.ToUInt64(SHA256.HashData(Encoding.UTF8.GetBytes(handle.ToLowerInvariant())), 0) % 1000000000000UL).ToString();
			Dictionary<string, string> pins = new Dictionary<string, string>(), accounts = new Dictionary<string, string>();
			Directory.CreateDirectory(folder);
			HttpListener listener = new HttpListener();
			listener.Prefixes.Add("http://*:" + port + "/");
			listener.Start();
			Console.WriteLine("Twitter stand-in on port " + port + ", signed in as @" + handle + ", tweets go to " + folder);
			while (true)
			{
				HttpListenerContext context = listener.GetContext();
				Dictionary<string, string> form = Form(new StreamReader(context.Request.InputStream).ReadToEnd());
				string token, answer = null;
				switch (context.Request.Url.AbsolutePath.Trim('/'))
				{
					case "request_token":
						token = Convert.ToHexString(RandomNumberGenerator.GetBytes(16));
						pins[token] = RandomNumberGenerator.GetInt32(10000000).ToString("0000000");
						string authorize = "http://" + context.Request.Url.Authority + "/authorize?oauth_token=" + token;
						Console.WriteLine("request_token " + token + ": PIN " + pins[token] + " (" + authorize + ")");
						answer = "oauth_token=" + token + "&authorize_url=" + Uri.EscapeDataString(authorize);
						break;
					case "authorize":
						if (pins.TryGetValue(context.Request.QueryString["oauth_token"] ?? "", out string pin))
							answer = "Authorised @" + handle + ". PIN: " + pin;
						break;
					case "access_token":
						if (form.TryGetValue("oauth_token", out token) && pins.TryGetValue(token, out pin) && Value(form, "oauth_verifier") == pin)
						{
							pins.Remove(token);
							string access = Convert.ToHexString(RandomNumberGenerator.GetBytes(16));
							accounts[access] = handle;
							Console.WriteLine("access_token: PIN " + pin + " accepted, @" + handle);
							answer = "access_token=" + access + "&user_id=" + userId + "&screen_name=" + Uri.EscapeDataString(handle);
						}
						else
							Console.WriteLine("access_token: PIN " + Value(form, "oauth_verifier") + " refused");
						break;
					case "tweet":
						if (accounts.ContainsKey(Value(form, "access_token")))
						{
							string name = Path.Combine(folder, DateTime.UtcNow.ToString("yyyyMMdd-HHmmss-fff"));
							File.WriteAllText(name + ".txt", Value(form, "status"));
							File.WriteAllBytes(name + ".gif", Convert.FromBase64String(Value(form, "media")));
							Console.WriteLine("tweet by @" + accounts[Value(form, "access_token")] + ": " + name + ".txt, " + name + ".gif");
							answer = "id=" + Path.GetFileName(name);
						}
						break;
				}
				context.Response.StatusCode = answer != null ? 200 : 401;
				byte[] body = Encoding.UTF8.GetBytes(answer ?? "refused");
				context.Response.OutputStream.Write(body, 0, body.Length);
				context.Response.Close();
			}
		}

		static Dictionary<string, string> Form(string body)
		{
			Dictionary<string, string> form = new Dictionary<string, string>();
			foreach (string pair in body.Split('&'))
			{
				int equal = pair.IndexOf('=');
				if (equal > 0)
					form[Uri.UnescapeDataString(pair.Substring(0, equal))] = Uri.UnescapeDataString(pair.Substring(equal + 1).Replace('+', ' '));
			}
			return form;
		}

		static string Value(Dictionary<string, string> form, string key)
		{
			return form.TryGetValue(key, out string value) ? value : "";
		}
	}
}
