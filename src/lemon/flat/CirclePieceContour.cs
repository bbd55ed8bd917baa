/*
 * Outlines a ring sector as one closed chain for the Contour base. The chain runs along the outer
 * arc, drops to the inner radius at the last angle, and walks back along the inner arc. Each
 * property setter flags a rebuild only on a real change. numSegments sets numShapeVertices to
 * twice its value, one point per arc on each radius. GenerateVertices follows the same early-exit
 * rules as the other circle contours.
 */
using UnityEngine;

namespace lemon.flat
{
    [System.Serializable]
    public class CirclePieceContour : Contour
    {

        public int numSegments
        {
            get { return m_numSegments; }
            set
            {
                SetNeedToUpdate(m_numSegments != value);
                m_numSegments = value;
                // Two arcs of numSegments points each, so the base expects numSegments·2 vertices.
                numShapeVertices = numSegments * 2;
            }
        }
        public float outRadius
        {
            get { return m_outRadius; }
            set
            {
                SetNeedToUpdate(m_outRadius != value);
                m_outRadius = value;
            }
        }
        /// <summary>
        /// Radius of the return arc; the gap between outRadius and inRadius is the ring's
        /// thickness.
        /// </summary>
        public float inRadius
        {
            get { return m_inRadious; }
            set
            {
                SetNeedToUpdate(m_inRadious != value);
                m_inRadious = value;
            }
        }
        public float elipsoidFactor
        {
            get { return m_elipsoidFactor; }
            set
            {
                SetNeedToUpdate(m_elipsoidFactor != value);
                m_elipsoidFactor = value;
            }
        }
        public float space
        {
            get { return m_space; }
            set
            {
                SetNeedToUpdate(m_space != value);
                m_space = value;
            }
        }
        public float angleOffset
        {
            get { return m_angleOffset; }
            set
            {
                SetNeedToUpdate(m_angleOffset != value);
                m_angleOffset = value;
            }
        }

        private float m_space;
        private float m_angleOffset;
        private int m_numSegments = 32;
        private float m_outRadius = 1;
        private float m_inRadious = 0.8f;
        private float m_elipsoidFactor = 1;

        //////////////////////////////////////////////////////////////////////

        public CirclePieceContour() : base()
        {
            numShapeVertices = numSegments * 2;
        }


        //////////////////////////////////////////////////////////////////////

        public override void GenerateVertices(int numVertices)
        {
            if (numRequestedVertices == numVertices)
            {
                if (!m_needToUpdate && !transform.hasChanged) { return; }
            }
            else
            {
                numRequestedVertices = numVertices;
                m_vertices = new Vector3[numRequestedVertices];
            }

            base.GenerateVertices(numVertices);
            

            // The sector spans (numSegments - 1) steps on each arc. E.g. numSegments 3, space 0:
            // outer points at 0, 2π/3, 4π/3, inner points back at 4π/3, 2π/3, 0.
            float segmentArcLength = (Mathf.PI * 2 - Mathf.Abs(space)) / numSegments;

            float angle = space;
            if (space < 0)
                angle = 0;

            float x = Mathf.Sin(angle + angleOffset);
            float z = Mathf.Cos(angle + angleOffset);

            // Outer arc starts at the top (angle 0 plus angleOffset), scaled by elipsoidFactor on
            // y like the other contours.
            Vector3 first = new Vector3(outRadius * x, elipsoidFactor * outRadius * z, 0);
            first = transform.TransformPoint(first);
            SetFirstVertex(first);

            Vector3 previusPoint = first;
            for (int i = 1; i < numSegments; i++)
            { //-1 because we add the first vertex at the start and the last outside the loop

                angle += segmentArcLength;
                x = Mathf.Sin(angle + angleOffset);
                z = Mathf.Cos(angle + angleOffset);
                Vector3 point = new Vector3(outRadius * x, elipsoidFactor * outRadius * z, 0);

                point = transform.TransformPoint(point);

                AddUniformSegment(previusPoint, point);
                previusPoint = point;
            }

            // Reuses the last outer angle's sine and cosine, so the connecting segment is radial.
            // With numSegments 1 the loop never runs, so this is the first point's angle.
            Vector3 point2 = new Vector3(inRadius * x, elipsoidFactor * inRadius * z, 0);
            point2 = transform.TransformPoint(point2);
            AddUniformSegment(previusPoint, point2);
            previusPoint = point2;

            for (int i = 1; i < numSegments; i++)
            { //-1 because we add the first vertex at the start and the last outside the loop

                // The angle steps back down, retracing the outer arc's angles in reverse at
                // inRadius.
                angle -= segmentArcLength;
                x = Mathf.Sin(angle + angleOffset);
                z = Mathf.Cos(angle + angleOffset);
                Vector3 point = new Vector3(inRadius * x, elipsoidFactor * inRadius * z, 0);
                point = transform.TransformPoint(point);

                AddUniformSegment(previusPoint, point);
                previusPoint = point;
            }

            // Receives the last inner point, which sits at the starting angle.
            AddLastUniformSegment(previusPoint);
        }

    }
}
