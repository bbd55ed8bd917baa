/*
 * Draws a flat ring that stretches toward a separate, physics-driven tail point.
 * GenerateGameObject or Init creates that tail as its own GameObject: it has a Rigidbody without
 * gravity and an ElasticContraint whose reference is this transform. InitMesh then builds the mesh
 * once. After that, LateUpdate calls UpdateVertices every frame. Each call blends each inner and
 * outer ring vertex between the head circle and a smaller circle centred on the tail. The blend is
 * driven by how closely the vertex faces the tail. Init must run before SetColor, since the
 * renderer is only cached there.
 */
namespace lemon
{
    using UnityEngine;

    public class CircleElastic : LemonObject
    {
        protected Mesh m_mesh;
        private int m_previousNumSegments;
        /// <summary>
        /// Transform of the tail GameObject; UpdateVertices reads its position each frame, so it
        /// must be set before the first vertex update.
        /// </summary>
        private Transform m_tailRefenreceTranform;
        private Renderer m_renderer;

        public ElasticContraint tailRefenrece { get; private set; }
        public int numSegments = 32;
        public float headRadiousOut = 1f;
        public float headRadiousIn = 0.9f;
        public float tailRadiousOut = 0.4f;
        public float tailRadiousIn = 0.3f;
        public float tailInsideRadiusFactor = 1f;

        public static CircleElastic GenerateGameObject()
        {
            GameObject go = new GameObject();
            Destroy(go.GetComponent<Collider>());
            go.AddComponent<MeshFilter>();
            go.AddComponent<MeshRenderer>();

            var circleElastic = go.AddComponent<CircleElastic>();

            // The tail lives on its own GameObject rather than as a child, so the Rigidbody can
            // move it independently of this object.
            var tailReference = new GameObject("Elastic Circle Tail Refence");
            Rigidbody rigidbodyA = tailReference.AddComponent<Rigidbody>();
            rigidbodyA.useGravity = false;

            circleElastic.tailRefenrece = tailReference.AddComponent<ElasticContraint>();
            circleElastic.tailRefenrece.reference = circleElastic.transform;
            circleElastic.m_tailRefenreceTranform = tailReference.transform;

            return circleElastic;
        }

        public virtual void Init()
        {
            // Components added without GenerateGameObject have no tail yet, so one is created here
            // with the same setup.
            if(tailRefenrece == null)
            {
                var tailReference = new GameObject("Elastic Circle Tail Refence");
                Rigidbody rigidbodyA = tailReference.AddComponent<Rigidbody>();
                rigidbodyA.useGravity = false;

                tailRefenrece = tailReference.AddComponent<ElasticContraint>();
                tailRefenrece.reference = transform;
                m_tailRefenreceTranform = tailReference.transform;
            }

            InitMesh();
        }

        private void InitMesh()
        {
            // Clearing drops any previous geometry. UpdateVertices then fills vertices and
            // indices, which the UV loop below depends on for its vertex count.
            m_mesh = (GetComponent(typeof(MeshFilter)) as MeshFilter).mesh;
            m_mesh.Clear();
            UpdateVertices();
            GenerateMeshIndices();

            Vector2[] uvs = new Vector2[m_mesh.vertices.Length];
            for (int i = 0; i < uvs.Length; i++)
            {
                // Even vertices are inner (u = 0) and odd vertices are outer (u = 1). v runs along
                // the ring, e.g. with numSegments = 32, vertex 10 gets (0, 5/32) and the last pair
                // gets v = 1.
                uvs[i] = new Vector2(i % 2, (1.0f * (i / 2) / numSegments));
            }

            m_mesh.uv = uvs;

            m_mesh.RecalculateBounds();
            m_mesh.RecalculateNormals();
            m_renderer = GetComponent<Renderer>();
            m_renderer.material.shader = ShaderUtils.diffuse;
        }

