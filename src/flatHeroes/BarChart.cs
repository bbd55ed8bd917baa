/*
 * Draws a bar chart. Init builds one rectangle and one value label per value under the chart
 * content, and UpdateValues lays them out so the tallest bar reaches height and each label sits
 * just above its bar. UpdateValues can run again later with new values.
 */
using UnityEngine;
using lemon;
using lemon.flat;

namespace flatHeroes
{
	/// <summary>
	/// One bar a value, side by side; the tallest bar fills the chart height and each bar shows
	/// its value above it.
	/// </summary>
	public class BarChart : Chart
	{
		public float width = 6f;
		public float height = 2.6f;
		Rectangle[] m_bars;
		TextObject[] m_labels;

		public static BarChart GenerateGameObject()
		{
			return new GameObject("BarChart").AddComponent<BarChart>();
		}

		public void Init(string title, float[] values, Color[] colors, Color textColor)
		{
			InitBase(title, textColor);
			m_bars = new Rectangle[values.Length];
			m_labels = new TextObject[values.Length];
			for (int i = 0; i < values.Length; ++i)
			{
				m_bars[i] = Rectangle.GenerateObject();
				m_bars[i].name = "bar " + i;
				m_bars[i].transform.SetParentAndReset(m_content);
				// Bars past the end of colors fall back to the text colour.
				m_bars[i].GetComponent<Renderer>().material.color = i < colors.Length ? colors[i] : textColor;
				m_labels[i] = CreateText("", Vector3.zero, 0.008f);
				m_show.Add(m_labels[i].Show());
				m_showImmediate.Add(m_labels[i].ShowInmediate());
			}
			UpdateValues(values);
		}

		public override void UpdateValues(float[] values)
		{
			StoreValues(values);
			float max = 0f;
			for (int i = 0; i < m_values.Length; ++i)
				max = Mathf.Max(max, m_values[i]);
			// Each bar gets an equal slot across width; with width 6 and three bars the slot is 2,
			// the centres are -2, 0 and 2, and each bar is 1.4 wide (0.7 of its slot).
			float slot = width / Mathf.Max(1, m_bars.Length);
			float bottom = -height * 0.5f - 0.2f;
			for (int i = 0; i < m_bars.Length; ++i)
			{
				// Bars without a stored value count as zero.
				float value = i < m_values.Length ? m_values[i] : 0f;
				// With max 10 and height 2.6, a value of 5 gives a bar 1.3 tall; when no value is
				// above zero, every bar is flat.
				float barHeight = max > 0f ? height * value / max : 0f;
				float x = -width * 0.5f + slot * (i + 0.5f);
				Rectangle bar = m_bars[i];
				bar.leftPos = x - slot * 0.35f;
				bar.rightPos = x + slot * 0.35f;
				bar.downPos = bottom;
				bar.topPos = bottom + barHeight;
				bar.UpdateVertices();
				m_labels[i].text = ValueFormat.Format(value, ValueFormat.Mode.Number);
				m_labels[i].transform.localPosition = new Vector3(x, bottom + barHeight + 0.15f, -0.01f);
			}
		}
	}
}
