/*
 * Generates the same circle or ellipse points as CircleContour, with identical angle stepping,
 * ellipse scaling and rebuild rules. It hands them to the Contour base in world space. Its default
 * radius is 1 rather than 0.5. The class is marked Serializable, so Unity can store its data.
 */
using UnityEngine;

namespace lemon.flat
{
    [System.Serializable]
    public class CircleDashedContour : Contour
    {

        public int numSegments
        {
            get { return m_numSegments; }
            set
            {
                SetNeedToUpdate(m_numSegments != value);
                m_numSegments = value;
                // numShapeVertices follows numSegments, so the base always expects one vertex per
                // segment.
                numShapeVertices = numSegments;
            }
        }
        public float radious
        {
            get { return m_radious; }
            set
            {
                SetNeedToUpdate(m_radious != value);
                m_radious = value;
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
        /// <summary>
        /// Default radius 1, twice CircleContour's default.
        /// </summary>
        private float m_radious = 1;
        private float m_elipsoidFactor = 1;

        public CircleDashedContour() : base()
        {
            numShapeVertices = numSegments;
        }

        /////////////////////////////////////////////////////////////////


        public override void GenerateVertices(int numVertices)
        {
            if (numRequestedVertices == numVertices)
            {
                // As in CircleContour, a property change or a moved transform triggers a rebuild.
                if (!m_needToUpdate && !transform.hasChanged) { return; }
            }
            else
            {
                numRequestedVertices = numVertices;
                // A fresh array, sized to the count the caller asked for, independent of
                // numSegments.
                m_vertices = new Vector3[numRequestedVertices];
            }

            base.GenerateVertices(numVertices);

            var contourNumSegments = numSegments;
            var contourSpace = space;

            // With space = 0, numSegments = 32 the step is 2π/32 ≈ 0.196 rad. With space = π the
            // arc only covers π, so the step is π/32.
            float segmentArcLength = (Mathf.PI * 2 - Mathf.Abs(contourSpace)) / contourNumSegments;

            float angle = contourSpace;
            if (contourSpace < 0)
                angle = 0;

            // The first point is transformed with TransformPoint like every later one, so
            // position, rotation and scale of this transform all apply.
            float x = Mathf.Sin(angle + angleOffset);
            float z = Mathf.Cos(angle + angleOffset);

            Vector3 first = new Vector3(radious * x, elipsoidFactor * radious * z, 0);
            first = transform.TransformPoint(first);
            SetFirstVertex(first);

            Vector3 previusPoint = first;
            // Loop starts at 1 because the first point was already set with SetFirstVertex.
            for (int i = 1; i < contourNumSegments; i++)
            { //-1 because we add the first vertex at the start and the last outside the loop

                angle += segmentArcLength;
                x = Mathf.Sin(angle + angleOffset);
                z = Mathf.Cos(angle + angleOffset);
                Vector3 point = new Vector3(radious * x, elipsoidFactor * radious * z, 0);

                point = transform.TransformPoint(point);

                AddUniformSegment(previusPoint, point);
                previusPoint = point;
            }

            AddLastUniformSegment(previusPoint);
        }
    }
}
