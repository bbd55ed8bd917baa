// Stand-in for Unity's AnimationCurve: sorted keyframes evaluated with cubic Hermite segments, clamped outside the keys.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	[Serializable]
	public class AnimationCurve
	{
		List<Keyframe> m_keys = new List<Keyframe>();
		public AnimationCurve(params Keyframe[] keys) { this.keys = keys; }

		public Keyframe[] keys
		{
			get { return m_keys.ToArray(); }
			set { m_keys = new List<Keyframe>(value ?? new Keyframe[0]); m_keys.Sort((a, b) => a.time.CompareTo(b.time)); }
		}

		public float Evaluate(float t)
		{
			int n = m_keys.Count;
			if (n == 0) return 0f;
			// Outside the keys the curve always clamps to the end values, because this stub has no
			// preWrapMode or postWrapMode, unlike Unity's AnimationCurve, where Loop or PingPong
			// can be set.
			if (t <= m_keys[0].time) return m_keys[0].value;
			if (t >= m_keys[n - 1].time) return m_keys[n - 1].value;
			int i = 1;
			while (m_keys[i].time < t) i++;
			Keyframe a = m_keys[i - 1], b = m_keys[i];
			float dt = b.time - a.time;
			if (dt <= 0f) return b.value;
			if (float.IsInfinity(a.outTangent) || float.IsInfinity(b.inTangent)) return a.value;
			float s = (t - a.time) / dt, s2 = s * s, s3 = s2 * s;
			return (2f * s3 - 3f * s2 + 1f) * a.value + (s3 - 2f * s2 + s) * a.outTangent * dt + (-2f * s3 + 3f * s2) * b.value + (s3 - s2) * b.inTangent * dt;
		}

	}
}
