/*
 * Base for closed outlines sampled into a fixed number of points. A subclass sets numShapeVertices
 * to its corner count, and in its own GenerateVertices calls the base version to plan how the
 * remaining points spread over the edges. It then emits SetFirstVertex, one AddUniformSegment per
 * edge and AddLastUniformSegment back to the start. Distributed spreads the extra points across
 * all edges, while Accordion puts them all on the closing edge. Dirty state is shared with an
 * attached Shape through SetNeedToUpdate and the numShapeVertices setter.
 */
using UnityEngine;

namespace lemon.flat
{
    public class Contour
    {
        /// <summary>
        /// Incremented once per contour, in Init, when it takes its transform.
        /// </summary>
        public static int numInstances = 0;
        public Transform m_transform;
        public Color color = Color.white;
        protected Vector3[] m_vertices;
        private int m_numShapeVertices = -1;
        private int m_extraVerticesPerSegment = 0;
        private int m_indexToAddExtraVertex = 0;
        private int m_numOfNotDistributedVertices;
        private int m_segmentCount;
        private int m_vertexCount;
        /// <summary>
        /// Stays -1 until a subclass first generates, so the first count it is given always differs
        /// and allocates the array.
        /// </summary>
        private int m_numRequestedVertices = -1;

        private Shape m_shape = null;
        protected VertexDistribution m_verticesDistribution = VertexDistribution.Distributed;

        protected bool m_needToUpdate = false;

        public enum VertexDistribution
        {
            Distributed,
            Accordion
        }

        public Contour()
        {
            Init();
        }

        public Transform transform
        {
            get
            {
                return m_transform;
            }
        }
        public Vector3[] vertices
        {
            get
            {
                return m_vertices;
            }
        }
        public int numShapeVertices
        {
            get
            {
                return m_numShapeVertices;
            }
            protected set
            {
                m_numShapeVertices = value;

                if (m_shape != null)
                    m_shape.UpdateNumVertices();
            }
        }
        public int numRequestedVertices
        {
            get
            {
                return m_numRequestedVertices;
            }
            protected set
            {
                m_numRequestedVertices = value;
            }
        }
        public VertexDistribution verticesDistribution
        {
            get
            {
                return m_verticesDistribution;
            }
            set
            {
                // Only a real change raises the flag. Because SetNeedToUpdate ORs, passing false
                // never clears a flag already set.
                SetNeedToUpdate(m_verticesDistribution != value);

                m_verticesDistribution = value;
            }
        }

        public void Init()
        {
            // Guarded so repeated Init calls keep the same transform and count the instance once.
            if (m_transform == null)
            {
                ++numInstances;
                m_transform = CommonObjectsLibrary.main.GetTransform(CommonObjectsLibrary.TransformType.Empty);
            }
        }
        public virtual void GenerateVertices(int numVertices)
        {
            // Needs numShapeVertices set to a positive count first. For 12 corners and 40 points:
            // 28 extra points, 2 per edge, 4 left over. Since 40 % 12 = 4, the step is 12 / 4 = 3,
            // so edges 0, 3, 6 and 9 get one more point.
            int numVerticesWithoutShape = (numVertices - m_numShapeVertices);

            m_extraVerticesPerSegment = numVerticesWithoutShape / m_numShapeVertices;
            // The leftover after an even split of the extra vertices over the corners' edges.
            m_numOfNotDistributedVertices = numVerticesWithoutShape - m_numShapeVertices * m_extraVerticesPerSegment;

            if (numVertices % m_numShapeVertices > 0)
            {
                m_indexToAddExtraVertex = m_numShapeVertices / (numVertices % m_numShapeVertices);
            }
            else
            {
                m_indexToAddExtraVertex = 0;
            }

            // Resets the write cursors and clears the dirty state. Clearing hasChanged lets a
            // subclass notice any later move of the transform.
            m_vertexCount = 0;
            m_segmentCount = 0;
            m_needToUpdate = false;
            transform.hasChanged = false;
        }
        public Shape GetShape()
        {
            return m_shape;
        }
        public void SetShape(Shape shape)
        {
            m_shape = shape;
        }

        public void SetNeedToUpdate(bool needIt)
        {
            m_needToUpdate |= needIt;

            if (m_shape != null)
                m_shape.hasToUpdateVertices |= m_needToUpdate;
        }

        protected void SetFirstVertex(Vector3 vertex)
        {
            m_vertices[m_vertexCount++] = vertex;
        }
        protected void AddUniformSegment(Vector3 start, Vector3 end)
        {
            // Each edge gets k interior points at fractions 1/(k+1) to k/(k+1), e.g. 1/3 and 2/3
            // for k = 2, followed by its end corner. In Accordion mode only the end corner is
            // written.
            if (m_verticesDistribution == VertexDistribution.Distributed)
            {
                int segmentExtraVertexCount = m_extraVerticesPerSegment;
                if (m_indexToAddExtraVertex != 0 && (m_segmentCount % m_indexToAddExtraVertex) == 0 && m_numOfNotDistributedVertices > 0)
                {
                    segmentExtraVertexCount += 1;
                    m_numOfNotDistributedVertices -= 1;
                }

                float delta = 1f / (segmentExtraVertexCount + 1);
                float f = delta;
                for (int i = 0; i < segmentExtraVertexCount; ++i)
                {
                    m_vertices[m_vertexCount++] = Vector3.Lerp(start, end, f);
                    f += delta;
                }
            }

            m_vertices[m_vertexCount++] = end;

            m_segmentCount += 1;
        }
        protected void AddLastUniformSegment(Vector3 start)
        {
            // Closes the outline toward vertices[0] without writing it again. The leftover check
            // matches AddUniformSegment but does not decrement, since no edge follows. In
            // Accordion mode every requested point beyond the corners lands here: 40 requested
            // with 12 corners puts 28 points on this edge.
            int segmentExtraVertexCount = 0;
            if (m_verticesDistribution == VertexDistribution.Distributed)
            {
                segmentExtraVertexCount = m_extraVerticesPerSegment;
                if (m_indexToAddExtraVertex != 0 && (m_segmentCount % m_indexToAddExtraVertex) == 0 && m_numOfNotDistributedVertices > 0)
                {
                    segmentExtraVertexCount += 1;
                }
            }
            else if (m_verticesDistribution == VertexDistribution.Accordion)
            {
                segmentExtraVertexCount = m_numRequestedVertices - m_numShapeVertices;
            }

            float delta = 1f / (segmentExtraVertexCount + 1);
            float f = delta;
            for (int i = 0; i < segmentExtraVertexCount; ++i)
            {
                m_vertices[m_vertexCount++] = Vector3.Lerp(start, m_vertices[0], f);
                f += delta;
            }

            m_segmentCount += 1;
        }

        public class ForceUpdateAction : WaitAction
        {
            public Contour target;
            public ForceUpdateAction(Contour target, float time) : base(time)
            {
                this.target = target;
            }
            /// <summary>
            /// Raises the dirty flag again on every step for as long as the wait runs.
            /// </summary>
            protected override ActionStatus Step()
            {
                target.SetNeedToUpdate(true);
                return base.Step();
            }
        }
    }
}
