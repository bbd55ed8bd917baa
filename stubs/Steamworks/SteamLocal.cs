// Stand-in for the Steam client's account and servers: the one local user and the files under
// Application.persistentDataPath/steam that keep stats, achievements, leaderboards and cloud files between runs.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using UnityEngine;

namespace Steamworks
{
	internal static class SteamLocal
	{
		internal class Entry
		{
			public ulong steamId;
			public int score;
			public int[] details;
			public string name; // the user's persona name when the entry was written
		}

		internal class Board
		{
			public string name;
			public ELeaderboardSortMethod sort;
			public ELeaderboardDisplayType display;
			public List<Entry> entries = new List<Entry>();
		}

		/// <summary>
		/// The user comes from the STEAM_ID environment variable, or a fixed id otherwise, rather
		/// than from a signed-in Steam account.
		/// </summary>
		internal static readonly CSteamID userId = new CSteamID(ulong.TryParse(Environment.GetEnvironmentVariable("STEAM_ID"), out ulong id) ? id : 76561197960265729UL);
		internal static readonly string personaName = Setting("STEAM_PERSONA_NAME", "Player");
		internal static readonly string language = Setting("STEAM_LANGUAGE", "english");

		internal static readonly Dictionary<string, float> stats = new Dictionary<string, float>();
		internal static readonly HashSet<string> achievements = new HashSet<string>();
		/// <summary>
		/// Boards hold only the entries stored in the local file, so rankings cover just the users
		/// written there, unlike Steam, whose boards are shared by every user of the game.
		/// </summary>
		internal static readonly List<Board> boards = new List<Board>();
		internal static readonly Dictionary<ulong, string> names = new Dictionary<ulong, string>(); // of the users in downloaded entries
		private static string s_loaded;

		private static string Setting(string name, string fallback)
		{
			string v = Environment.GetEnvironmentVariable(name);
			return string.IsNullOrEmpty(v) ? fallback : v;
		}

		internal static string Folder(string sub = null)
		{
			string dir = Path.Combine(Application.persistentDataPath, "steam");
			if (sub != null) dir = Path.Combine(dir, sub);
			Directory.CreateDirectory(dir);
			return dir;
		}

		private static string StatsFile { get { return Path.Combine(Folder(), "stats.txt"); } }
		private static string BoardsFile { get { return Path.Combine(Folder(), "leaderboards.txt"); } }

		// Reads what earlier runs stored in the save folder before the first use, and again once the folder changes (tests switch it).
		internal static void Load()
		{
			if (s_loaded == Application.persistentDataPath) return;
			s_loaded = Application.persistentDataPath;
			stats.Clear();
			achievements.Clear();
			boards.Clear();
			if (File.Exists(StatsFile))
			{
				foreach (string line in File.ReadAllLines(StatsFile))
				{
					string[] f = line.Split('\t');
					if (f[0] == "achievement" && f.Length == 2) achievements.Add(f[1]);
					else if (f[0] == "stat" && f.Length == 3) stats[f[1]] = float.Parse(f[2], CultureInfo.InvariantCulture);
				}
			}
			if (File.Exists(BoardsFile))
			{
				Board board = null;
				foreach (string line in File.ReadAllLines(BoardsFile))
				{
					string[] f = line.Split('\t');
					if (f[0] == "board" && f.Length == 4)
					{
						board = new Board { name = f[1], sort = (ELeaderboardSortMethod)int.Parse(f[2]), display = (ELeaderboardDisplayType)int.Parse(f[3]) };
						boards.Add(board);
					}
					else if (f[0] == "entry" && (f.Length == 4 || f.Length == 5) && board != null)
					{
						int[] details = f[3].Length == 0 ? new int[0] : Array.ConvertAll(f[3].Split(','), int.Parse);
						board.entries.Add(new Entry { steamId = ulong.Parse(f[1]), score = int.Parse(f[2]), details = details, name = f.Length == 5 ? f[4] : null });
					}
				}
			}
		}

		internal static void SaveStats()
		{
			var lines = new List<string>();
			foreach (string a in achievements) lines.Add("achievement\t" + a);
			foreach (var s in stats) lines.Add("stat\t" + s.Key + "\t" + s.Value.ToString("R", CultureInfo.InvariantCulture));
			File.WriteAllLines(StatsFile, lines);
		}

		internal static void SaveBoards()
		{
			var lines = new List<string>();
			foreach (Board b in boards)
			{
				lines.Add("board\t" + b.name + "\t" + (int)b.sort + "\t" + (int)b.display);
				foreach (Entry e in b.entries) lines.Add("entry\t" + e.steamId + "\t" + e.score + "\t" + string.Join(",", e.details) + "\t" + e.name);
			}
			File.WriteAllLines(BoardsFile, lines);
		}

		// Entries best first by the board's sort method; rank = index + 1.
		internal static List<Entry> Ranked(Board board)
		{
			if (board.sort == ELeaderboardSortMethod.k_ELeaderboardSortMethodAscending)
				return board.entries.OrderBy(e => e.score).ToList();
			return board.entries.OrderByDescending(e => e.score).ToList();
		}
	}
}
