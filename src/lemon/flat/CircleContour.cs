/*
 * Produces points on a circle or ellipse and feeds them, in world space, to the Contour base as
 * one open chain of uniform segments. Property setters flag the base for rebuild only when a value
 * actually changes. GenerateVertices rebuilds when that flag is set, when the transform has moved,
 * or when a different vertex count is requested. Setting numSegments also updates
 * numShapeVertices, so both stay equal.
 */
using UnityEngine;

namespace lemon.flat
{
    /////////////////////////////////////////////////////////////////////

    public class CircleContour : Contour
    {

        public int numSegments
        {
            get { return m_numSegments; }
            set
            {
                // Compared before assignment so only a real change forces the next
                // GenerateVertices to rebuild.
                SetNeedToUpdate(m_numSegments != value);
                m_numSegments = value;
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
        /// <summary>
        /// Multiplies only the y coordinate, so 1 gives a circle and e.g. 0.5 a flat ellipse half
        /// as tall as wide.
        /// </summary>
        public float elipsoidFactor
        {
            get { return m_elipsoidFactor; }
            set
            {
                SetNeedToUpdate(m_elipsoidFactor != value);
                m_elipsoidFactor = value;
            }
        }
        /// <summary>
        /// Angular gap left open in the circle: the arc covers 2π - |space|. A positive value
        /// starts the arc at that angle, while a negative one starts at 0.
        /// </summary>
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
        private float m_radious = 0.5f;
        private float m_elipsoidFactor = 1;

//////////////////////////////////////////////////////////////////////

        public CircleContour() : base()
        {
            numShapeVertices = numSegments;
        }


//////////////////////////////////////////////////////////////////////

        public override void GenerateVertices(int numVertices)
        {
            if(numRequestedVertices == numVertices)
            {
                if(!m_needToUpdate && !transform.hasChanged)
                {
                    return;
                }
            }
            else
            {
                // The array is only reallocated when the requested count changes; equal counts
                // reuse it.
                numRequestedVertices = numVertices;
                m_vertices = new Vector3[numRequestedVertices];
            }

            base.GenerateVertices(numVertices);

            var contourNumSegments = numSegments;
            var contourSpace = space;

            // E.g. 4 segments, space 0: step π/2, points at angles 0, π/2, π, 3π/2.
            float segmentArcLength = (Mathf.PI * 2 - Mathf.Abs(contourSpace)) / contourNumSegments;

            float angle = contourSpace;
            if (contourSpace < 0)
                angle = 0;

            // Sine goes to x and cosine to y, so angle 0 (plus angleOffset) is the top of the
            // shape at (0, radious·elipsoidFactor).
            float x = Mathf.Sin(angle + angleOffset);
            float z = Mathf.Cos(angle + angleOffset);

            Vector3 first = new Vector3(radious * x, elipsoidFactor  * radious * z, 0);
            first = transform.TransformPoint(first);
            SetFirstVertex(first);

            Vector3 previusPoint = first;
            // The first point plus numSegments - 1 loop points give numSegments points in all.
            for (int i = 1; i < contourNumSegments; i++)
            { //-1 because we add the first vertex at the start and the last outside the loop

                angle += segmentArcLength;
                x = Mathf.Sin(angle + angleOffset);
                z = Mathf.Cos(angle + angleOffset);
                Vector3 point = new Vector3(radious * x, elipsoidFactor  * radious * z, 0);
                
                point = transform.TransformPoint(point);

                AddUniformSegment(previusPoint, point);
                previusPoint = point;
            }

            // Called with the final point; what it connects to is up to the Contour base.
            AddLastUniformSegment(previusPoint);


        }

    }
}
