/*
 * Base for contours that draw a thick line as a closed band, with subclasses supplying the height
 * through EvaluateValue. GenerateVertices samples that function at numSegments points across a
 * unit width centred on the origin. It emits segments along one edge and stores an offset point
 * per sample for the other edge. It then crosses the right end and walks those points back to
 * close the band.
 */
using UnityEngine;
using System;

namespace lemon.flat
{
    [Serializable]
    public abstract class LineContour : Contour
    {
        private float m_thickness = 0.2f;
        private int m_numSegments = 32;

        public float thickness
        {
            get {return m_thickness;}
            set {SetNeedToUpdate(m_thickness != value); m_thickness = value;}
        }

        public int numSegments
        {
            get {return m_numSegments;}
            // Keeps numShapeVertices at twice the segment count, one for each sample on either
            // side of the band.
            set {SetNeedToUpdate(m_numSegments != value); m_numSegments = value; numShapeVertices = numSegments * 2;}
        }

        public LineContour() : base()
        {
            numShapeVertices = m_numSegments * 2;
        }
        
        public abstract float EvaluateValue(float alpha);
        
        public override void GenerateVertices(int numVertices)
        {
            if (numRequestedVertices == numVertices)
            {
                if (!m_needToUpdate && !transform.hasChanged)
                {
                    return;
                }
            }
            else
            {
                numRequestedVertices = numVertices;
                m_vertices = new Vector3[numRequestedVertices];
            }

            base.GenerateVertices(numVertices);
            
            // Sets the flag again after the base call, so later calls skip the early return unless
            // something else clears it.
            m_needToUpdate = true;

            // The line spans x from −0.5 to 0.5, so a sample at alpha sits at x = alpha − 0.5.
            float halfWidth = 0.5f;
            float halfThickness = 0.5f * m_thickness;
            
            Vector3 bottomLeftLocal = new Vector3(-halfWidth, EvaluateValue(0) + halfThickness);
            Vector3 bottomLeft = transform.TransformPoint(bottomLeftLocal);
            Vector3 bottomRight = transform.TransformPoint(new Vector3(halfWidth, EvaluateValue(1) + halfThickness));
            
            Vector3 topLeft = transform.TransformPoint(new Vector3(-halfWidth, EvaluateValue(0) - halfThickness));
            Vector3 topRight = transform.TransformPoint(new Vector3(halfWidth, EvaluateValue(1) - halfThickness));
            
            SetFirstVertex(bottomLeft);

            // numSegments must be at least 2. With 32, the samples are 1/31 apart.
            float segmentEvaluation = 1.0f / (numSegments - 1);
            float alpha = segmentEvaluation;

            Vector3 lastNormal = Vector3.down;
            Vector3 normal = Vector3.forward;

            Vector3[] topSegments = new Vector3[numSegments];

            float currY = EvaluateValue(alpha) + halfThickness;
            
            for (int i = 0 ; i < numSegments - 1 ; i++)
            {
                currY = EvaluateValue(alpha) + halfThickness;
                Vector3 currSegmentPos = new Vector3(alpha - halfWidth, currY);

                Vector3 currSegmentPosWorld = transform.TransformPoint(currSegmentPos);
                
                // Each call passes the start point, chained from the previous iteration,
                // transformed to world space like the end point.
                AddUniformSegment(transform.TransformPoint(bottomLeftLocal), currSegmentPosWorld);
                
                Vector3 dir = (currSegmentPos - bottomLeftLocal).normalized;
                // Crossing a rightward step with +z gives (0, −1, 0). Averaging it with the
                // previous perpendicular, which starts as down, mitres the offset at each sample.
                Vector3 tan = Vector3.Cross(dir, normal);
                tan.Normalize();
                
                Vector3 avg = lastNormal + tan;
                avg.Normalize();

                // The offset edge lies a full thickness away along the mitred direction.
                topSegments[i] = transform.TransformPoint(currSegmentPos + avg * thickness);

                bottomLeftLocal = currSegmentPos;
                lastNormal = tan;

                alpha += segmentEvaluation;
            }
            
            AddUniformSegment(bottomRight, topRight);
            
            alpha = 1.0f - segmentEvaluation;
            
            bottomLeftLocal = topRight;
            
            // Walks the offset points from the last sample back to the first, so the band traces
            // one loop.
            for (int i = numSegments - 2 ; i >= 0 ; i--)
            {
                AddUniformSegment(bottomLeftLocal, topSegments[i]);
                bottomLeftLocal = topSegments[i];
                alpha -= segmentEvaluation;
            }
            
            AddLastUniformSegment(topLeft);
        }
    }
}
