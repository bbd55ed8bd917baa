// Stand-in for Twitch's chat server (irc.chat.twitch.tv, port 6667; can't be had here). It takes the game's read-only IRC connection
// (NICK, JOIN #channel; a PING on joining and each minute, answered by PONG) and relays each line typed into it, "viewer: message", to the
// joined channels as that viewer's chat message.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Sockets;
using System.Threading;

namespace TwitchChatStandIn
{
	static class Program
	{
		class Client
		{
			public StreamWriter writer;
			public string nick = "";
			public string channel;
		}

		static List<Client> s_clients = new List<Client>();

		static void Main(string[] args)
		{
			TcpListener listener = TcpListener.Create(6667);
			listener.Start();
			Console.WriteLine("Twitch chat stand-in on port 6667; type \"viewer: message\" to chat");
			new Thread(() => { while (true) { TcpClient c = listener.AcceptTcpClient(); new Thread(() => Serve(c)) { IsBackground = true }.Start(); } }) { IsBackground = true }.Start();
			new Thread(() => { while (true) { Thread.Sleep(60000); lock (s_clients) foreach (Client c in s_clients) Send(c, "PING :tmi.twitch.tv"); } }) { IsBackground = true }.Start();
			string line;
			while ((line = Console.ReadLine()) != null)
			{
				int colon = line.IndexOf(':');
				if (colon <= 0)
				{
					Console.WriteLine("type \"viewer: message\"");
					continue;
				}
				string viewer = line.Substring(0, colon).Trim().ToLowerInvariant();
				string message = line.Substring(colon + 1).Trim();
				int sent = 0;
				lock (s_clients)
					foreach (Client c in s_clients)
						if (c.channel != null && Send(c, ":" + viewer + "!" + viewer + "@" + viewer + ".tmi.twitch.tv PRIVMSG #" + c.channel + " :" + message))
						{
							Console.WriteLine("#" + c.channel + " <" + viewer + "> " + message);
							sent++;
						}
				if (sent == 0)
					Console.WriteLine("no one has joined a channel: not sent");
			}
		}

		static void Serve(TcpClient tcp)
		{
			Client client = new Client();
			client.writer = new StreamWriter(tcp.GetStream()) { NewLine = "\r\n" };
			lock (s_clients) s_clients.Add(client);
			try
			{
				StreamReader reader = new StreamReader(tcp.GetStream());
				string line;
				while ((line = reader.ReadLine()) != null)
				{
					string[] words = line.Split(' ');
					// A login gets no numbered welcome replies and a join gets no names list, both
					// of which Twitch's server sends. PASS, CAP and the client's own PRIVMSG lines
					// are ignored, and a later JOIN replaces the single channel each connection
					// keeps.
					if (words[0] == "NICK" && words.Length > 1)
						client.nick = words[1];
					else if (words[0] == "JOIN" && words.Length > 1 && words[1].StartsWith("#"))
					{
						client.channel = words[1].Substring(1);
						Send(client, ":" + client.nick + "!" + client.nick + "@" + client.nick + ".tmi.twitch.tv JOIN #" + client.channel);
						Console.WriteLine(client.nick + " joined #" + client.channel);
						Send(client, "PING :tmi.twitch.tv");
					}
					else if (words[0] == "PONG")
						Console.WriteLine("PONG from " + client.nick);
				}
			}
			catch (IOException)
			{
			}
			lock (s_clients) s_clients.Remove(client);
			Console.WriteLine(client.nick + " left");
			tcp.Close();
		}

		static bool Send(Client client, string line)
		{
			try
			{
				lock (client.writer)
				{
					client.writer.WriteLine(line);
					client.writer.Flush();
				}
				return true;
			}
			catch (Exception)
			{
				return false;
			}
		}
	}
}
