/*
 * Init creates or reuses four quads as the square's sides. It places, rotates and scales each
 * quad, and records its renderer. For every side it appends a grow, a set-full-scale and a shrink
 * action to the show, immediate-show and hide lists. SetColor and ActivateRenderer then act on the
 * recorded renderers, and do nothing to the sides before Init has filled sideRenderers.
 */
using UnityEngine;
using lemon;

namespace flatHeroes
{
	/// <summary>
	/// Outline of a unit square made of four bars of the given thickness centred on its edges.
	/// Show grows every bar from its middle over generateTime.
	/// </summary>
	public class SquareLines : LemonObject
	{
		public float thickness = 0.1f;
		public float generateTime = 0.3f;
		public GameObject[] sides;
		public Renderer[] sideRenderers;

		/// <summary>
		/// Edge centres in the order top, right, bottom, left; Init relies on even indices being
		/// horizontal and odd ones vertical.
		/// </summary>
		static readonly Vector3[] ms_sideCentres = { Vector3.up * 0.5f, Vector3.right * 0.5f, Vector3.down * 0.5f, Vector3.left * 0.5f };

		public void Init()
		{
			// Existing sides are kept when there are exactly four; otherwise a fresh set of quads
			// is created.
			if (sides == null || sides.Length != 4)
			{
				sides = new GameObject[4];
				for (int i = 0; i < 4; ++i)
				{
					sides[i] = GameObject.CreatePrimitive(PrimitiveType.Quad);
					// The collider on each primitive quad is removed so the outline has no
					// physics.
					Destroy(sides[i].GetComponent<Collider>());
					sides[i].name = "side " + i;
					sides[i].transform.SetParentAndReset(transform);
				}
			}
			sideRenderers = new Renderer[4];
			for (int i = 0; i < 4; ++i)
			{
				Transform side = sides[i].transform;
				side.localPosition = ms_sideCentres[i];
				side.localRotation = Quaternion.Euler(0, 0, i % 2 == 0 ? 0 : 90);
				// Bars are 1 + thickness long so they cover the corners: with thickness 0.1 each
				// bar reaches 0.05 past each edge, half the width of the crossing bar.
				Vector3 fullScale = new Vector3(1f + thickness, thickness, 1f);
				side.localScale = fullScale;
				sideRenderers[i] = sides[i].GetComponent<Renderer>();

				// Growing only X from 0 makes each bar extend from its centre outward.
				m_show.Add(new ScaleInterpolation(side, new Vector3(0f, thickness, 1f), fullScale, generateTime, Ease.OutQuad));
				m_showImmediate.Add(new SetScaleAction(side, fullScale));
				m_hide.Add(new ScaleInterpolation(side, new Vector3(0f, thickness, 1f), generateTime, Ease.InQuad));
			}
			// Applies the current colour to the renderers that were just collected.
			SetColor(color);
		}

		public override void SetColor(Color color)
		{
			base.SetColor(color);
			if (sideRenderers == null)
				return;
			for (int i = 0; i < sideRenderers.Length; ++i)
				sideRenderers[i].material.color = color;
		}

		public override void ActivateRenderer(bool active)
		{
			base.ActivateRenderer(active);
			for (int i = 0; sideRenderers != null && i < sideRenderers.Length; ++i)
				sideRenderers[i].enabled = active;
		}
	}
}
