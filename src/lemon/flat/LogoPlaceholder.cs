using UnityEngine;

namespace lemon.flat
{
	/// <summary>
	/// Stand-in art for a logo whose artwork is not in the project: a blank badge made of a
	/// rounded ring and a filled rounded core. Show pops it in and fades it up.
	/// </summary>
	public class LogoPlaceholder : LemonObject
	{
		protected Transform m_content;
		protected RoundedQuad m_ring;
		protected RoundedQuad m_core;
		public float showTime = 0.5f;

		public static LogoPlaceholder GenerateGameObject(string name, float roundness, Color color)
		{
			LogoPlaceholder logo = new GameObject(name).AddComponent<LogoPlaceholder>();
			logo.Build(name, roundness, color);
			return logo;
		}

		/// <summary>
		/// roundness 0..1 goes from a square badge to a round one.
		/// </summary>
		protected void Build(string name, float roundness, Color color)
		{
			this.name = name;
			m_content = new GameObject("content").transform;
			m_content.SetParentAndReset(transform);
			m_ring = GeneratePart("ring", 1f, 0.86f, roundness);
			m_core = GeneratePart("core", 0.6f, 0f, roundness);
			m_content.localScale = Vector3.zero;
			SetColor(new Color(color.r, color.g, color.b, 0f));

			m_show.Add(new ScaleInterpolation(m_content, 0f, 1f, showTime, Ease.OutBack));
			m_show.Add(new ColorAlphaObjectInterpolation(this, 0f, 1f, showTime * 0.5f, Ease.OutQuad));
			m_showImmediate.Add(new SetScaleAction(m_content, Vector3.one));
			m_showImmediate.Add(new SetColorAlphaObjectAction(this, 1f));
			m_hide.Add(new ScaleInterpolation(m_content, 0f, showTime * 0.5f, Ease.InBack));
			m_hide.Add(new ColorAlphaObjectInterpolation(this, 0f, showTime * 0.5f, Ease.InQuad));
		}

		RoundedQuad GeneratePart(string name, float outSize, float inSize, float roundness)
		{
			RoundedQuad part = RoundedQuad.GenerateGameObject();
			part.name = name;
			part.outWidth = part.outHeight = outSize;
			part.inWidth = part.inHeight = inSize;
			part.outCornerRadius = outSize * 0.5f * roundness;
			part.MakeInsideRadiusRelativeToOutside();
			part.Init();
			part.transform.SetParentAndReset(m_content);
			return part;
		}

		public override void SetColor(Color color)
		{
			base.SetColor(color);
			if (m_ring == null)
				return;
			m_ring.color = color;
			m_core.color = color;
		}
	}
}
