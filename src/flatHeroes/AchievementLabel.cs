/*
 * Builds an achievement notice in code: a filled rounded plate with a centred text object in front
 * of it, both children of the label's transform. GenerateGameObject sets up the show and hide
 * action lists and paints the label white, and SetColor later recolours the plate and text
 * together.
 */
using UnityEngine;
using lemon;
using lemon.flat;

namespace flatHeroes
{
	/// <summary>
	/// On-screen notice for an unlocked achievement: a rounded plate with the text on it.
	/// </summary>
	public class AchievementLabel : LemonObject
	{
		TextObject m_text;
		RoundedQuad m_plate;

		public string text
		{
			get { return m_text.text; }
			set { m_text.text = value; }
		}

		public static AchievementLabel GenerateGameObject(FontType font)
		{
			AchievementLabel label = new GameObject("AchievementLabel").AddComponent<AchievementLabel>();
			label.m_plate = RoundedQuad.GenerateGameObject();
			label.m_plate.outWidth = 4f;
			label.m_plate.outHeight = 0.8f;
			label.m_plate.inWidth = label.m_plate.inHeight = 0f;
			label.m_plate.outCornerRadius = 0.2f;
			label.m_plate.Init();
			label.m_plate.transform.SetParentAndReset(label.transform);
			label.m_text = TextObject.GenerateObject(font);
			label.m_text.textMesh.anchor = TextAnchor.MiddleCenter;
			label.m_text.transform.SetParentAndReset(label.transform);
			// The small negative z puts the text just in front of the plate so the plate does not
			// cover it.
			label.m_text.transform.localPosition = Vector3.back * 0.01f;
			label.m_text.transform.localScale = Vector3.one * 0.03f;
			label.m_show.Add(label.m_text.Show());
			label.m_show.Add(new ScaleInterpolation(label.m_plate.transform, 0f, 1f, 0.3f, Ease.OutBack));
			label.m_hide.Add(label.m_text.Hide());
			label.m_hide.Add(new ScaleInterpolation(label.m_plate.transform, 0f, 0.2f, Ease.InQuad));
			label.SetColor(Color.white);
			return label;
		}

		public override void SetColor(Color color)
		{
			base.SetColor(color);
			// SetColor can run before the plate exists, and then only the base colour is kept.
			if (m_plate == null)
				return;
			m_plate.color = color;
			// The text takes the colour 80% of the way to black for contrast, so a white plate
			// gives text of (0.2, 0.2, 0.2).
			m_text.SetOpaqueColor(Color.Lerp(color, Color.black, 0.8f));
		}
	}
}
