// Stand-in for Unity's Application, SystemInfo and Cursor, with their enums.
using System;
using System.IO;
using System.Runtime.InteropServices;

namespace UnityEngine
{
	public static class Application
	{
		static string s_persistentDataPath;

		// Settable by the host (stand-in only); else the env var GAME_DATA_DIR, else a folder under the temp dir.
		public static string persistentDataPath
		{
			get
			{
				if (s_persistentDataPath == null)
					s_persistentDataPath = Environment.GetEnvironmentVariable("GAME_DATA_DIR") ?? Path.Combine(Path.GetTempPath(), "game-data");
				Directory.CreateDirectory(s_persistentDataPath);
				return s_persistentDataPath;
			}
			set { s_persistentDataPath = value; }
		}
		public static bool isPlaying { get { return true; } }
		public static string version { get; set; } = "1.0";
		public static SystemLanguage systemLanguage { get; set; } = SystemLanguage.English;
		public static RuntimePlatform platform
		{
			get
			{
				if (RuntimeInformation.IsOSPlatform(OSPlatform.Windows)) return RuntimePlatform.WindowsPlayer;
				if (RuntimeInformation.IsOSPlatform(OSPlatform.OSX)) return RuntimePlatform.OSXPlayer;
				return RuntimePlatform.LinuxPlayer;
			}
		}

		public static void Quit() { EngineLoop.quitRequested = true; }
		public static void OpenURL(string url) { Debug.Log("OpenURL: " + url); }
		// The stand-in renders no pixels, so there is no screen image to write.
		public static void CaptureScreenshot(string filename, int superSize) { Debug.Log("CaptureScreenshot: " + filename + " x" + superSize + " (nothing rendered)"); }
	}

	public static class SystemInfo
	{
		// A desktop device of the game's targets: shader model 5.0, so geometry shaders are on, the path the game's drawing takes
		// (ScenarioReplica and TriangleSlpitterGeometryUpdater use the generated geometries unconditionally).
		public static int graphicsShaderLevel { get; set; } = 50;
		public static OperatingSystemFamily operatingSystemFamily
		{
			get
			{
				if (RuntimeInformation.IsOSPlatform(OSPlatform.Windows)) return OperatingSystemFamily.Windows;
				if (RuntimeInformation.IsOSPlatform(OSPlatform.OSX)) return OperatingSystemFamily.MacOSX;
				if (RuntimeInformation.IsOSPlatform(OSPlatform.Linux)) return OperatingSystemFamily.Linux;
				return OperatingSystemFamily.Other;
			}
		}
	}

	public static class Cursor
	{
		public static bool visible { get; set; } = true;
	}

	public enum RuntimePlatform
	{
		OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7, IPhonePlayer = 8, Android = 11, LinuxPlayer = 13,
		LinuxEditor = 16, WebGLPlayer = 17, PSP2 = 24, PS4 = 25, XboxOne = 27, Switch = 32
	}

	public enum OperatingSystemFamily { Other, MacOSX, Windows, Linux }

	public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }

	public enum SystemLanguage
	{
		Afrikaans, Arabic, Basque, Belarusian, Bulgarian, Catalan, Chinese, Czech, Danish, Dutch, English, Estonian, Faroese,
		Finnish, French, German, Greek, Hebrew, Icelandic = 19, Indonesian, Italian, Japanese, Korean, Latvian, Lithuanian,
		Norwegian, Polish, Portuguese, Romanian, Russian, SerboCroatian, Slovak, Slovenian, Spanish, Swedish, Thai, Turkish,
		Ukrainian, Vietnamese, ChineseSimplified, ChineseTraditional, Unknown, Hungarian = 18
	}
}
