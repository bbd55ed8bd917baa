/*
 * Builds a closed outline from a polygon whose corners are rounded with circular arcs.
 * SetNumShapePoints sizes parallel arrays of points and radii, and SetQuad and SetArrow fill them.
 * numShapeVertices budgets one vertex per point plus numSegmentsPerCorner for each rounded corner.
 * GenerateVertices walks the corners in order, emitting the straight edge into each corner and
 * then its arc through GenerateCorner. It closes the loop at the first corner's arc start.
 */
using UnityEngine;
using System;

namespace lemon.flat
{
	[System.Serializable]
    public class GenericShapeRoundedCornersContour : Contour
    {
        /// <summary>
        /// Local-space polygon corners in winding order. The array is reallocated, and so zeroed,
        /// whenever the point count changes.
        /// </summary>
        public Vector3[] m_pos;
        private int m_numShapePoints = 0;

        /// <summary>
        /// One radius per shape point, always the same length as m_pos. A radius of zero or below
        /// leaves that corner sharp.
        /// </summary>
        public float[] cornersRadius
        {
            get;
            private set;
        }

        private int m_numSegmentsPerConer = 8;

        public float cornerRadius
        {
            set 
            {
                // Calls SetNeedToUpdate per corner with whether that radius changed. The vertex
                // count is then recounted, because it depends on which radii are positive.
                for (int i = 0 ; i < m_numShapePoints ; i++)
                {
                    SetNeedToUpdate(cornersRadius[i] != value); 
                    cornersRadius[i] = value;
                }

                UpdateNumVertices();
            }
        }

        public int numShapePoints
        {
            get {return m_numShapePoints;}
            set {SetNumShapePoints(value);}
        }

        public GenericShapeRoundedCornersContour() : base()
        {
            numShapeVertices = 0;
        }

        public int numSegmentsPerCorner
        {
            get {return m_numSegmentsPerConer;}
            set {SetNeedToUpdate(m_numSegmentsPerConer != value); m_numSegmentsPerConer = value; UpdateNumVertices();}
        }
        
        public override void GenerateVertices(int numVertices)
        {
            // When the requested count matches and neither the flag nor the transform changed, the
            // old vertices are reused. A new count reallocates the buffer before rebuilding.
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
            
            // For corner 0, direction is the incoming edge from the last point and nextDirection
            // is the outgoing edge. At least two points are needed.
            Vector3 direction = (m_pos[0] - m_pos[m_numShapePoints - 1]).normalized;
            Vector3 nextDirection = (m_pos[1] - m_pos[0]).normalized;

            //local
            Vector3 point = m_pos[0];
            float cornerRadius = cornersRadius[0];
            // For a right-angle corner, angle is π/2, so tangentLength = r / tan(π/4) = r. The arc
            // then starts and ends r along each edge.
            float angle = Mathf.Acos(Vector3.Dot(-nextDirection, direction));
            float tangentLength = cornerRadius / Mathf.Tan(angle * 0.5f);

            Vector3 cornerStart = point - direction * tangentLength;
            Vector3 cornerStartWorld = transform.TransformPoint(cornerStart);

            Vector3 cornerEnd = point + nextDirection * tangentLength;
            Vector3 cornerEndWorld = transform.TransformPoint(cornerEnd);

            Vector3 firstVertexWorld = cornerStartWorld;

            float centerDistance = Mathf.Sqrt(cornerRadius * cornerRadius + tangentLength * tangentLength);

            // direction − nextDirection points out of the corner, so subtracting it moves the
            // centre inward along the bisector. For a right angle the centre sits at distance r√2.
            Vector3 center = point - (direction - nextDirection).normalized  * centerDistance;

            // Holds where the previous arc ended, which is the start of the next straight edge.
            Vector3 segmentEnd = cornerEndWorld;

            direction = nextDirection;

            // The outline starts at corner 0's arc start, and AddLastUniformSegment returns there
            // to close it.
            SetFirstVertex(firstVertexWorld);
            GenerateCorner(cornerRadius, center, cornerStart, cornerEnd);

            for (int i = 1 ; i < m_numShapePoints ; i++)
            {
                // The index wraps, so the last point's outgoing edge leads back to point 0.
                nextDirection = (m_pos[(i + 1) % m_numShapePoints] - m_pos[i]).normalized;

                point = m_pos[i];
                cornerRadius = cornersRadius[i];
                float cosAngle = Vector3.Dot(-nextDirection, direction);
                angle = Mathf.Acos(cosAngle);
                tangentLength = cornerRadius / Mathf.Tan(angle * 0.5f);

                cornerStart = point - direction * tangentLength;
                cornerStartWorld = transform.TransformPoint(cornerStart);

                cornerEnd = point + nextDirection * tangentLength;
                cornerEndWorld = transform.TransformPoint(cornerEnd);
                
                centerDistance = Mathf.Sqrt(cornerRadius * cornerRadius + tangentLength * tangentLength);

                center = point - (direction - nextDirection).normalized  * centerDistance;

                // Adds the straight edge from the previous arc's end to this corner's arc start,
                // then the arc itself.
                AddUniformSegment(segmentEnd, cornerStartWorld);
                
                GenerateCorner(cornerRadius, center, cornerStart, cornerEnd);


                direction = nextDirection;
                segmentEnd = cornerEndWorld;
            }
            
            AddLastUniformSegment(firstVertexWorld);
        }

