using UnityEngine;
using lemon;

namespace flatHeroes
{
	/// <summary>
	/// Effect action: each element of its emitter travels from startOffset to endOffset (turned
	/// by its share of a full turn about z) over moveTime + fadeTime, fading out during the last
	/// fadeTime, then hides.
	/// </summary>
	public class FadeOutEmitter : Action
	{
		public Emitter emitter;
		Vector3 m_startOffset;
		Vector3 m_endOffset;
		float m_moveTime;
		float m_fadeTime;
		Color m_color = Color.white;

		public FadeOutEmitter(int numElements, Vector3 startOffset, Vector3 endOffset, float moveTime, float fadeTime)
		{
			emitter = Emitter.GenerateGameObject(numElements);
			m_startOffset = startOffset;
			m_endOffset = endOffset;
			m_moveTime = moveTime;
			m_fadeTime = fadeTime;
		}

		public Color color
		{
			get { return m_color; }
			set { m_color = value; emitter.color = value; }
		}

		void Place(float t)
		{
			int count = emitter.elements.Length;
			for (int i = 0; i < count; ++i)
			{
				Quaternion turn = Quaternion.Euler(0, 0, 360f * i / count);
				emitter.elements[i].localPosition = turn * Vector3.Lerp(m_startOffset, m_endOffset, Easings.OutQuad(t));
			}
		}

		protected override void OnStart()
		{
			Place(0f);
			emitter.color = m_color;
			emitter.ActivateRenderer(true);
		}

		protected override ActionStatus Step()
		{
			float total = m_moveTime + m_fadeTime;
			float time = GetActiveTime();
			Place(Mathf.Clamp01(time / total));
			float fade = m_fadeTime > 0f ? Mathf.Clamp01((time - m_moveTime) / m_fadeTime) : 1f;
			emitter.color = new Color(m_color.r, m_color.g, m_color.b, m_color.a * (1f - fade));
			return time >= total ? ActionStatus.Stopped : ActionStatus.Started;
		}

		protected override void OnFinish()
		{
			base.OnFinish();
			emitter.ActivateRenderer(false);
		}
	}
}
