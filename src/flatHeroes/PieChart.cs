/*
 * Draws a pie chart. Init builds one Circle per value, plus a legend line in the same colour whose
 * show actions join the chart's lists, and then calls UpdateValues. UpdateValues reshapes every
 * sector from the new values and lays them end to end around the turn. Negative values count as
 * zero.
 */
using UnityEngine;
using lemon;

namespace flatHeroes
{
	/// <summary>
	/// Pie of the values' shares, one sector a value, with a legend of names and formatted
	/// values on the right.
	/// </summary>
	public class PieChart : Chart
	{
		public float radius = 1.4f;
		public int numSegments = 64;
		Circle[] m_sectors;
		TextObject[] m_legend;
		string[] m_names;
		ValueFormat.Mode m_format;

		public static PieChart GenerateGameObject()
		{
			return new GameObject("PieChart").AddComponent<PieChart>();
		}

		public void Init(string title, float[] values, string[] names, Color[] colors, Color textColor, ValueFormat.Mode format)
		{
			InitBase(title, textColor);
			m_names = names;
			m_format = format;
			int count = values.Length;
			m_sectors = new Circle[count];
			m_legend = new TextObject[count];
			// Rows are 0.4 high, shrinking to fit 3 units once there are more than 7 entries; for
			// example, 10 values give rows 0.3 high.
			float lineHeight = Mathf.Min(0.4f, 3f / Mathf.Max(1, count));
			for (int i = 0; i < count; ++i)
			{
				Circle sector = Circle.GenerateGameObject();
				sector.name = "sector " + i;
				sector.transform.SetParentAndReset(m_content);
				sector.transform.localPosition = new Vector3(-1.5f, -0.2f, 0f);
				sector.outRadius = radius;
				sector.inRadius = 0f;
				sector.numSegments = numSegments;
				sector.Init();
				// Values that have no colour fall back to textColor.
				sector.color = i < colors.Length ? colors[i] : textColor;
				m_sectors[i] = sector;

				// Legend rows start at y 1.2 and step down, each text centred in its row.
				m_legend[i] = CreateText("", new Vector3(1.6f, 1.2f - lineHeight * (i + 0.5f), 0f), 0.007f);
				m_legend[i].textMesh.anchor = TextAnchor.MiddleLeft;
				m_legend[i].SetColor(sector.color);
				m_show.Add(m_legend[i].Show());
				m_showImmediate.Add(m_legend[i].ShowInmediate());
			}
			UpdateValues(values);
		}

		/// <summary>
		/// Sector i covers values[i] / total of the turn, starting where sector i - 1 ended.
		/// </summary>
		public override void UpdateValues(float[] values)
		{
			StoreValues(values);
			float total = 0f;
			for (int i = 0; i < m_values.Length; ++i)
				total += Mathf.Max(0f, m_values[i]);
			float start = 0f;
			for (int i = 0; i < m_sectors.Length; ++i)
			{
				float value = i < m_values.Length ? Mathf.Max(0f, m_values[i]) : 0f;
				// A zero total gives every sector a zero share, which hides them all and avoids
				// dividing by zero.
				float share = total > 0f ? value / total : 0f;
				float arc = Mathf.PI * 2f * share;
				// space is the rest of the turn left undrawn: values 1 and 3 give sector 0 an arc
				// of π/2 with space 3π/2, and sector 1 starts at π/2 with an arc of 3π/2.
				float space = Mathf.PI * 2f - arc;
				Circle sector = m_sectors[i];
				sector.space = space;
				sector.angleOffset = start - space;
				// Empty sectors are hidden rather than drawn with a zero arc.
				sector.ActivateRenderer(share > 0f);
				// Forces the vertices to be rebuilt so the new space and offset show at once.
				sector.forceNextVertexUpdate = true;
				sector.UpdateVertices();
				start += arc;
				// Falls back to the index when names is null or too short.
				string name = m_names != null && i < m_names.Length ? m_names[i] : i.ToString();
				// Each percentage is rounded on its own, so the percentages may not add up to
				// exactly 100.
				m_legend[i].text = name + ": " + ValueFormat.Format(value, m_format) + " (" + Mathf.RoundToInt(share * 100f) + "%)";
			}
		}
	}
}
