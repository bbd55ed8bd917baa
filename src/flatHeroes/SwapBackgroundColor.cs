/*
 * Runs as a parallel list of five colour interpolations and two vignette float interpolations on
 * shader globals. The constructor creates them with black and zero endpoints. OnStart, which runs
 * when the action starts, reads paletteA and paletteB, resets every child to the real endpoints,
 * time and ease, and only then starts them. So the palettes, time and ease may be changed after
 * construction and still take effect.
 */
using UnityEngine;
using lemon;

namespace flatHeroes
{
	/// <summary>
	/// Blends the background shader globals (background colour, the four gradient corners and the
	/// vignette) from paletteA to paletteB. With no paletteA the colours come up from black.
	/// </summary>
	public class SwapBackgroundColor : ActionParallelList
	{
		public Palette paletteA;
		public Palette paletteB;
		public float time = 0.4f;
		public Ease ease = Ease.InOutQuad;

		ShaderGlobalColorInterpolation[] m_colors;
		ShaderGlobalFloatInterpolation m_vignetteWeight;
		ShaderGlobalFloatInterpolation m_vignetteIntensity;

		public SwapBackgroundColor()
		{
			StyleManager sm = StyleManager.Get();
			// This order of property ids matches the order of colours returned by
			// BackgroundColors, so index i pairs each global with its palette colour.
			int[] ids = { sm.backgroundColorPropertyId, sm.backgroundColorTopLeftPropertyId, sm.backgroundColorTopRightPropertyId,
				sm.backgroundColorDownLeftPropertyId, sm.backgroundColorDownRightPropertyId };
			m_colors = new ShaderGlobalColorInterpolation[ids.Length];
			for (int i = 0; i < ids.Length; ++i)
			{
				// The black endpoints are placeholders that OnStart overwrites before anything
				// plays.
				m_colors[i] = new ShaderGlobalColorInterpolation(ids[i], Color.black, Color.black, time, ease);
				Add(m_colors[i]);
			}
			m_vignetteWeight = new ShaderGlobalFloatInterpolation(sm.backgroundVignetteWeightPropertyId, 0f, 0f, time, ease);
			m_vignetteIntensity = new ShaderGlobalFloatInterpolation(sm.backgroundVignetteIntensityPropertyId, 0f, 0f, time, ease);
			Add(m_vignetteWeight);
			Add(m_vignetteIntensity);
		}

		static Color[] BackgroundColors(Palette p)
		{
			if (p == null)
			{
				// A missing palette is five blacks, which makes the colours fade up from black.
				return new Color[] { Color.black, Color.black, Color.black, Color.black, Color.black };
			}
			return new Color[] { p.background, p.backgroundTopLeft, p.backgroundTopRight, p.backgroundDownLeft, p.backgroundDownRight };
		}

		protected override void OnStart()
		{
			Color[] a = BackgroundColors(paletteA);
			Color[] b = BackgroundColors(paletteB);
			for (int i = 0; i < m_colors.Length; ++i)
			{
				m_colors[i].Set(a[i], b[i], time, ease);
			}
			// Without paletteA the vignette starts from paletteB's own values, so only the colours
			// come up from black.
			Palette from = paletteA != null ? paletteA : paletteB;
			m_vignetteWeight.Set(from.vignetteWeight, paletteB.vignetteWeight, time, ease);
			m_vignetteIntensity.Set(from.vignetteIntensity, paletteB.vignetteIntensity, time, ease);
			// The base start comes last so the children begin with the endpoints just set.
			base.OnStart();
		}
	}
}
