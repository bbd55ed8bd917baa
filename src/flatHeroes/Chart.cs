using UnityEngine;
using lemon;

namespace flatHeroes
{
	/// <summary>
	/// Base of the statistics charts: a titled area whose drawing is rebuilt from a list of
	/// values. The chart fits a 6 x 3 area centred on its transform.
	/// </summary>
	public abstract class Chart : LemonObject
	{
		protected Transform m_content;
		protected TextObject m_title;
		protected Color m_textColor = Color.white;
		protected float[] m_values = new float[0];

		protected void InitBase(string title, Color textColor)
		{
			m_textColor = textColor;
			m_content = new GameObject("chart content").transform;
			m_content.SetParentAndReset(transform);
			m_title = CreateText(title, new Vector3(0f, 1.8f, 0f), 0.012f);
			m_show.Add(new ScaleInterpolation(m_content, 0f, 1f, 0.3f, Ease.OutBack));
			m_showImmediate.Add(new SetScaleAction(m_content, Vector3.one));
			m_hide.Add(new ScaleInterpolation(m_content, 0f, 0.2f, Ease.InQuad));
		}

		protected TextObject CreateText(string text, Vector3 position, float scale)
		{
			TextObject textObject = TextObject.GenerateObject(FontType.OpenSansRegular);
			textObject.text = text;
			textObject.textMesh.anchor = TextAnchor.MiddleCenter;
			textObject.transform.SetParentAndReset(m_content);
			textObject.transform.localPosition = position;
			textObject.transform.localScale = Vector3.one * scale;
			textObject.SetColor(m_textColor);
			return textObject;
		}

		/// <summary>
		/// Keeps a copy: callers reuse one buffer for several charts.
		/// </summary>
		protected void StoreValues(float[] values)
		{
			if (m_values.Length != values.Length)
				m_values = new float[values.Length];
			values.CopyTo(m_values, 0);
		}

		public abstract void UpdateValues(float[] values);
	}
}
