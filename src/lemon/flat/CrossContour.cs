/*
 * Outlines a plus shape: the twelve corners of two crossed bars of width thickness inside the unit
 * square. The corners are moved to world space through the contour's transform and sampled into
 * the requested number of points with the Contour helpers. Regeneration is skipped when the count,
 * the dirty flag and the transform are all unchanged.
 */
using System;
using UnityEngine;

namespace lemon.flat
{

    [Serializable]
    public class CrossContour : Contour
    {
        public float thickness = 0.1f;

        public CrossContour()
        {
            // Sets the corner count before any Shape is attached, and starts dirty so the first
            // call fills the array.
            numShapeVertices = 12;
            m_needToUpdate = true;
        }

        override public void GenerateVertices(int numVertices)
        {
            // A new count reallocates the array and always regenerates. The same count reuses the
            // array and returns early unless the contour is flagged dirty or the transform moved.
            // thickness is read only here, so changing it alone doesn't trigger a rebuild.
            if (numRequestedVertices != numVertices)
            {
                numRequestedVertices = numVertices;
                m_vertices = new Vector3[numRequestedVertices];
            }
            else if (!m_needToUpdate && !transform.hasChanged)
            {
                return;
            }

            base.GenerateVertices(numVertices);

            float half = thickness * 0.5f;
            float halfW = 0.5f;
            float halfH = 0.5f;

            // With thickness 0.1, half is 0.05: the top arm's edge runs from (-0.05, 0.5) to
            // (0.05, 0.5), and the right arm's edge from (0.5, 0.05) to (0.5, -0.05).
            Vector3 leftUp = transform.TransformPoint(new Vector3(-half, halfH, 0));
            Vector3 rightUp = transform.TransformPoint(new Vector3(half, halfH, 0));
            Vector3 upRight = transform.TransformPoint(new Vector3(half, half, 0));
            Vector3 rightUpR = transform.TransformPoint(new Vector3(halfW, half, 0));

            Vector3 rightDownR = transform.TransformPoint(new Vector3(halfW, -half, 0));
            Vector3 rightDown = transform.TransformPoint(new Vector3(half, -half, 0));
            Vector3 rightDownH = transform.TransformPoint(new Vector3(half, -halfH, 0));
            Vector3 leftDown = transform.TransformPoint(new Vector3(-half, -halfH, 0));

            Vector3 leftDownH = transform.TransformPoint(new Vector3(-half, -half, 0));
            Vector3 leftDownL = transform.TransformPoint(new Vector3(-halfW, -half, 0));
            Vector3 leftUpL = transform.TransformPoint(new Vector3(-halfW, half, 0));
            Vector3 leftUpH = transform.TransformPoint(new Vector3(-half, half, 0));

            // Walks the corners clockwise from the top-left of the upper arm. The closing segment
            // leads back to leftUp, which is written only once, as vertex 0.
            SetFirstVertex(leftUp);
            AddUniformSegment(leftUp, rightUp);
            AddUniformSegment(rightUp, upRight);
            AddUniformSegment(upRight, rightUpR);
            AddUniformSegment(rightUpR, rightDownR);
            AddUniformSegment(rightDownR, rightDown);
            AddUniformSegment(rightDown, rightDownH);
            AddUniformSegment(rightDownH, leftDown);
            AddUniformSegment(leftDown, leftDownH);

            AddUniformSegment(leftDownH, leftDownL);
            AddUniformSegment(leftDownL, leftUpL);
            AddUniformSegment(leftUpL, leftUpH);

            AddLastUniformSegment(leftUp);
        }

        void AddSpherePoint(Vector3 position)
        {
            GameObject spherePoint = GameObject.CreatePrimitive(PrimitiveType.Sphere);
            spherePoint.GetComponent<Renderer>().material.color = Color.red;
            spherePoint.transform.localScale = Vector3.one * 0.1f;
            spherePoint.transform.localPosition = position;
        }

        public enum Vertex
        {
            LeftUp = 0,
            RightUp = 1,
            LeftDown = 2,
            RightDown = 3
        }
    }
}
