/*
 * Opens a socket on a background thread, joins the channel's chat with an anonymous nick and reads
 * lines until closed. PING lines are answered with PONG. Chat lines are split into the sender and
 * the message and queued. The game thread drains that queue through TryGetMessage. The queue is
 * the only state both threads touch, and every access to it holds its lock.
 */
using System.Collections.Generic;
using System.IO;
using System.Net.Sockets;
using System.Threading;

namespace flatHeroes
{
	/// <summary>
	/// Read-only, anonymous connection to a Twitch channel's chat (IRC). Lines are read on a
	/// background thread and handed to the game thread through TryGetMessage. The chat server is a
	/// setting (TWITCH_CHAT_HOST, this machine by default).
	/// </summary>
	public class TwitchChatReader
	{
		public string channel { get; private set; }

		/// <summary>
		/// Pairs of sender and message text, filled by Run and emptied by TryGetMessage.
		/// </summary>
		Queue<KeyValuePair<string, string>> m_messages = new Queue<KeyValuePair<string, string>>();
		TcpClient m_client;
		/// <summary>
		/// Volatile so the reader thread sees the flag set by Close from another thread.
		/// </summary>
		volatile bool m_closed;

		public TwitchChatReader(string channel)
		{
			this.channel = channel;
			Thread thread = new Thread(Run);
			// A background thread does not keep the process alive on exit.
			thread.IsBackground = true;
			thread.Start();
		}

		void Run()
		{
			try
			{
				// Connecting here, on the reader thread, keeps the constructor from blocking on
				// the network; 6667 is the standard plain IRC port.
				m_client = new TcpClient(System.Environment.GetEnvironmentVariable("TWITCH_CHAT_HOST") ?? "localhost", 6667);
				StreamReader reader = new StreamReader(m_client.GetStream());
				StreamWriter writer = new StreamWriter(m_client.GetStream());
				writer.NewLine = "\r\n";
				// A random number between 10000 and 99998 is appended to the nick for the
				// anonymous read-only login.
				writer.WriteLine("NICK justinfan" + new System.Random().Next(10000, 99999));
				writer.WriteLine("JOIN #" + channel);
				writer.Flush();
				string line;
				// m_closed is checked only between lines, so the loop notices Close once the
				// current ReadLine returns.
				while (!m_closed && (line = reader.ReadLine()) != null)
				{
					if (line.StartsWith("PING"))
					{
						// The reply echoes everything after "PING", which keeps the connection
						// open.
						writer.WriteLine("PONG" + line.Substring(4));
						writer.Flush();
						continue;
					}
					// :user!user@user.tmi.twitch.tv PRIVMSG #channel :message
					int command = line.IndexOf(" PRIVMSG #");
					int bang = line.IndexOf('!');
					// Only lines that start with a prefix, contain a sender '!' and a PRIVMSG to a
					// channel are treated as chat.
					if (!line.StartsWith(":") || command < 0 || bang < 0)
						continue;
					// The search for " :" starts at the command, so a colon inside the prefix is
					// skipped.
					int text = line.IndexOf(" :", command);
					if (text < 0)
						continue;
					lock (m_messages)
					{
						// The sender is the text between the leading ':' and the first '!', and
						// the message is everything after the " :".
						m_messages.Enqueue(new KeyValuePair<string, string>(line.Substring(1, bang - 1), line.Substring(text + 2)));
					}
				}
			}
			catch (System.Exception e)
			{
				// Any connect or read error ends the thread with a warning; TryGetMessage then
				// just keeps returning false.
				UnityEngine.Debug.LogWarning("Twitch chat of " + channel + " unavailable: " + e.Message);
			}
		}

		public bool TryGetMessage(out string user, out string message)
		{
			lock (m_messages)
			{
				if (m_messages.Count > 0)
				{
					KeyValuePair<string, string> m = m_messages.Dequeue();
					user = m.Key;
					message = m.Value;
					return true;
				}
			}
			// Both outputs are null whenever the queue is empty.
			user = message = null;
			return false;
		}

		public void Close()
		{
			m_closed = true;
			if (m_client != null)
				m_client.Close();
		}
	}
}
