/*
 * Gives the contour's value at a parameter as the height (y) of the spline point at that
 * parameter.
 */
using lemon;
using UnityEngine;

namespace lemon.flat
{
	[System.Serializable]
	public class SplineLineContour : LineContour
	{
		public BezierSpline spawnSpline =new BezierSpline();

		public override float EvaluateValue(float alpha)
		{
			return spawnSpline.GetPositionAt(alpha).y;
		}
	}
}
