/*
 * Defines a line shape asset whose height at each point is the product of two sine waves. Four
 * curves, each with its own factor, shape the waves along the line. The waves move with the time
 * since the level loaded.
 */
using UnityEngine;

namespace lemon.flat
{
    [CreateAssetMenu(fileName = "FluidLine", menuName = "Line/Fluid", order = 1)]
    public class FluidLineShape : LineShape
    {
        public AnimationCurve frequencyCurve = new AnimationCurve();
        public float frequencyCurveFactor = 1;
        public AnimationCurve timeFactorCurve = new AnimationCurve();
        public float timeFactorCurveFactor = 1;
        public AnimationCurve amplitudeCurve = new AnimationCurve();
        public float amplitudeCurveFactor = 1;
        public AnimationCurve timeAmplitudeCurve = new AnimationCurve();
        public float timeAmplitudeCurveFactor = 1;

        public FluidLineShape()
        {
            // Overrides the false set by the base constructor, since the value depends on time.
            changedThisFrame = true;
        }

        public override float EvaluateValue(float alpha)
        {
            // The first sine's phase is the frequency term times alpha plus time times the
            // time-factor term. It is scaled by the amplitude term and by a second sine of time
            // that makes the whole wave pulse.
            float result = Mathf.Sin(
                frequencyCurve.Evaluate(alpha) * frequencyCurveFactor * alpha +
                Time.timeSinceLevelLoad * timeFactorCurve.Evaluate(alpha) * timeFactorCurveFactor) *
                amplitudeCurve.Evaluate(alpha) * amplitudeCurveFactor *
                Mathf.Sin(timeAmplitudeCurve.Evaluate(alpha) * Time.timeSinceLevelLoad * timeAmplitudeCurveFactor);
            
            return result;
        }
    }
}
