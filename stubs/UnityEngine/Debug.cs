// Stand-in for Unity's Debug: log lines go to the console; drawing helpers draw nothing.
using System;

namespace UnityEngine
{
	public static class Debug
	{
		// A release player unless the host says it runs a development build (stand-in setter).
		public static bool isDebugBuild { get; set; }
		public static void Log(object message) { Console.WriteLine(message); }
		public static void LogWarning(object message) { Console.WriteLine("Warning: " + message); }
		public static void LogError(object message) { Console.WriteLine("Error: " + message); }
		public static void LogException(Exception exception) { Console.WriteLine("Exception: " + exception); }
		// Pauses the editor in Unity; a player build ignores it.
		public static void Break() { }
	}
}
