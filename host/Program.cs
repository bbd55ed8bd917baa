using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using UnityEngine;
using flatHeroes;

namespace Host
{
	// Plays Unity's part: builds the scene objects in code, wakes them and runs frames at a fixed step.
	// Arguments, all optional: seconds to run, key script, gamepads plugged in, a TestSettings initial state (makes a Test build), save folder,
	// Publishing settings (content, distribution or build names, comma-separated).
	public static class Program
	{
		public const float frameTime = 1f / 60f;

		public static int Main(string[] args)
		{
			float seconds = args.Length > 0 && args[0] != "" ? float.Parse(args[0], CultureInfo.InvariantCulture) : 30f;
			string keys = args.Length > 1 ? args[1] : "";
			int pads = args.Length > 2 && args[2] != "" ? int.Parse(args[2]) : 0;
			string testState = args.Length > 3 ? args[3] : "";
			if (args.Length > 4 && args[4] != "") Application.persistentDataPath = args[4];
			if (args.Length > 5) Scene.publishingSettings = args[5];
			Run(seconds, keys, pads, testState);
			return 0;
		}

		public static void Run(float seconds, string keys, int pads, string testState)
		{
			// Pads plugged in at launch are there before the scene wakes (the game counts them when it starts).
			KeyScript script = new KeyScript(keys);
			for (int i = 0; i < pads; i++) script.pads.Add(Rewired.ReInput.PlugVirtualJoystick());
			Scene.Build(testState);
			float t = 0f;
			float nextReport = 1f;
			while (t < seconds && !EngineLoop.quitRequested)
			{
				script.Apply(t);
				EngineLoop.Step(frameTime);
				t += frameTime;
				if (t >= nextReport)
				{
					Console.WriteLine(StateLine(t));
					nextReport += 1f;
				}
			}
		}

		public static string StateLine(float t)
		{
			Game game = Game.Get();
			string state = game != null ? game.GetState().ToString() : "-";
			string mode = game != null ? game.GetMode().ToString() : "-";
			string meta = game != null ? game.metaMode.ToString() : "-";
			int players = PlayerManager.main != null ? PlayerManager.main.numActivePlayers : 0;
			int enemies = 0;
			try { enemies = EnemyManager.main != null ? EnemyManager.main.GetNumEnemies() : 0; } catch (NullReferenceException) { } // no enemy stage before a level starts
			GameMode gameMode = Game.modes != null ? GameMode.current : null;
			LevelScheduler scheduler = gameMode != null ? gameMode.levelScheduler : null;
			string level = scheduler != null ? scheduler.levelIndex + ":" + scheduler.currentlevelName : "-";
			float score = players > 0 && gameMode != null ? gameMode.GetTeamOfPlayerScore(PlayerManager.main.activePlayers[0]) : 0f;
			CrowdSpawning crowd = Game.challengeMode != null && state == "InGame" ? Game.challengeMode.GetCrowdSpawning() : null;
			TextMesh votes = crowd != null ? crowd.GetComponentInChildren<TextMesh>() : null;
			string alive = state == "InGame" && EnemyManager.main != null ? string.Join(",", EnemyManager.main.GetActiveEnemies().GroupBy(e => e.enemyType).Select(g => g.Key + ":" + g.Count())) : "";
			GameMenuAction menu = GameMenu.GetMenuAction();
			string menuText = menu != null && menu.isActive ? string.Join("/", GameMenu.GetSelectedMenuOptions()) : "-";
			return string.Format(CultureInfo.InvariantCulture, "[state] t={0:0.0} game={1} mode={2} meta={3} players={4} enemies={5} level={6} score={7} menu={8} overlay={9} music={10:0.00} replay={11} wave={12} rank={13} crowd={14} alive={15} trailer={16}",
				t, state, mode, meta, players, enemies, level, score, menuText, PauseManager.Get() != null && PauseManager.Get().isPaused ? "pause"
				: OptionsMenu.Get() != null && OptionsMenu.Get().lemonActive ? "options" : CreditsScreen.Get() != null && CreditsScreen.Get().lemonActive ? "credits"
				: ScoreScreen.Get() != null && ScoreScreen.Get().isActive ? "scores" : CoopFailScreen.Get() != null && CoopFailScreen.Get().isActive ? "fail" : "-",
				MusicManager.Get() != null ? MusicManager.Get().userVolume : 0f, ReplayManager.main != null ? ReplayManager.main.state.ToString() : "-",
				scheduler != null && SaveGameManager.Get() != null ? SaveGameManager.Get().GetWavesLevelState(System.IO.Path.GetFileName(scheduler.currentlevelName), false).ToString() : "-",
				gameMode == Game.trialsSingle && state != "InGame" && LevelManager.current != null ? LevelManager.current.DetermineRank(Game.trialsSingle.GetTimeScoreInt()).ToString() : "-", // the rank a trial's clear screen shows
				votes != null ? votes.text.Replace("   ", ",").Replace(" ", "").TrimEnd(',') : "-", alive != "" ? alive : "-", // the crowd's votes as its screen shows them; the live enemies by type
				lemon.ActionTaskManager.Get() != null && lemon.ActionTaskManager.Get().m_activeActions.Exists(a => a is Trailer) ? "on" : "off"); // whether a trailer still runs
		}
	}

	// "1.5:Return 2:Down 3:Space+0.5 4:pad1:A": at 1.5 s press Return, at 3 s hold Space for half a second, at 4 s press A on the first gamepad.
	public class KeyScript
	{
		struct Press { public float at, hold; public int pad; public string key; }
		readonly List<Press> m_presses = new List<Press>();
		public readonly List<Rewired.Joystick> pads = new List<Rewired.Joystick>();

		public KeyScript(string script)
		{
			foreach (string token in script.Split(' ', StringSplitOptions.RemoveEmptyEntries))
			{
				string[] parts = token.Split(':');
				Press p = new Press { at = float.Parse(parts[0], CultureInfo.InvariantCulture), hold = 0.1f, pad = -1 };
				string key = parts[parts.Length - 1];
				int plus = key.IndexOf('+');
				if (plus >= 0)
				{
					p.hold = float.Parse(key.Substring(plus + 1), CultureInfo.InvariantCulture);
					key = key.Substring(0, plus);
				}
				if (parts.Length > 2) p.pad = int.Parse(parts[1].Substring(3)) - 1;
				p.key = key;
				m_presses.Add(p);
			}
		}

		public void Apply(float t)
		{
			Dictionary<string, bool> down = new Dictionary<string, bool>();
			foreach (Press p in m_presses)
			{
				string id = p.pad + ":" + p.key;
				down[id] = (down.TryGetValue(id, out bool d) && d) || (t >= p.at && t < p.at + p.hold);
			}
			foreach (KeyValuePair<string, bool> k in down)
			{
				int pad = int.Parse(k.Key.Substring(0, k.Key.IndexOf(':')));
				string key = k.Key.Substring(k.Key.IndexOf(':') + 1);
				if (pad < 0) Input.SetKey((KeyCode)Enum.Parse(typeof(KeyCode), Enum.IsDefined(typeof(KeyCode), key) ? key : key + "Arrow"), k.Value); // "Down" names DownArrow
				else if (pad < pads.Count) pads[pad].SetButton(key, k.Value);
			}
		}
	}
}
