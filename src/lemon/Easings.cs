/*
 * Maps Ease values to curve functions. InterpolateEase clamps the time ratio and dispatches to
 * power, sine, circle, back and exponential curves built from a few shared helpers. GetOpposite
 * gives the curve that the interpolations' GenerateInverse uses to run a path backwards.
 */
using UnityEngine;

namespace lemon
{
	/// <summary>
	/// The easing curves of Ease: each maps a time ratio 0..1 to an interpolation factor, 0 at the
	/// start and 1 at the end (the Center curves go back to 0 at the end).
	/// </summary>
	public static class Easings
	{
		/// <summary>
		/// The overshoot amount s for the back curves. The lighter and stronger variants scale it
		/// by factors from 0.0625 to 2.
		/// </summary>
		private const float BACK = 1.70158f;

		public static float InQuad(float t) { return t * t; }
		public static float OutQuad(float t) { return 1f - InQuad(1f - t); }
		public static float InCubic(float t) { return t * t * t; }
		public static float OutCubic(float t) { return 1f - InCubic(1f - t); }
		public static float InOutCubic(float t) { return InOut(InCubic, t); }
		public static float InSin(float t) { return 1f - Mathf.Cos(t * Mathf.PI * 0.5f); }
		public static float OutSin(float t) { return Mathf.Sin(t * Mathf.PI * 0.5f); }

		private static float Pow(float t, float p) { return Mathf.Pow(t, p); }
		private static float OutPow(float t, float p) { return 1f - Mathf.Pow(1f - t, p); }
		/// <summary>
		/// The first half is the In curve squeezed into 0..0.5, and the second half is the Out
		/// curve squeezed into 0.5..1. InOutQuad at t = 0.25 gives 0.5 × 0.5² = 0.125.
		/// </summary>
		private static float InOutPow(float t, float p) { return t < 0.5f ? 0.5f * Pow(2f * t, p) : 0.5f + 0.5f * OutPow(2f * t - 1f, p); }
		/// <summary>
		/// Builds an in-out curve from any In curve by mirroring it for the second half. InOutCubic
		/// at t = 0.75 gives 1 − 0.5 × 0.5³ = 0.9375.
		/// </summary>
		private static float InOut(System.Func<float, float> ease, float t) { return t < 0.5f ? 0.5f * ease(2f * t) : 1f - 0.5f * ease(2f - 2f * t); }
		private static float InCirc(float t) { return 1f - Mathf.Sqrt(1f - t * t); }
		/// <summary>
		/// Dips below 0 before rising: with s = BACK and t = 0.5 it gives 0.25 × (2.70158 × 0.5 −
		/// 1.70158) ≈ −0.088. OutBack mirrors this as an overshoot above 1.
		/// </summary>
		private static float InBack(float t, float s) { return t * t * ((s + 1f) * t - s); }
		private static float OutBack(float t, float s) { return 1f - InBack(1f - t, s); }
		private static float InOutBack(float t, float s) { return t < 0.5f ? 0.5f * InBack(2f * t, s) : 1f - 0.5f * InBack(2f - 2f * t, s); }

