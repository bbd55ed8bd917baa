// Stand-in for Unity's Input: key and mouse state that the host sets each frame (stand-in-only setters); text typed into the
// console (standard input, a line at a time) reaches inputString as the keyboard's typing does.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Threading;

namespace UnityEngine
{
	public static class Input
	{
		static readonly HashSet<KeyCode> s_held = new HashSet<KeyCode>(), s_prev = new HashSet<KeyCode>();
		static readonly HashSet<KeyCode> s_down = new HashSet<KeyCode>(), s_up = new HashSet<KeyCode>();
		static string s_inputString = "";
		static readonly ConcurrentQueue<char> s_console = new ConcurrentQueue<char>();
		static Thread s_consoleReader;

		/// <summary>
		/// Nothing in this class ever sets mousePosition, so it stays at the zero vector, unlike
		/// Unity, where it follows the pointer.
		/// </summary>
		public static Vector3 mousePosition { get; private set; }
		public static string inputString { get { return s_inputString; } set { s_inputString = value ?? ""; } }

		// Stand-in only: the host's key script.
		public static void SetKey(KeyCode key, bool held)
		{
			if (held) s_held.Add(key); else s_held.Remove(key);
		}

		internal static void BeginFrame()
		{
			s_down.Clear();
			s_up.Clear();
			foreach (KeyCode k in s_held) if (!s_prev.Contains(k)) s_down.Add(k);
			foreach (KeyCode k in s_prev) if (!s_held.Contains(k)) s_up.Add(k);
			s_prev.Clear();
			s_prev.UnionWith(s_held);
			foreach (KeyCode k in s_down) if (Typed(k) != '\0') s_inputString += Typed(k);
			if (s_consoleReader == null)
			{
				s_consoleReader = new Thread(ReadConsole) { IsBackground = true };
				s_consoleReader.Start();
			}
			while (s_console.TryDequeue(out char c)) s_inputString += c;
		}
		/// <summary>
		/// Carriage returns are dropped, so a console line ended by CR LF reaches inputString as
		/// the single '\n' that Return types.
		/// </summary>
		static void ReadConsole()
		{
			using (System.IO.Stream stdin = Console.OpenStandardInput())
				for (int b = stdin.ReadByte(); b >= 0; b = stdin.ReadByte())
					if (b != '\r') s_console.Enqueue((char)b);
		}
		// The character a key types into inputString: printable ASCII, '\b' for backspace, '\n' for return or enter.
		static char Typed(KeyCode k)
		{
			if (k == KeyCode.Return || k == KeyCode.KeypadEnter) return '\n';
			// Shift is never consulted, so letters always come out lowercase (KeyCode.A gives
			// 'a'), unlike Unity, where Shift gives capitals in inputString.
			if (k == KeyCode.Backspace || (k >= KeyCode.Space && k <= KeyCode.Z)) return (char)k;
			return k >= KeyCode.Keypad0 && k <= KeyCode.Keypad9 ? (char)('0' + (k - KeyCode.Keypad0)) : '\0';
		}
		internal static void EndFrame() { s_inputString = ""; }

		public static bool GetKey(KeyCode key) { return s_prev.Contains(key); }
		public static bool GetKeyDown(KeyCode key) { return s_down.Contains(key); }
		public static bool GetKeyUp(KeyCode key) { return s_up.Contains(key); }
		public static bool anyKeyDown { get { return s_down.Count > 0; } }
		public static bool GetMouseButton(int button) { return GetKey(KeyCode.Mouse0 + button); }
		public static bool GetMouseButtonDown(int button) { return GetKeyDown(KeyCode.Mouse0 + button); }

