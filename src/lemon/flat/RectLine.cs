using UnityEngine;

namespace lemon.flat
{
	/// <summary>
	/// Class RectLine - <see cref="UnityEngine.ScriptableObject"/> class which implements <see cref="LineShape"/> class and represents horizontal rect line
	/// with a constant height.
	/// </summary>
	[CreateAssetMenu(fileName = "Rect", menuName = "Line/Rect", order = 1)]
	public class RectLine : LineShape
	{
		public float height;

		public RectLine()
		{

		}

		/// <summary>
		/// Evaluates the value of the line at the alpha.
		/// </summary>
		/// <returns>Value of the line.</returns>
		/// <param name="alpha">Alpha.</param>
		public override float EvaluateValue(float alpha)
		{
			// Constant for every alpha, so both edges of a QuadWithCurve using it are straight.
			return height;
		}
	} // class RectLine
}
