/*
 * Animates an outer and an inner rounded-quad contour toward target sizes and corner radii as one
 * parallel action. The constructor builds four interpolations. The two size tweens start at once.
 * The two radius tweens wait delayIn and last time minus delayIn, so all four finish together.
 * OnStart can rebase their start values on the contours' current shape. Step and OnFinish copy the
 * interpolated values back onto both contours.
 */
using UnityEngine;
using lemon;
using lemon.flat;

public class RoundedQuadrilateralExpand : ActionParallelList
{
    /// <summary>
    /// When true, OnStart replaces the zero start values with each contour's current width, height
    /// and top-left corner radius.
    /// </summary>
    public bool useCurrentValueAsStart = true;

    private QuadRoundedCornersContour m_targetOut;
    private QuadRoundedCornersContour m_targetIn;

    private Vector2Interpolation m_sizeInterpolationOut;
    private Vector2Interpolation m_sizeInterpolationIn;
    private FloatInterpolation m_roundnessInterpolationOut;
    private FloatInterpolation m_roundnessInterpolationIn;

    public RoundedQuadrilateralExpand(QuadRoundedCornersContour targetOut, QuadRoundedCornersContour targetIn,
    Vector2 sizeEndOut, Vector2 sizeEndIn,
    float roundnessEndOut, float roundnessEndIn, float time, float delayIn, Ease styleSize, Ease styleRoundness)
    {
        m_targetOut = targetOut;
        m_targetIn = targetIn;
        
        m_sizeInterpolationOut = new Vector2Interpolation(Vector2.zero, sizeEndOut, time, styleSize);
        m_sizeInterpolationIn = new Vector2Interpolation(Vector2.zero, sizeEndIn, time, styleSize);
        // With time 1 and delayIn 0.3, the radius tween waits 0.3 and then runs for 0.7, so it
        // ends at the same moment as the size tween.
        m_roundnessInterpolationOut = new FloatInterpolation(0, roundnessEndOut, time-delayIn, styleRoundness);
        m_roundnessInterpolationIn = new FloatInterpolation(0, roundnessEndIn, time-delayIn, styleRoundness);
        
        Add(m_sizeInterpolationOut);
        Add(m_sizeInterpolationIn);
        AddWithDelay(m_roundnessInterpolationOut, delayIn);
        AddWithDelay(m_roundnessInterpolationIn, delayIn);
    }

    protected override void OnStart()
    {
        if (useCurrentValueAsStart)
        {
            m_sizeInterpolationOut.start = new Vector2(m_targetOut.width, m_targetOut.height);
            m_sizeInterpolationIn.start = new Vector2(m_targetIn.width, m_targetIn.height);
            // The roundness start comes from the top-left corner alone, while Step and OnFinish
            // write a single value through cornerRadius.
            m_roundnessInterpolationOut.start = m_targetOut.cornerTopLeftRadius;
            m_roundnessInterpolationIn.start = m_targetIn.cornerTopLeftRadius;
        }

        base.OnStart();
    }

    protected override void OnFinish()
    {
        base.OnFinish();

        // Repeats the same copy that Step makes each tick, using the values left after the base
        // finish has run.
        m_targetOut.width = m_sizeInterpolationOut.val.x;
        m_targetOut.height = m_sizeInterpolationOut.val.y;
        m_targetIn.width = m_sizeInterpolationIn.val.x;
        m_targetIn.height = m_sizeInterpolationIn.val.y;

        m_targetOut.cornerRadius = m_roundnessInterpolationOut.val;
        m_targetIn.cornerRadius = m_roundnessInterpolationIn.val;
    }

    protected override ActionStatus Step()
    {
        // The base list advances the child interpolations first. Their current values are then
        // pushed onto the contours, and the base status is returned unchanged.
        var stepStatus = base.Step();

        m_targetOut.width = m_sizeInterpolationOut.val.x;
        m_targetOut.height = m_sizeInterpolationOut.val.y;
        m_targetIn.width = m_sizeInterpolationIn.val.x;
        m_targetIn.height = m_sizeInterpolationIn.val.y;
        
        m_targetOut.cornerRadius = m_roundnessInterpolationOut.val;
        m_targetIn.cornerRadius = m_roundnessInterpolationIn.val;

        return stepStatus;
    }
}
