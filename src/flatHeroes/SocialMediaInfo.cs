/*
 * Builds a lower-left anchored text object under its own GameObject, wiring the text's show,
 * immediate-show and hide actions into this object's lists. The productName setter writes "follow
 * " plus the name into that text.
 */
using UnityEngine;
using lemon;

namespace flatHeroes
{
	/// <summary>
	/// Small corner note inviting players to follow the product; the text is built from
	/// productName.
	/// </summary>
	public class SocialMediaInfo : LemonObject
	{
		TextObject m_text;
		string m_productName = string.Empty;

		public string productName
		{
			get { return m_productName; }
			// Writes straight to m_text, so the property can only be set after GenearateGameObject
			// has built the text.
			set { m_productName = value; m_text.text = "follow " + value; }
		}

		public static SocialMediaInfo GenearateGameObject()
		{
			SocialMediaInfo info = new GameObject("SocialMediaInfo").AddComponent<SocialMediaInfo>();
			info.m_text = TextObject.GenerateObject(FontType.OpenSansLight);
			info.m_text.textMesh.anchor = TextAnchor.LowerLeft;
			info.m_text.transform.SetParentAndReset(info.transform);
			// Showing or hiding this object therefore fades the text.
			info.m_show.Add(info.m_text.Show());
			info.m_showImmediate.Add(info.m_text.ShowInmediate());
			info.m_hide.Add(info.m_text.Hide());
			return info;
		}

		public override void SetColor(Color color)
		{
			base.SetColor(color);
			// The guard skips the text when SetColor runs before m_text exists.
			if (m_text != null)
				m_text.SetOpaqueColor(color);
		}
	}
}
