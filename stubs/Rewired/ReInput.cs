// Stand-in for Rewired's ReInput: the players (0-3 for gamepads, 4 with the keyboard, plus the system player), the connected
// controllers and their events. Stand-in only: PlugVirtualJoystick/UnplugVirtualJoystick, which the host uses for pads.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using UnityEngine;

namespace Rewired
{
	public static class ReInput
	{
		private const int k_playerCount = 5;
		private const int k_keyboardPlayerId = 4;
		private const int k_systemPlayerId = 9999999;

		public static PlayerHelper players { get; } = new PlayerHelper();
		public static ControllerHelper controllers { get; } = new ControllerHelper();

		/// <summary>
		/// In this stub these fire only from PlugVirtualJoystick and UnplugVirtualJoystick, and
		/// only for joysticks; Rewired raises them whenever the system connects or disconnects any
		/// controller.
		/// </summary>
		public static event Action<ControllerStatusChangedEventArgs> ControllerConnectedEvent;
		public static event Action<ControllerStatusChangedEventArgs> ControllerDisconnectedEvent;
		public static event Action<ControllerStatusChangedEventArgs> ControllerPreDisconnectEvent;

		private static readonly List<Joystick> s_joysticks = new List<Joystick>();
		private static readonly Keyboard s_keyboard = new Keyboard();
		private static int s_tickedFrame = -1;

		static ReInput()
		{
			players.GetPlayer(k_keyboardPlayerId).controllers.m_keyboard = s_keyboard;
		}

		// Updates every player's action states once per frame, on the first read of the frame.
		internal static void Tick()
		{
			if (Time.frameCount == s_tickedFrame) return;
			s_tickedFrame = Time.frameCount;
			float now = Time.unscaledTime;
			foreach (Player p in players.AllPlayers) p.Tick(now);
		}

		// Connects a pad with the lowest free id and gives it to the first gamepad player without one.
		public static Joystick PlugVirtualJoystick(string name = null)
		{
			int id = 0;
			while (s_joysticks.Exists(j => j.id == id)) id++;
			Joystick joystick = new Joystick(id, name ?? "XInput Gamepad " + (id + 1));
			int at = s_joysticks.FindIndex(j => j.id > id);
			s_joysticks.Insert(at < 0 ? s_joysticks.Count : at, joystick);
			foreach (Player p in players.Players)
			{
				if (p.controllers.m_keyboard == null && p.controllers.joystickCount == 0)
				{
					p.controllers.AddJoystick(joystick);
					break;
				}
			}
			ControllerConnectedEvent?.Invoke(new ControllerStatusChangedEventArgs(joystick.name, joystick.id, ControllerType.Joystick));
			return joystick;
		}

		public static void UnplugVirtualJoystick(Joystick joystick)
		{
			if (!s_joysticks.Contains(joystick)) return;
			var args = new ControllerStatusChangedEventArgs(joystick.name, joystick.id, ControllerType.Joystick);
			ControllerPreDisconnectEvent?.Invoke(args);
			foreach (Player p in players.AllPlayers) p.controllers.RemoveJoystick(joystick);
			s_joysticks.Remove(joystick);
			ControllerDisconnectedEvent?.Invoke(args);
		}

		public sealed class PlayerHelper
		{
			private readonly List<Player> m_players = new List<Player>();
			private readonly List<Player> m_allPlayers = new List<Player>();

			public int playerCount { get { return m_players.Count; } }
			public int allPlayerCount { get { return m_allPlayers.Count; } }
			public IList<Player> Players { get; }
			public IList<Player> AllPlayers { get; }

			internal PlayerHelper()
			{
				m_allPlayers.Add(new Player(k_systemPlayerId, "SYSTEM"));
				for (int i = 0; i < k_playerCount; i++)
				{
					Player p = new Player(i, "Player" + i);
					m_players.Add(p);
					m_allPlayers.Add(p);
				}
				Players = new ReadOnlyCollection<Player>(m_players);
				AllPlayers = new ReadOnlyCollection<Player>(m_allPlayers);
			}

			public Player GetPlayer(int playerId)
			{
				return m_allPlayers.Find(p => p.id == playerId);
			}
		}

		public sealed class ControllerHelper
		{
			internal ControllerHelper() { }

			public int GetControllerCount(ControllerType controllerType)
			{
				return GetControllerNames(controllerType).Length;
			}

			public string[] GetControllerNames(ControllerType controllerType)
			{
				switch (controllerType)
				{
					case ControllerType.Joystick: return s_joysticks.ConvertAll(j => j.name).ToArray();
					case ControllerType.Keyboard: return new[] { s_keyboard.name };
					default: return new string[0];
				}
			}
		}
	}
}
