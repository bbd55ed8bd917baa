/*
 * Builds a ring mesh whose inner and outer edges are pushed by two LineShape curves sampled around
 * the circumference. It relies on the NewCircle base for the mesh, triangles, renderer and
 * colliders. Init stores both lines and sets cutAlpha before calling base.Init. Update rebuilds
 * the vertices when either line reports a change this frame. It also advances the outer line by
 * calling its Update directly. The outer line must therefore be a LiquidLine.
 */
using UnityEngine;

namespace lemon.flat
{
    public class CircleWobbly : NewCircle
    {
        public LineShape lineShapeOut;
        public LineShape lineShapeIn;
        public float lineOutFactor = 1f;
        public float lineInFactor = 1f;

        //////////////////////////////////////////////////////////////////////

        public static CircleWobbly GenerateGameObject(LineShape lineShapeIn, LineShape lineShapeOut)
        {
            GameObject go = new GameObject();
            Destroy(go.GetComponent<Collider>());
            go.AddComponent<MeshFilter>();
            go.AddComponent<MeshRenderer>();

            var circleWobbly = go.AddComponent<CircleWobbly>();
            circleWobbly.Init(lineShapeIn, lineShapeOut);

            return circleWobbly;
        }
        //////////////////////////////////////////////////////////////////////

        public void Init(LineShape lineShapeIn, LineShape lineShapeOut)
        {
            this.lineShapeOut = lineShapeOut;
            this.lineShapeIn = lineShapeIn;
            // Set before base.Init so the first vertex build already uses it. With cutAlpha 5 and
            // outRadius 1, y is capped at 5.
            cutAlpha = 5f;
            base.Init();
        }

        //////////////////////////////////////////////////////////////////////

        protected override void UpdateVerticesInternal()
        {
            // The force flag is consumed on each call, so one forced build happens even while the
            // renderer is disabled.
            var forceUpdate = forceNextVertexUpdate;
            forceNextVertexUpdate = false;
            if (!renderer.enabled && !forceUpdate) { return; }

            int numVertices = (numSegments + 1) * 2;
            var verticesA = new Vector3[numVertices];
            var normalsA = new Vector3[numVertices];
            float segmentArcLength = (Mathf.PI * 2 - Mathf.Abs(space)) / numSegments;
            float initialAngle = space;
            // lineIndex runs from 0 to 1 in steps of 1/numSegments, so each vertex pair samples
            // the curves at its fraction of the ring.
            float lineStep = 1f / numSegments;
            float lineIndex = 0;
            if (space < 0 && !THISISFUCKINGJOSE)
                initialAngle = 0;

            int vertexIndex = 0;
            var outMask = cutAlpha * outRadius;
            
            for (int i = 0; i < numSegments + 1; i++)
            {
                // The flag chooses whether the angle advances before sampling (first pair one step
                // in) or after (first pair at the starting angle).
                if (!THISISFUCKINGJOSE2)
                {
                    initialAngle += segmentArcLength;
                }
                float x = Mathf.Sin(initialAngle + angleOffset);
                float z = Mathf.Cos(initialAngle + angleOffset);


                // Outer edge grows with the outer curve and inner edge shrinks with the inner
                // curve, each scaled by its factor, so positive curve values thicken the ring.
                var outputSet = outRadius + lineShapeOut.EvaluateValue(lineIndex) * lineOutFactor;
                var inputSet = inRadius - lineShapeIn.EvaluateValue(lineIndex) * lineInFactor;
                // Only y is clamped to outMask, flattening anything above cutAlpha·outRadius.
                // m_meshOffset shifts every vertex by the same amount.
                verticesA[vertexIndex] = new Vector3(inputSet * x, Mathf.Min(elipsoidFactor * inputSet * z, outMask), 0) + m_meshOffset;
                normalsA[vertexIndex++] = Vector3.back;
                verticesA[vertexIndex] = new Vector3(outputSet * x, Mathf.Min(elipsoidFactor * outputSet * z, outMask), 0) + m_meshOffset;
                normalsA[vertexIndex++] = Vector3.back;

                if (THISISFUCKINGJOSE2)
                    initialAngle += segmentArcLength;

                lineIndex += lineStep;

            }

            // Clearing first lets a new vertex count be assigned without the old triangles
            // referring to missing vertices.
            m_mesh.Clear();
            m_mesh.vertices = verticesA;
            m_mesh.normals = normalsA;
            m_mesh.triangles = m_triangles;
            if (hasColliders)
            {
                UpdateColliders();
            }
            m_mesh.RecalculateBounds();
        }

        //////////////////////////////////////////////////////////////////////

        void Update()
        {
            // No updates while time is effectively stopped, so a paused game freezes the shape.
            if (Time.timeScale < 0.000001f) { return; }
            if (updateVerticesOnPreopertyChange)
            {
                // && binds tighter than ||, so inRadius != 0 only gates the inner line's change;
                // an outer change always rebuilds.
                if (lineShapeOut.changedThisFrame ||
                  lineShapeIn.changedThisFrame && inRadius != 0)
                    UpdateVertices();
            }
            (lineShapeOut as LiquidLine).Update();
        }
    }
}
