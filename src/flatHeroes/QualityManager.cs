using UnityEngine;

namespace flatHeroes
{
	/// <summary>
	/// Measures the frame rate while matches are played. Each match's average is logged, the
	/// lowest one is kept in PlayerPrefs ("QualityWorstFps"), and a match below minFps counts as
	/// a slow match ("QualitySlowMatches"). Get() returns the instance set in Awake.
	/// </summary>
	public class QualityManager : MonoBehaviour
	{
		public float minFps = 50.0f;

		private bool m_tracking;
		private int m_frames;
		private float m_time;

		private static QualityManager ms_instance;

		public static QualityManager Get() { return ms_instance; }

		public float lastAverageFps { get; private set; }

		void Awake()
		{
			ms_instance = this;
		}

		public void StartTracking()
		{
			m_tracking = true;
			m_frames = 0;
			m_time = 0;
		}

		public void EndTracking()
		{
			if (!m_tracking)
				return;
			m_tracking = false;
			if (m_frames == 0 || m_time <= 0)
				return;
			lastAverageFps = m_frames / m_time;
			Debug.Log("Match average fps: " + lastAverageFps.ToString("0.0"));
			PlayerPrefs.SetFloat("QualityWorstFps", Mathf.Min(PlayerPrefs.GetFloat("QualityWorstFps", float.MaxValue), lastAverageFps));
			if (lastAverageFps < minFps)
				PlayerPrefs.SetInt("QualitySlowMatches", PlayerPrefs.GetInt("QualitySlowMatches", 0) + 1);
		}

		void Update()
		{
			if (!m_tracking)
				return;
			m_frames++;
			m_time += Time.unscaledDeltaTime;
		}
	}
}