		// Unity's default input manager buttons and axes.
		static KeyCode[] Keys(string button)
		{
			switch (button)
			{
				case "Fire1": return new[] { KeyCode.LeftControl, KeyCode.Mouse0 };
				case "Fire2": return new[] { KeyCode.LeftAlt, KeyCode.Mouse1 };
				case "Fire3": return new[] { KeyCode.LeftShift, KeyCode.Mouse2 };
				case "Jump": return new[] { KeyCode.Space };
				case "Submit": return new[] { KeyCode.Return, KeyCode.KeypadEnter, KeyCode.Space };
				case "Cancel": return new[] { KeyCode.Escape };
				case "Horizontal": return new[] { KeyCode.LeftArrow, KeyCode.RightArrow, KeyCode.A, KeyCode.D };
				case "Vertical": return new[] { KeyCode.DownArrow, KeyCode.UpArrow, KeyCode.S, KeyCode.W };
				default: throw new ArgumentException("Input Button " + button + " is not setup.");
			}
		}
		static bool Any(string button, Func<KeyCode, bool> test) { return Array.Exists(Keys(button), k => test(k)); }
		public static bool GetButton(string buttonName) { return Any(buttonName, GetKey); }
		public static bool GetButtonDown(string buttonName) { return Any(buttonName, GetKeyDown); }
		public static bool GetButtonUp(string buttonName) { return Any(buttonName, GetKeyUp); }
		public static float GetAxis(string axisName)
		{
			// These mouse axes always read 0 in this stub, unlike Unity, where they report the
			// pointer's and wheel's movement.
			if (axisName == "Mouse X" || axisName == "Mouse Y" || axisName == "Mouse ScrollWheel") return 0f;
			KeyCode[] k = Keys(axisName);
			if (k.Length < 4) return GetButton(axisName) ? 1f : 0f;
			// The value jumps straight to -1, 0 or 1, and opposite keys held together cancel (A
			// with RightArrow gives -1 + 1 = 0), unlike Unity's GetAxis, which eases toward the
			// target through the axis's sensitivity and gravity.
			float v = 0f;
			if (GetKey(k[0]) || GetKey(k[2])) v -= 1f;
			if (GetKey(k[1]) || GetKey(k[3])) v += 1f;
			return v;
		}
	}

	public enum KeyCode
	{
		None = 0, Backspace = 8, Tab = 9, Clear = 12, Return = 13, Pause = 19, Escape = 27, Space = 32,
		Exclaim = 33, DoubleQuote = 34, Hash = 35, Dollar = 36, Ampersand = 38, Quote = 39, LeftParen = 40, RightParen = 41,
		Asterisk = 42, Plus = 43, Comma = 44, Minus = 45, Period = 46, Slash = 47,
		Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
		Colon = 58, Semicolon = 59, Less = 60, Equals = 61, Greater = 62, Question = 63, At = 64,
		LeftBracket = 91, Backslash = 92, RightBracket = 93, Caret = 94, Underscore = 95, BackQuote = 96,
		A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
		Delete = 127,
		Keypad0 = 256, Keypad1, Keypad2, Keypad3, Keypad4, Keypad5, Keypad6, Keypad7, Keypad8, Keypad9,
		KeypadPeriod = 266, KeypadDivide, KeypadMultiply, KeypadMinus, KeypadPlus, KeypadEnter, KeypadEquals,
		UpArrow = 273, DownArrow, RightArrow, LeftArrow, Insert, Home, End, PageUp, PageDown,
		F1 = 282, F2, F3, F4, F5, F6, F7, F8, F9, F10, F11, F12, F13, F14, F15,
		Numlock = 300, CapsLock, ScrollLock, RightShift, LeftShift, RightControl, LeftControl, RightAlt, LeftAlt,
		RightCommand = 309, LeftCommand = 310, LeftWindows = 311, RightWindows = 312, AltGr = 313, Help = 315, Print = 316,
		SysReq = 317, Break = 318, Menu = 319,
		Mouse0 = 323, Mouse1, Mouse2, Mouse3, Mouse4, Mouse5, Mouse6,
		JoystickButton0 = 330, JoystickButton1, JoystickButton2, JoystickButton3, JoystickButton4, JoystickButton5,
		JoystickButton6, JoystickButton7, JoystickButton8, JoystickButton9, JoystickButton10, JoystickButton11,
		JoystickButton12, JoystickButton13, JoystickButton14, JoystickButton15, JoystickButton16, JoystickButton17,
		JoystickButton18, JoystickButton19
	}
}
