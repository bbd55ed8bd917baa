using UnityEngine;

namespace lemon
{
	/// <summary>
	/// Checks that log when they fail; once created in a debug build, a failed Assert also pauses
	/// (Debug.Break).
	/// </summary>
	public static class DebugTools
	{
		private static bool ms_breakOnAssert;

		public static void Create()
		{
			ms_breakOnAssert = Debug.isDebugBuild;
		}

		public static void Assert(bool condition, string message)
		{
			if (condition)
				return;
			Debug.LogError("Assert: " + message);
			if (ms_breakOnAssert)
				Debug.Break();
		}

		public static void AssertWarning(bool condition, string message)
		{
			if (!condition)
				Debug.LogWarning("Assert: " + message);
		}
	}
}
