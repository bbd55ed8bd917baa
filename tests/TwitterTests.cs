using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using Xunit;

namespace Tests
{
	// The survival record's tweet, through the start with the Twitter stand-in (stubs/Twitter) running.
	public class TwitterTests
	{
		// The keyboard player dodges and strikes the easy survival's missiles until one hits it near 29.8 s: a record of 26 s (00:26.79,
		// over the 25 s a tweet needs). Out of the right corner it jumps left over the missile, as a wall it jumps at holds it.
		const string Dodging =
			"3.00:RightArrow+0.6 3.10:UpArrow+0.3 3.20:LeftShift+0.05 3.00:Space+0.2 3.60:RightArrow+0.6 3.70:UpArrow+0.3 "
			+ "3.80:LeftShift+0.05 4.20:RightArrow+0.6 4.30:UpArrow+0.3 4.40:LeftShift+0.05 4.20:Space+0.2 4.80:RightArrow+0.6 "
			+ "4.90:UpArrow+0.3 5.00:LeftShift+0.05 5.40:RightArrow+0.6 5.60:LeftShift+0.05 6.00:LeftArrow+0.6 6.10:UpArrow+0.3 "
			+ "6.20:LeftShift+0.05 6.60:LeftArrow+0.6 6.80:LeftShift+0.05 7.20:LeftArrow+0.6 7.30:UpArrow+0.3 "
			+ "7.40:LeftShift+0.05 7.80:RightArrow+0.6 8.00:LeftShift+0.05 7.80:Space+0.2 8.40:RightArrow+0.6 "
			+ "8.60:LeftShift+0.05 9.00:RightArrow+0.3 9.20:LeftShift+0.05 9.30:Space+0.2 9.30:LeftArrow+0.5 10.20:RightArrow+0.6 "
			+ "10.30:UpArrow+0.3 10.40:LeftShift+0.05 10.80:RightArrow+0.6 10.90:UpArrow+0.3 11.00:LeftShift+0.05 10.80:Space+0.2 "
			+ "11.65:LeftArrow+0.6 11.65:Space+0.3 11.80:LeftShift+0.05 12.30:RightArrow+0.3 12.60:RightArrow+0.6 "
			+ "12.80:LeftShift+0.05 12.90:LeftArrow+0.6 13.10:LeftShift+0.05 12.90:Space+0.2 13.50:LeftArrow+0.6 "
			+ "13.70:LeftShift+0.05 14.10:LeftArrow+0.6 14.20:UpArrow+0.3 14.30:LeftShift+0.05 14.10:Space+0.2 "
			+ "14.70:RightArrow+0.6 14.80:UpArrow+0.3 14.90:LeftShift+0.05 14.70:Space+0.2 15.30:RightArrow+0.6 15.40:UpArrow+0.3 "
			+ "15.50:LeftShift+0.05 15.90:RightArrow+0.6 16.10:LeftShift+0.05 16.50:RightArrow+0.6 16.70:LeftShift+0.05 "
			+ "17.30:LeftArrow+0.6 17.30:Space+0.3 17.45:LeftShift+0.05 17.70:LeftArrow+0.6 17.90:LeftShift+0.05 17.70:Space+0.2 "
			+ "18.30:LeftArrow+0.6 18.50:LeftShift+0.05 18.90:RightArrow+0.6 19.00:UpArrow+0.3 19.10:LeftShift+0.05 "
			+ "18.90:Space+0.2 19.50:RightArrow+0.6 19.70:LeftShift+0.05 20.10:RightArrow+0.25 20.20:UpArrow+0.15 "
			+ "20.30:LeftShift+0.05 20.35:Space+0.2 20.35:LeftArrow+0.5 21.30:RightArrow+0.6 21.40:UpArrow+0.3 "
			+ "21.50:LeftShift+0.05 21.90:RightArrow+0.6 22.00:UpArrow+0.3 22.10:LeftShift+0.05 22.50:RightArrow+0.6 "
			+ "22.70:LeftShift+0.05 23.10:RightArrow+0.6 23.20:UpArrow+0.3 23.30:LeftShift+0.05 23.70:RightArrow+0.6 "
			+ "23.90:LeftShift+0.05 23.90:Space+0.2 24.30:LeftArrow+0.6 24.40:UpArrow+0.3 24.50:LeftShift+0.05 24.30:Space+0.2 "
			+ "24.90:LeftArrow+0.4 25.30:RightArrow+0.8 25.50:Space+0.2 28.55:Space+0.3 ";

