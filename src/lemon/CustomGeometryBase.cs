/*
 * Base for components that build their own mesh. InitMesh fetches and clears the MeshFilter mesh,
 * then marks both the triangle indices and the vertex positions dirty. Property changes set dirty
 * flags and, when updateVerticesOnPreopertyChange is on, rebuild at once. Otherwise UpdateGeometry
 * does the rebuild later: it rebuilds indices first, then vertices through the subclass's
 * UpdateVerticesInternal.
 */
using UnityEngine;

namespace lemon
{
    public abstract class CustomGeometryBase : LemonObject
    {
        [Header("Components")]
        new public Renderer renderer;

        protected Mesh m_mesh;
        private int m_numVertices;

        private bool m_needToUpdateNumVertices;
        private bool m_needToUpdateVertices;

        [Header("Update Properties")]
        public bool updateVerticesOnPreopertyChange = true;

        /// <summary>
        /// UpdateGeometry does not clear this flag, so while it is true every UpdateGeometry call
        /// reruns the vertex update.
        /// </summary>
        public bool forceNextVertexUpdate;
        
        public int numVertices
        {
            set { RequestUpdateNumVertices(value); }
            get { return m_numVertices; }
        }
        protected int[] m_triangles { get; private set; }

        protected CustomGeometryBase()
        {

        }

        protected void InitMesh()
        {
            m_mesh = GetComponent<MeshFilter>().mesh;
            m_mesh.Clear();

            if(renderer == null)
            {
                renderer = GetComponent<MeshRenderer>();
                renderer.material = new Material(ShaderUtils.diffuse);
            }

            m_needToUpdateNumVertices = true;
            m_needToUpdateVertices = true;
        }

        protected void RequestUpdateNumVertices(int numVertices)
        {
            // Flags a rebuild only when the count actually changes, but the OR keeps an earlier
            // pending flag. With auto update off, the flag waits for UpdateGeometry.
            m_needToUpdateNumVertices |= (m_numVertices != numVertices);
            m_numVertices = numVertices;

            if (m_needToUpdateNumVertices && updateVerticesOnPreopertyChange)
                GenerateMeshVertices();
        }

        public void RequestUpdateVertices(bool needIt)
        {
            m_needToUpdateVertices |= needIt;

            if (m_needToUpdateVertices && updateVerticesOnPreopertyChange)
                UpdateVertices();
        }

        
        private void GenerateMeshVertices()
        {
            m_triangles = new int[m_numVertices];

            int count = 0;
            // Fills the index array in steps of six, each step being two triangles over a sliding
            // window of vertices that advances by two. For a count of 12 the array is 0,1,2,3,2,1,
            // 2,3,4,5,4,3.
            for (int i = 0; i < m_numVertices; i += 6)
            {
                m_triangles[i] = count;
                m_triangles[i + 1] = count + 1;
                m_triangles[i + 2] = count + 2;

                count++;

                m_triangles[i + 3] = count + 2;
                m_triangles[i + 4] = count + 1;
                m_triangles[i + 5] = count;
                count++;
            }

            m_needToUpdateNumVertices = false;
        }

        abstract protected void UpdateVerticesInternal();

        public void UpdateVertices()
        {
            UpdateVerticesInternal();
            m_needToUpdateVertices = false;
        }

        protected void UpdateGeometry()
        {
            // Indices are rebuilt before vertices, so a pending count change is applied before
            // UpdateVerticesInternal runs.
            if (m_needToUpdateNumVertices)
                GenerateMeshVertices();

            if (m_needToUpdateVertices || forceNextVertexUpdate)
                UpdateVertices();
        }

        public override void SetColor(Color color)
        {
            base.SetColor(color);

            if (renderer != null)
                renderer.material.color = color;
        }
    }
}
