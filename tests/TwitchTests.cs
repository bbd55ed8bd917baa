using System;
using System.Diagnostics;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using Xunit;

namespace Tests
{
	// The streamer survival through the start, its chat served by the Twitch chat stand-in (stubs/TwitchChat).
	public class TwitchTests
	{
		// A save where survival is open and the options hold a Twitch channel; the keyboard player picks Survival Twitch in the menu,
		// three pads join (four players) and Return starts it; the test build's god mode keeps the idle players alive to the round's
		// end (with all dead the level retries and a new round starts before the votes count). Once the game has joined the channel,
		// votes are typed into the stand-in: bob's second vote moves his vote from 3 to 2 and "3 rocks" is no vote, so the round ends
		// 2 (two votes), 3 (one), 1 (none), and option 2's enemies spawn: when the round ends, more of them are alive than the moment
		// before.
		[Fact]
		public void ChatVotesDecideWhichEnemiesTheCrowdSpawns()
		{
			string save = SurvivalEndTests.SurvivalOpenSave();
			File.WriteAllText(Path.Combine(save, "PlayerPrefs.txt"), "s\tTwitchChannel\tdevchan\n");

			ProcessStartInfo psi = new ProcessStartInfo("dotnet") { RedirectStandardInput = true, RedirectStandardOutput = true, UseShellExecute = false };
			psi.ArgumentList.Add(Path.Combine(AppContext.BaseDirectory, "TwitchChat.dll"));
			StringBuilder chatOutput = new StringBuilder();
			ManualResetEventSlim joined = new ManualResetEventSlim();
			using (Process chat = Process.Start(psi))
			{
				chat.OutputDataReceived += (s, e) => { lock (chatOutput) chatOutput.AppendLine(e.Data); if (e.Data != null && e.Data.Contains(" joined #devchan")) joined.Set(); };
				chat.BeginOutputReadLine();
				Thread.Sleep(2000);
				Task<string> run = Task.Run(() => HostRun.Run(43, "3:RightArrow 5:Space 7:Space+1 10:Space 12:RightArrow 13:RightArrow 14:RightArrow 15:RightArrow 16:RightArrow 17:RightArrow 18:Space 20:Space 21:pad1:A 21.5:pad2:A 22:pad3:A 24:Return+1", 3, "Menu,godMode", save));
				Assert.True(joined.Wait(TimeSpan.FromSeconds(150)), chatOutput.ToString());
				chat.StandardInput.Write("ann: 2\nbob: 3\ncat: 3\ndan: 3 rocks\nbob: 2\n");
				chat.StandardInput.Flush();
				string output = run.Result;
				chat.Kill();
				chat.WaitForExit();

				Assert.Contains("PONG from justinfan", chatOutput.ToString());
				Assert.Matches(@"game=InGame mode=Challenges meta=Survival players=4 .*level=8:challenges/twitchChallenge ", output);
				Match votes = Regex.Match(output, @"crowd=1:\w+\(0\),2:(\w+)\(2\),3:\w+\(1\) ");
				Assert.True(votes.Success, output);
				MatchCollection lines = Regex.Matches(output, @"crowd=(\S+) alive=(\S+)");
				int end = 1;
				while (end < lines.Count && !(lines[end - 1].Groups[1].Value.Contains("(2)") && lines[end].Groups[1].Value.EndsWith("(0)")))
					end++;
				Assert.True(end < lines.Count, output);
				Assert.True(Alive(lines[end].Groups[2].Value, votes.Groups[1].Value) > Alive(lines[end - 1].Groups[2].Value, votes.Groups[1].Value), lines[end - 1].Value + " / " + lines[end].Value);
				Assert.DoesNotContain("unavailable", output);
			}
		}

		static int Alive(string alive, string type)
		{
			Match count = Regex.Match(alive, @"\b" + type + @":(\d+)");
			return count.Success ? int.Parse(count.Groups[1].Value) : 0;
		}
	}
}