		// A new player: the fail screen's Tweet, held on the gamepad (after the keyboard advice that the first typed key brings up is
		// closed), asks the stand-in for a token; a wrong PIN typed into the console is refused and a new token is asked for; its PIN
		// signs in as the stand-in's account, and the record's message and the survival GIF reach the stand-in's tweets folder.
		[Fact]
		public void SurvivalRecordIsTweetedAfterAWrongPin()
		{
			string save = HostRun.NewSaveDir(), tweets = Path.Combine(save, "tweets");
			TcpListener free = new TcpListener(IPAddress.Loopback, 0);
			free.Start();
			int port = ((IPEndPoint)free.LocalEndpoint).Port;
			free.Stop();
			BlockingCollection<string> said = new BlockingCollection<string>(), shown = new BlockingCollection<string>();
			StringBuilder output = new StringBuilder();
			using (Process twitter = Start(null, "Twitter.dll", tweets, port.ToString(), "survivor"))
			using (Process host = Start(port, "Host.dll", "130", Dodging + "38:Return 40:Space+1 42:Space+1 46:pad1:A+1", "1", "GameSurvival,keyboardControlP1", save, ""))
			{
				twitter.OutputDataReceived += (sender, e) => { if (e.Data != null) said.Add(e.Data); };
				twitter.BeginOutputReadLine();
				host.OutputDataReceived += (sender, e) => { if (e.Data != null) { lock (output) output.AppendLine(e.Data); shown.Add(e.Data); } };
				host.BeginOutputReadLine();
				host.ErrorDataReceived += (sender, e) => { if (e.Data != null) lock (output) output.AppendLine(e.Data); };
				host.BeginErrorReadLine();
				try
				{
					// Each PIN is typed once the game has opened its authorize address, and so waits for a PIN.
					Match request = Said(said, @"^request_token (\w+): PIN (\d{7})");
					Said(shown, "^OpenURL: .*oauth_token=" + request.Groups[1].Value);
					host.StandardInput.WriteLine(((int.Parse(request.Groups[2].Value) + 1) % 10000000).ToString("0000000"));
					host.StandardInput.Flush();
					Said(said, @"^access_token: PIN \d{7} refused");
					request = Said(said, @"^request_token (\w+): PIN (\d{7})");
					Said(shown, "^OpenURL: .*oauth_token=" + request.Groups[1].Value);
					host.StandardInput.WriteLine(request.Groups[2].Value);
					host.StandardInput.Flush();
					Said(said, "^access_token: PIN " + request.Groups[2].Value + " accepted, @survivor");
					Said(said, "^tweet by @survivor: ");
					host.WaitForExit();
				}
				finally
				{
					if (!host.HasExited) host.Kill();
					twitter.Kill();
				}
			}
			Assert.Matches(@"t=29\.0 game=InGame mode=Challenges .*level=0:challenges/easyChallenge ", output.ToString());
			Assert.Matches(@"t=31\.0 game=Results mode=Challenges .*overlay=fail ", output.ToString());
			Assert.Contains("Warning: Twitter: 401 Unauthorized", output.ToString());
			Assert.DoesNotContain("Exception:", output.ToString());
			string text = File.ReadAllText(Assert.Single(Directory.GetFiles(tweets, "*.txt")));
			Assert.Contains("26", text);
			byte[] gif = File.ReadAllBytes(Assert.Single(Directory.GetFiles(tweets, "*.gif")));
			Assert.Equal("GIF89a", System.Text.Encoding.ASCII.GetString(gif, 0, 6));
			Assert.True(gif.Length > 1000);
		}

		// Starts a program of the tests' output folder, with the stand-in's address set when a port is given.
		static Process Start(int? port, string program, params string[] args)
		{
			ProcessStartInfo psi = new ProcessStartInfo("dotnet") { RedirectStandardOutput = true, RedirectStandardInput = port != null, RedirectStandardError = port != null, UseShellExecute = false };
			psi.ArgumentList.Add(Path.Combine(AppContext.BaseDirectory, program));
			foreach (string arg in args) psi.ArgumentList.Add(arg);
			if (port != null) psi.Environment["TWITTER_SERVICE_HOST"] = "localhost:" + port;
			return Process.Start(psi);
		}

		// Waits (2 minutes at most) for a line matching pattern among the lines a program prints.
		static Match Said(BlockingCollection<string> said, string pattern)
		{
			string line;
			while (said.TryTake(out line, TimeSpan.FromMinutes(2)))
			{
				Match m = Regex.Match(line, pattern);
				if (m.Success) return m;
			}
			throw new TimeoutException("never printed: " + pattern);
		}
	}
}