		public static float InterpolateEase(Ease ease, float t)
		{
			// Ratios outside 0..1 are clamped, so time never runs past the ends, though back
			// curves still leave 0..1 in value.
			t = Mathf.Clamp01(t);
			switch (ease)
			{
				case Ease.InQuad: return InQuad(t);
				case Ease.OutQuad: return OutQuad(t);
				case Ease.InOutQuad: return InOutPow(t, 2f);
				case Ease.InQuadCubic: return Pow(t, 2.5f);
				case Ease.OutQuadCubic: return OutPow(t, 2.5f);
				case Ease.InCubic: return InCubic(t);
				case Ease.OutCubic: return OutCubic(t);
				case Ease.InOutCubic: return InOutCubic(t);
				case Ease.InQuartic: return Pow(t, 4f);
				case Ease.OutQuartic: return OutPow(t, 4f);
				case Ease.InOutQuartic: return InOutPow(t, 4f);
				case Ease.InQuintic: return Pow(t, 5f);
				case Ease.OutQuintic: return OutPow(t, 5f);
				case Ease.InOutQuintic: return InOutPow(t, 5f);
				case Ease.InSin: return InSin(t);
				case Ease.OutSin: return OutSin(t);
				case Ease.InOutSin: return 0.5f - 0.5f * Mathf.Cos(t * Mathf.PI);
				case Ease.InCirc: return InCirc(t);
				case Ease.OutCirc: return 1f - InCirc(1f - t);
				case Ease.InOutCirc: return InOut(InCirc, t);
				case Ease.InBackSuperLight: return InBack(t, BACK * 0.25f);
				case Ease.OutBackSuperLight: return OutBack(t, BACK * 0.25f);
				case Ease.InOutBackSuperLight: return InOutBack(t, BACK * 0.25f);
				case Ease.InBackSuperSuperLight: return InBack(t, BACK * 0.125f);
				case Ease.OutBackSuperSuperLight: return OutBack(t, BACK * 0.125f);
				case Ease.OutBackSuperSuperSuperLight: return OutBack(t, BACK * 0.0625f);
				case Ease.InOutBackSuperSuperLight: return InOutBack(t, BACK * 0.125f);
				case Ease.InBackLight: return InBack(t, BACK * 0.5f);
				case Ease.OutBackLight: return OutBack(t, BACK * 0.5f);
				case Ease.InOutBackLight: return InOutBack(t, BACK * 0.5f);
				case Ease.InBack: return InBack(t, BACK);
				case Ease.OutBack: return OutBack(t, BACK);
				case Ease.InOutBack: return InOutBack(t, BACK);
				case Ease.InBackStrong: return InBack(t, BACK * 1.5f);
				case Ease.InBackSuperStrong: return InBack(t, BACK * 2f);
				case Ease.OutBackStrong: return OutBack(t, BACK * 1.5f);
				case Ease.OutBackSuperStrong: return OutBack(t, BACK * 2f);
				case Ease.InOutBackStrong: return InOutBack(t, BACK * 1.5f);
				// The Center curves peak at 1 at t = 0.5 and are 0 at both ends.
				case Ease.CenterQuad: return 1f - Pow(2f * t - 1f, 2f);
				case Ease.CenterQuartic: return 1f - Pow(2f * t - 1f, 4f);
				// The exponential would stop at 1 − 2⁻¹⁰ at t = 1, so exactly 1 is returned there.
				case Ease.Explosion: return t >= 1f ? 1f : 1f - Mathf.Pow(2f, -10f * t);
				// Uses the back overshoot for the first half, then OutQuad from 0.5 to 1.
				case Ease.InBackOutQuad: return t < 0.5f ? 0.5f * InBack(2f * t, BACK) : 0.5f + 0.5f * OutQuad(2f * t - 1f);
				// Any value not listed gives t unchanged, which is a straight line.
				default: return t;
			}
		}

		/// <summary>
		/// The curve that runs the same path backwards: In and Out swap; symmetric curves and the
		/// ones without a mirror stay as they are.
		/// </summary>
		public static Ease GetOpposite(Ease ease)
		{
			// Values not listed here come back unchanged. These are every InOut curve, the Center
			// curves, Explosion, InBackOutQuad and OutBackSuperSuperSuperLight.
			switch (ease)
			{
				case Ease.InQuad: return Ease.OutQuad;
				case Ease.OutQuad: return Ease.InQuad;
				case Ease.InQuadCubic: return Ease.OutQuadCubic;
				case Ease.OutQuadCubic: return Ease.InQuadCubic;
				case Ease.InCubic: return Ease.OutCubic;
				case Ease.OutCubic: return Ease.InCubic;
				case Ease.InQuartic: return Ease.OutQuartic;
				case Ease.OutQuartic: return Ease.InQuartic;
				case Ease.InQuintic: return Ease.OutQuintic;
				case Ease.OutQuintic: return Ease.InQuintic;
				case Ease.InSin: return Ease.OutSin;
				case Ease.OutSin: return Ease.InSin;
				case Ease.InCirc: return Ease.OutCirc;
				case Ease.OutCirc: return Ease.InCirc;
				case Ease.InBackSuperLight: return Ease.OutBackSuperLight;
				case Ease.OutBackSuperLight: return Ease.InBackSuperLight;
				case Ease.InBackSuperSuperLight: return Ease.OutBackSuperSuperLight;
				case Ease.OutBackSuperSuperLight: return Ease.InBackSuperSuperLight;
				case Ease.InBackLight: return Ease.OutBackLight;
				case Ease.OutBackLight: return Ease.InBackLight;
				case Ease.InBack: return Ease.OutBack;
				case Ease.OutBack: return Ease.InBack;
				case Ease.InBackStrong: return Ease.OutBackStrong;
				case Ease.OutBackStrong: return Ease.InBackStrong;
				case Ease.InBackSuperStrong: return Ease.OutBackSuperStrong;
				case Ease.OutBackSuperStrong: return Ease.InBackSuperStrong;
				default: return ease;
			}
		}
	}
}