        public virtual void UpdateVertices()
        {
            // contourSpace is fixed at 0 here, so the ring is always closed: step = 2π /
            // numSegments and the first sampled angle is one step in.
            float contourSpace = 0;
            float angle = 0;
            // numSegments + 1 pairs: the last pair lands at 2π plus one step, the same position as
            // the first, closing the seam so UVs can run from 0 to 1.
            int numVertices = (numSegments + 1) * 2;
            var verticesA = new Vector3[numVertices];
            var normalsA = new Vector3[numVertices];
            float segmentArcLength = (Mathf.PI * 2 - Mathf.Abs(contourSpace)) / numSegments;
            float initialAngle = contourSpace;
            if (contourSpace < 0)
                initialAngle = 0;

            var index = 0;

            var pointA = m_tailRefenreceTranform.position - transform.position;
            Vector3 absLossyScale = transform.lossyScale;
            // Dividing the world offset by the lossy scale puts the tail in this object's local
            // units; the 1e-6 floor avoids a division by zero, and z keeps a factor of 1 because
            // the ring is flat.
            absLossyScale = new Vector3(Mathf.Max(Mathf.Abs(absLossyScale.x), 0.000001f), Mathf.Max(Mathf.Abs(absLossyScale.y), 0.000001f), Mathf.Max(Mathf.Abs(absLossyScale.z), 0.000001f));
            absLossyScale = new Vector3(1f / absLossyScale.x, 1f / absLossyScale.y, 1f);
            var scaledPointA = Vector3.Scale( pointA, absLossyScale );
            
            var distanceToTail = scaledPointA.magnitude;
            var directionA = scaledPointA.normalized;

            // When the whole tail circle fits inside the head (scaled by tailInsideRadiusFactor),
            // -1 is added to every dot so it is clamped to 0 and the ring does not bulge inward.
            var reverse = distanceToTail + tailRadiousOut < headRadiousOut * tailInsideRadiusFactor ? -1f : 0f;
            // 0 while the tail is within headRadiousOut, 1 once it is a full tailRadiousOut
            // beyond. E.g. head 1, tail 0.4, distance 1.2 → weight 0.5.
            var weight = Mathf.Clamp01((distanceToTail - headRadiousOut) / tailRadiousOut);

            for (int i = 0; i < numSegments + 1; i++)
            {
                initialAngle += segmentArcLength;
                float x = Mathf.Sin(initialAngle + angle);
                float z = Mathf.Cos(initialAngle + angle);

                Vector3 normalizedLocalPoint = new Vector3(x, z, 0);
                var localHeadOutRadiusPoint = normalizedLocalPoint * headRadiousOut;
                var localHeadInRadiusPoint = normalizedLocalPoint * headRadiousIn;

                var localTailOutRadiusPoint = (normalizedLocalPoint * tailRadiousOut) + scaledPointA;
                var localTailInRadiusPoint = (normalizedLocalPoint * tailRadiousIn) + scaledPointA;

                // Cosine between the vertex direction and the tail direction; after clamping, only
                // the half facing the tail stretches, and the vertex pointing straight at it
                // stretches most.
                var dot = Vector3.Dot(directionA, normalizedLocalPoint) + reverse;
                dot = Mathf.Max(dot, 0f);
                dot *= weight;

                dot = Easings.InOutCubic(dot);

                var dot2 = 1f - dot;

                // Linear blend: dot 0 keeps the head ring, dot 1 puts the vertex fully on the tail
                // ring.
                verticesA[index] = localHeadInRadiusPoint * dot2 + localTailInRadiusPoint * dot;
                normalsA[index++] = Vector3.back;
                verticesA[index] = localHeadOutRadiusPoint * dot2 + localTailOutRadiusPoint * dot;
                normalsA[index++] = Vector3.back;
            }

            // Unity rejects triangles that index past the vertex array. When shrinking, the
            // smaller index set goes in first; when growing, the larger vertex array goes in
            // first.
            if (m_previousNumSegments > numSegments)
            {
                GenerateMeshIndices();
                m_mesh.vertices = verticesA;
                m_mesh.normals = normalsA;
            }
            else if (m_previousNumSegments < numSegments)
            {
                m_mesh.vertices = verticesA;
                m_mesh.normals = normalsA;
                GenerateMeshIndices();
            }
            else
            {
                m_mesh.vertices = verticesA;
                m_mesh.normals = normalsA;
            }

            m_previousNumSegments = numSegments;
            m_mesh.RecalculateBounds();
        }

        void GenerateMeshIndices()
        {
            int contourNumSegments = numSegments;
            // Two triangles per segment, using vertex pairs k and k+1. E.g. segment 0 gives
            // (0,1,2) and (3,2,1). The highest index is 2·numSegments+1, the last vertex.
            int[] triangles = new int[contourNumSegments * 2 * 3];
            int cont = 0;
            for (int i = 0; i < contourNumSegments * 2 * 3; i += 6)
            {

                triangles[i] = cont;
                triangles[i + 1] = cont + 1;
                triangles[i + 2] = cont + 2;
                cont++;

                triangles[i + 3] = cont + 2;
                triangles[i + 4] = cont + 1;
                triangles[i + 5] = cont;

                cont++;
            }

            m_mesh.triangles = triangles;
        }

        public override void SetColor(Color color)
        {
            base.SetColor(color);
            m_renderer.material.color = color;
        }

        protected void LateUpdate()
        {
            // Skipped until Init has created the mesh. Running in LateUpdate picks up the tail
            // position after this frame's Update calls.
            if(m_mesh == null) { return; }
            UpdateVertices();
        }
    }
}
