/*
 * Builds the rounded two-sided quad through the inherited Build, then gives each side its own
 * inner contour so both faces become rings. Both inner contours use the same arguments, so the two
 * faces get the same hole.
 */
using UnityEngine;
using lemon;
using lemon.flat;

namespace flatHeroes
{
	/// <summary>
	/// TwoSidedRoundedQuadrillateral whose two faces are rings: each side also has an inner
	/// contour that cuts the hole.
	/// </summary>
	public class TwoSidedRoundedQuadrillateralHollow : TwoSidedRoundedQuadrillateral
	{
		public QuadRoundedCornersContour roundedQuadrilateralInContourA;
		public QuadRoundedCornersContour roundedQuadrilateralInContourB;

		/// <summary>
		/// The new keyword hides the base factory, so calling it through this type returns the
		/// hollow version.
		/// </summary>
		public static new TwoSidedRoundedQuadrillateralHollow GenerateGameObject(float cornerRadius, int numSegmentsPerCorner, bool customMaterial)
		{
			TwoSidedRoundedQuadrillateralHollow quad = new GameObject("TwoSidedRoundedQuadrillateralHollow").AddComponent<TwoSidedRoundedQuadrillateralHollow>();
			quad.Build(cornerRadius, numSegmentsPerCorner, customMaterial);
			// The inner contour is made with 0.5 and half the corner radius; each side gets its
			// own instance.
			quad.roundedQuadrilateralInContourA = GenerateContour(0.5f, cornerRadius * 0.5f, numSegmentsPerCorner);
			quad.roundedQuadrilateralInContourB = GenerateContour(0.5f, cornerRadius * 0.5f, numSegmentsPerCorner);
			quad.sideA.SetInContour(quad.roundedQuadrilateralInContourA);
			quad.sideB.SetInContour(quad.roundedQuadrilateralInContourB);
			return quad;
		}
	}
}