        public void SetQuad(float width, float height)
        {
            SetNumShapePoints(4);

            float horW = width * 0.5f;
            float horH = height * 0.5f;

            // Corners are top-left, top-right, bottom-right, bottom-left. When the count was
            // already 4, the existing radii are kept.
            m_pos[0] = new Vector3(-horW, horH, 0);
            m_pos[1] = new Vector3(horW, horH, 0);
            m_pos[2] = new Vector3(horW, -horH, 0);
            m_pos[3] = new Vector3(-horW, -horH, 0);

            SetNeedToUpdate(true);
        }

        public void SetQuad(float width, float height, float cornerRadius)
        {
            SetQuad(width, height);

            this.cornerRadius = cornerRadius;
        }

        public void SetArrow(float width, float height, float arrowHeight, float cornerRadius)
        {
            SetNumShapePoints(6);

            float horW = width * 0.5f;
            float horH = height * 0.5f;
            
            m_pos[0] = new Vector3(-horW, horH, 0);
            // Points 1 and 4 both move up by arrowHeight. This adds a peak to the top edge and an
            // equal upward notch to the bottom edge.
            m_pos[1] = new Vector3(0, horH + arrowHeight, 0);
            m_pos[2] = new Vector3(horW, horH, 0);
            m_pos[3] = new Vector3(horW, -horH, 0);
            m_pos[4] = new Vector3(0, -horH + arrowHeight, 0);
            m_pos[5] = new Vector3(-horW, -horH, 0);

            this.cornerRadius = cornerRadius;
            SetNeedToUpdate(true);
        }

        public void SetNumShapePoints(int numPoints)
        {
            // The same count keeps the existing points and radii. Any other count zeroes both
            // arrays, and a negative count throws on allocation.
            if (m_numShapePoints == numPoints)
            {
                return;
            }

            m_numShapePoints = numPoints;
            m_pos = new Vector3[m_numShapePoints];
            cornersRadius = new float[m_numShapePoints];
            
            UpdateNumVertices();
        }

        private void GenerateCorner(float radius, Vector3 cornerCenter, Vector3 startPosition, Vector3 endPosition)
        {
            // With no radius, tangentLength was 0, so the straight edges already meet at the
            // corner point and no arc is added.
            if (radius <= 0.0f)
            {
                return;
            }
            
            float angle;
            float atanAngle = 0.0f;
            float trueAngle = 0.0f;
            float trueAngleDirection = 1.0f;

            Vector3 dir = startPosition - cornerCenter;
            
            if (dir.sqrMagnitude >= 0.00000001f)
            {
                dir.Normalize();
                // Measures the start direction clockwise from +y, using the full circle when x is
                // negative. This matches the x = sin, y = cos form used below.
                atanAngle = Mathf.Acos(Vector3.Dot(dir, Vector3.up));
                
                if (dir.x < 0.0f) atanAngle = Mathf.PI*2 - atanAngle;

                // The sweep comes from the chord, since chord / 2 = r·sin(θ/2). For radius 1 on a
                // right angle the chord is √2, so θ = 2·asin(0.707) = π/2.
                trueAngle = Mathf.Asin((startPosition - endPosition).magnitude*0.5f / radius) * 2f;
            }
            else
            {
                // When the start coincides with the centre, the sweep stays 0 and this factor puts
                // every interior point on the centre.
                trueAngleDirection = 0.0f;                
            }


            angle = trueAngle / numSegmentsPerCorner;
            // The angle grows clockwise, so a counter-clockwise turn (positive z) needs negative
            // steps.
            if (Vector3.Cross(startPosition - cornerCenter, endPosition - cornerCenter).z > 0.0f) angle = -angle;

            Vector3 cornerStart = transform.TransformPoint(startPosition);
            
            // Emits numSegmentsPerCorner − 1 interior points. The last segment lands exactly on
            // the end point, giving numSegmentsPerCorner segments per corner.
            for (int i = 1 ; i < numSegmentsPerCorner ; i++)
            {
                atanAngle += angle;
                Vector3 pos = new Vector3(radius * Mathf.Sin(atanAngle) * trueAngleDirection, radius * Mathf.Cos(atanAngle) * trueAngleDirection) + cornerCenter;
                pos = transform.TransformPoint(pos);

                AddUniformSegment(cornerStart, pos);
                
                cornerStart = pos;
            }
            
            AddUniformSegment(cornerStart, transform.TransformPoint(endPosition));
        }

        /// <summary>
        /// A quad with 8 segments per corner and all radii positive counts 4 + 32 = 36.
        /// </summary>
        private void UpdateNumVertices()
        {
            numShapeVertices = m_numShapePoints;

            for (int i = 0 ; i < m_numShapePoints ; i++)
            {
                numShapeVertices += cornersRadius[i] > 0 ? numSegmentsPerCorner : 0;
            }
        }
    }
}
