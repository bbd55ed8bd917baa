// Stand-in for the Rewired Input Manager's editor data: the one table of maps binding the game's actions to keyboard keys and pad elements.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Rewired
{
	internal static class InputMap
	{
		// Keyboard keys as the game's key labels show them (Space "__" Select/Next/PlayerJoin, Esc Menu/Previous/Cancel, R Retry, Return
		// StartGame, ...); unlabelled Pause is P, as the pause screen reads Esc as its Menu hold.
		// Every map lives in the category "Default". A "-" before a key or pad element drives the action's negative side.
		// Pad elements: A B X Y LB RB Back Start Up Down Left Right (buttons), LeftStickX LeftStickY RightStickX RightStickY (axes, -1..1).
		private static readonly (string map, string action, string keys, string pad)[] s_table =
		{
			("Game", "MoveHorizontal", "RightArrow -LeftArrow", "LeftStickX Right -Left"),
			("Game", "MoveVertical", "UpArrow -DownArrow", "LeftStickY Up -Down"),
			("Game", "AimHorizontal", "", "RightStickX"),
			("Game", "AimVertical", "", "RightStickY"),
			("Game", "TauntHorizontal", "", "Right -Left"),
			("Game", "TauntVertical", "", "Up -Down"),
			("Game", "Jump", "Space", "A"),
			("Game", "JumpAlt", "X", ""),
			("Game", "Attack", "LeftShift", "X"),
			("Game", "AttackAlt", "Z", ""),
			("Game", "Charge", "LeftControl C", "Y"),
			("Game", "Pause", "P", "Start"),
			("Game", "Skip", "Space Return", "A"),

			("Menu", "MoveHorizontal", "RightArrow -LeftArrow", "LeftStickX Right -Left"),
			("Menu", "MoveVertical", "UpArrow -DownArrow", "LeftStickY Up -Down"),
			("Menu", "MoveHorizontalRStick", "", "RightStickX"),
			("Menu", "MoveVerticalRStick", "", "RightStickY"),
			("Menu", "Select", "Space", "A"),
			("Menu", "Next", "Space", "A"),
			("Menu", "Previous", "Escape Backspace", "B"),
			("Menu", "Cancel", "Escape", "B"),
			("Menu", "Retry", "R", "X"),
			("Menu", "Menu", "Escape", "Y"),
			("Menu", "StartGame", "Return", "Start"),
			("Menu", "OptionsMenu", "O", "Y"),
			("Menu", "Pause", "P", "Start"),
			("Menu", "Skip", "Space Return", "A"),
			("Menu", "ChangePaletteLeft", "LeftControl", "LB"),
			("Menu", "ChangePaletteRight", "LeftShift", "RB"),
			("Menu", "ClearScores", "C", "X"),
			("Menu", "ShowLeaderboards", "B", "B"),
			("Menu", "ZoomImage", "KeypadPlus Equals", "Y"),
			("Menu", "A", "A", "A"),
			("Menu", "B", "B", "B"),
			("Menu", "X", "", "X"),
			("Menu", "Y", "", "Y"),
			("Menu", "LB", "", "LB"),
			("Menu", "RB", "", "RB"),
			("Menu", "Start", "", "Start"),
			("Menu", "DPad Up", "UpArrow", "Up"),
			("Menu", "DPad Down", "DownArrow", "Down"),
			("Menu", "DPad Left", "LeftArrow", "Left"),
			("Menu", "DPad Right", "RightArrow", "Right"),

			("PlayerSelection", "PlayerJoin", "Space", "A"),
			("PlayerSelection", "PlayerLeft", "Escape", "B"),
			("PlayerSelection", "AddAI", "I", "Y"),

			("SlidePresentation", "NextItem", "", "RB"),
			("SlidePresentation", "PreviousItem", "", "LB"),
			("SlidePresentation", "NextItemDemo", "", "RB"),
			("SlidePresentation", "PreviousItemDemo", "", "LB"),
			("SlidePresentation", "NextSlide", "", "Right"),
			("SlidePresentation", "PreviousSlide", "", "Left"),
			("SlidePresentation", "TogglePresention", "", "Back"),
		};

		// Maps a new controller starts with enabled; the others wait for SetMapsEnabled / SetAllMapsEnabled.
		internal static readonly string[] startEnabledMaps = { "Default", "Game", "Menu", "PlayerSelection" };
		internal static readonly string[] allMaps = { "Default", "Game", "Menu", "PlayerSelection", "Debug", "SlidePresentation" };
		internal const string category = "Default";

		internal class Binding
		{
			public string map;
			public KeyCode key;
			public string padElement;
			public float sign;
		}

		internal static readonly List<string> actions = new List<string>();
		private static readonly Dictionary<string, List<Binding>> s_keyBindings = new Dictionary<string, List<Binding>>();
		private static readonly Dictionary<string, List<Binding>> s_padBindings = new Dictionary<string, List<Binding>>();
		internal static readonly List<Binding> none = new List<Binding>();

		static InputMap()
		{
			foreach (var row in s_table)
			{
				if (!actions.Contains(row.action)) actions.Add(row.action);
				foreach (string k in Split(row.keys))
					Add(s_keyBindings, row.action, new Binding { map = row.map, key = (KeyCode)Enum.Parse(typeof(KeyCode), k.TrimStart('-')), sign = k[0] == '-' ? -1f : 1f });
				foreach (string p in Split(row.pad))
					Add(s_padBindings, row.action, new Binding { map = row.map, padElement = p.TrimStart('-'), sign = p[0] == '-' ? -1f : 1f });
			}
		}

		private static string[] Split(string s)
		{
			return s.Split(' ', StringSplitOptions.RemoveEmptyEntries);
		}

		private static void Add(Dictionary<string, List<Binding>> d, string action, Binding b)
		{
			if (!d.TryGetValue(action, out var list)) d[action] = list = new List<Binding>();
			list.Add(b);
		}

		internal static List<Binding> KeyBindings(string action)
		{
			return s_keyBindings.TryGetValue(action, out var list) ? list : none;
		}

		internal static List<Binding> PadBindings(string action)
		{
			return s_padBindings.TryGetValue(action, out var list) ? list : none;
		}
	}
}
