// Stand-in for Unity's Time: frame and fixed-step clocks advanced by EngineLoop.Step; the unscaled (real) clock is kept in a double and read as a float.
namespace UnityEngine
{
	/// <summary>
	/// Each BeginFrame advances the frame clocks, capping a step at a third of a second before
	/// scaling. NextFixedStep then adds fixed steps until the fixed clock catches up, and while
	/// s_inFixed is set, time and deltaTime read that fixed clock.
	/// </summary>
	public static class Time
	{
		static float s_timeScale = 1f, s_deltaTime, s_time, s_fixedTime;
		static double s_unscaledTime;
		internal static bool s_inFixed;

		public static float timeScale { get { return s_timeScale; } set { s_timeScale = Mathf.Max(0f, value); } }
		public static float deltaTime { get { return s_inFixed ? fixedDeltaTime : s_deltaTime; } }
		public static float time { get { return s_inFixed ? s_fixedTime : s_time; } }
		public static float unscaledDeltaTime { get; private set; }
		public static float unscaledTime { get { return (float)s_unscaledTime; } }
		public static float realtimeSinceStartup { get { return unscaledTime; } }
		public static float timeSinceLevelLoad { get { return time; } }
		public static float fixedDeltaTime { get; set; } = 0.02f;
		const float k_maximumDeltaTime = 1f / 3f;
		public static int frameCount { get; private set; }

		internal static void BeginFrame(float dt)
		{
			frameCount++;
			unscaledDeltaTime = dt;
			s_unscaledTime += dt;
			s_deltaTime = Mathf.Min(dt, k_maximumDeltaTime) * s_timeScale;
			s_time += s_deltaTime;
		}

		internal static bool NextFixedStep()
		{
			if (s_fixedTime + fixedDeltaTime > s_time + 1e-5f) return false;
			s_fixedTime += fixedDeltaTime;
			return true;
		}
	}
}
