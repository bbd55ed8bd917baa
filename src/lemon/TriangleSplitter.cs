/*
 * Breaks a mesh into separate triangle pieces. Every source triangle is split recursively into
 * four by its edge midpoints, and each leaf becomes a library game object under a new parent,
 * centered on its own centroid, with an optional rigidbody and box collider. With geometry
 * shaders, a piece gets no renderer; instead it is recorded as an isosceles or custom handler that
 * the updater on the parent draws each frame. Otherwise it gets its own one-triangle mesh. Pieces,
 * rigidbodies and original positions share one index, filled in creation order.
 */
using UnityEngine;
using System.Collections.Generic;
using lemon.graphic;
using flatHeroes;

namespace lemon
{
    public class TriangleSplitter : MeshSplitter
    {
        /// <summary>
        /// Its offset past Enemy selects which geometry batch the updater fills with this
        /// splitter's triangles.
        /// </summary>
        public Palette.ColorType colorType = Palette.ColorType.Enemy;

        public void Init(GameObject target, int tessellationLevel, int componentBits)
        {
            // Takes the mesh from the target's MeshFilter and the shared material from its
            // Renderer, so the target must have both components.
            Mesh mesh = target.GetComponent<MeshFilter>().mesh;
            Material material = target.GetComponent<Renderer>().sharedMaterial;
            Init(target, mesh, material, tessellationLevel, componentBits);
        }

		public void Init(GameObject target, Mesh targetMesh, Material targetMaterial, int tessellationLevel, int componentBits)
		{
			// The reconstruct action wraps Reconstruct, which restores the positions recorded
			// during generation.
			m_reconstruct = new DelegateAction(Reconstruct);
            m_componentBits = componentBits;

			//creamos la gameobject
			parent = new GameObject("Triangle Splitter Parent");

			parent.transform.Copy(target.transform);

            // Attached before any piece exists; it reads the handler lists when it updates.
            TriangleSlpitterGeometryUpdater geometryUpdater = parent.AddComponent<TriangleSlpitterGeometryUpdater>();
            geometryUpdater.triangleSplitter = this;

            // Mesh.triangles and Mesh.vertices return new arrays on each access, so they are read
            // once into locals.
            int[] indices = targetMesh.triangles;
            Vector3[] vertices = targetMesh.vertices;

            // A scratch buffer reused for every source triangle. GenerateTriangle reads it but
            // keeps computed copies, never this array.
            Vector3[] currentVertices = new Vector3[3];

            int numTriangle = indices.Length / 3;
            // Each tessellation level quarters every triangle: 2 source triangles at level 2 give
            // 2 * 4^2 = 32 pieces. The arrays are sized to exactly that count.
            int numPieces = numTriangle * (int)Mathf.Pow(4, tessellationLevel);

            pieces = new GameObject[numPieces];
            rigidbodies = new Rigidbody[numPieces];
            m_originalLocalPosition = new Vector3[numPieces];

            // Capacity is reserved for the worst case, and each piece lands in at most one of
            // these lists.
            m_triangleIsoscelesHandlers = new List<TriangleGeometryHandlerStruct>(numPieces);
            m_triangleRectangleHandlers = new List<TriangleGeometryHandlerStruct>(numPieces);
            m_triangleCustomHandlersCustom = new List<TriangleCustomGeometryHandlerStruct>(numPieces);

			for (int i = 0; i < numTriangle; ++i)
            {
                for(int j = 0; j < 3; ++j)
                {
		            // Three consecutive indices form one triangle. Any leftover indices are
		            // skipped by the integer division above.
		            int index = indices[i * 3 + j];
                    currentVertices[j] = vertices[index];
                }

                //create the triangle and recursively subdivide it the appropriate number of times
                GenerateTriangle(currentVertices, targetMaterial, tessellationLevel, componentBits);
            }
        }
        
        /// <summary>
        /// Above level 0, splits the triangle into four by its edge midpoints and recurses. At
        /// level 0, builds the piece and stores it at the next free index.
        /// </summary>
        public void GenerateTriangle(Vector3[] vertices, Material material, int tessellationLevel, int componentBits)
        {
            if(tessellationLevel > 0)
            {
                // One buffer serves all four children. Each recursive call finishes before the
                // next overwrite and copies whatever it keeps.
                Vector3[] newVertices = new Vector3[3];

                //calculate the new triangles

                //the one containing the first original vertex
				newVertices[0] = vertices[0];
                // v1 - (v1 - v0) * 0.5 is the midpoint of v0 and v1; for example, (0,0) and (2,0)
                // give (1,0).
                newVertices[1] = vertices[1] - (vertices[1] - vertices[0]) * 0.5f;
                newVertices[2] = vertices[2] - (vertices[2] - vertices[0]) * 0.5f;
			    GenerateTriangle(newVertices, material, tessellationLevel - 1, componentBits);

				//the one containing the second
                newVertices[0] = vertices[0] - (vertices[0] - vertices[1]) * 0.5f;
                newVertices[1] = vertices[1];
				newVertices[2] = vertices[2] - (vertices[2] - vertices[1]) * 0.5f;
				GenerateTriangle(newVertices, material, tessellationLevel - 1, componentBits);

                //the one containing the third
                newVertices[0] = vertices[0] - (vertices[0] - vertices[2]) * 0.5f;
                newVertices[1] = vertices[1] - (vertices[1] - vertices[2]) * 0.5f;
                newVertices[2] = vertices[2];
                GenerateTriangle(newVertices, material, tessellationLevel - 1, componentBits);

				//the one in the middle
				newVertices[0] = vertices[0] - (vertices[0] - vertices[1]) * 0.5f;
				newVertices[1] = vertices[1] - (vertices[1] - vertices[2]) * 0.5f;
				newVertices[2] = vertices[2] - (vertices[2] - vertices[0]) * 0.5f;
				GenerateTriangle(newVertices, material, tessellationLevel - 1, componentBits);
			}
			else
			{
				//we must create a triangle
				GameObject chunk = GetTriangleObject(componentBits);
                Transform chunkTransform = chunk.transform;

				chunkTransform.parent = parent.transform;
                chunkTransform.ResetLocal();

                // Static, so it counts pieces made by every splitter, not just this one.
                ++numTriangles;

				// Vertices are re-expressed around the centroid, so the piece's local position
				// alone places it and the shape rotates about its center.
				Vector3 triangleCenter = (vertices[0] + vertices[1] + vertices[2]) / 3;
                Vector3[] triangleVertices = new Vector3[]
                    {
                        vertices[0] - triangleCenter,
                        vertices[1] - triangleCenter,
                        vertices[2] - triangleCenter
                    };

                if (useGeometryShaders)
                {
                    bool foundEdge = false;
                    Vector3 edgeVertex1 = Vector3.zero;
                    Vector3 edgeVertex2 = Vector3.zero;
                    Vector3 hyponteuseVertex = Vector3.zero;

					// Looks for an isosceles apex: a vertex equally far, within
					// Mathf.Approximately, from the other two. The first match wins, so an
					// equilateral triangle takes vertex 0.
					for(int i = 0; i < 3; ++i)
					{
						Vector3 currentVertex = triangleVertices[i];
						Vector3 firstVertex = triangleVertices[(i + 1) % 3];
						Vector3 lastVertex2 = triangleVertices[(i + 2) % 3];

						float firstSqrMagnitude = (currentVertex - firstVertex).sqrMagnitude;
						float lastSqrmagnitude = (currentVertex - lastVertex2).sqrMagnitude;

                        if (Mathf.Approximately(firstSqrMagnitude,lastSqrmagnitude))
                        {
                            foundEdge = true;
                            hyponteuseVertex = currentVertex;
                            edgeVertex1 = firstVertex;
                            edgeVertex2 = lastVertex2;
                            break;
                        }
                    }
                    if (foundEdge)
                    {
                        Vector3 vertexDirection = edgeVertex2 - edgeVertex1;
                        float length = vertexDirection.magnitude;
                        Vector3 centroid = edgeVertex1 + (vertexDirection * 0.5f);
                        Vector3 mainVertexDirection = hyponteuseVertex - centroid;
                        float mainVertexDist = mainVertexDirection.magnitude;
                        mainVertexDirection.Normalize();
                        // Acos only returns 0 to π. For example, centered vertices (-1,-1), (1,-1)
                        // and (0,2) give apex (0,2), base midpoint (0,-1), a direction straight
                        // up, and an angle of 0.
                        float rotationOffset = Mathf.Acos(Vector3.Dot(mainVertexDirection, Vector3.up));
                        // The angle counts anticlockwise from upright, as the eulerAngles.z it is
                        // added to does, so an apex right of up turns by a negative angle.
                        if (mainVertexDirection.x > 0)
                        {
                            rotationOffset = -rotationOffset;
                        }
                        TriangleGeometryHandlerStruct triangleHandler = new TriangleGeometryHandlerStruct();
                        // Continuing the example, a base length of 2 gives width 1, and the
                        // apex-to-base-midpoint distance of 3 goes into triangleMainAngle.
                        triangleHandler.triangleWidth = length * 0.5f;
                        triangleHandler.triangleMainAngle = mainVertexDist;
                        triangleHandler.rotationOffset = rotationOffset;
                        triangleHandler.transform = chunkTransform;
                        m_triangleIsoscelesHandlers.Add(triangleHandler);
                    }
                    else
                    {
                        // Non-isosceles pieces keep their centered vertices. Z is dropped, so the
                        // source mesh is treated as lying in the XY plane.
                        Vector2 vertx = new Vector2(triangleVertices[0].x, triangleVertices[0].y);
                        Vector2 verty = new Vector2(triangleVertices[1].x, triangleVertices[1].y);
                        Vector2 vertz = new Vector2(triangleVertices[2].x, triangleVertices[2].y);

                        TriangleCustomGeometryHandlerStruct triangleCustomHandler = new TriangleCustomGeometryHandlerStruct();
                        triangleCustomHandler.vertex0 = vertx;
                        triangleCustomHandler.vertex1 = verty;
                        triangleCustomHandler.vertex2 = vertz;
                        triangleCustomHandler.transform = chunkTransform;

                        m_triangleCustomHandlersCustom.Add(triangleCustomHandler);
                    }
                }
                else
                {
                    // Without geometry shaders, each piece renders itself, with shadows and light
                    // probes off.
                    MeshRenderer renderer = chunk.AddComponent<MeshRenderer>();
                    renderer.shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.Off;
                    renderer.lightProbeUsage = UnityEngine.Rendering.LightProbeUsage.Off;
                    MeshFilter filter = chunk.AddComponent<MeshFilter>();



					//create the mesh
					Mesh mesh = new Mesh();
					mesh.name = "generatedTriangle";

                    // The vertices are centered, so the mesh pivots on the centroid that
                    // localPosition places.
                    mesh.vertices = triangleVertices;

                    // Keeps the source winding, since subdivision preserves vertex order, so the
                    // piece faces the same way as the original triangle.
                    mesh.triangles = new int[] { 0, 1, 2 };

					//recalculate the lighting model
					mesh.RecalculateNormals();

                    //generate some default UV coords
                    mesh.uv = new Vector2[] { new Vector2(0, 0), new Vector2(1, 0), new Vector2(0, 1) };

					filter.mesh = mesh;

					chunk.GetComponent<Renderer>().sharedMaterial = material;
				}

                if((componentBits & (int)ComponentBits.BIT_BOX_COLLIDER) != 0)
                {
                    // A BoxCollider is added when the library object has none; Z is
                    // forced to 1 so thin pieces still overlap in depth.
                    BoxCollider boxCollider = chunk.GetComponent<BoxCollider>();
                    if (boxCollider == null)
                    {
                        boxCollider = chunk.AddComponent<BoxCollider>();
                    }
                    boxCollider.size = new Vector3(boxCollider.size.x, boxCollider.size.y, 1);
                    // When geometry shaders are available, the size is recomputed from the
                    // triangle. The leftmost and rightmost vertices by x span the width, the third
                    // vertex gives the height, and Z stays at 1.
                    if (GeneratedGeometriesManager.geometryShadersAvailable)
                    {
                        Vector3 cornerX;
                        Vector3 cornerY;
                        Vector3 cornerZ = vertices[2];

                        if (vertices[1].x > vertices[0].x)
                        {
                            cornerX = vertices[0];
                            cornerY = vertices[1];
                        }
                        else
                        {
                            cornerX = vertices[1];
                            cornerY = vertices[0];
                        }

                        // Inserts vertex 2 into the x order. If it is left of both, it becomes
                        // cornerX and the old left corner moves to cornerZ. If it is right of
                        // both, it becomes cornerY and the old right corner moves to cornerZ.
                        // Otherwise it stays cornerZ.
                        if (vertices[2].x < cornerX.x)
                        {
                            cornerZ = cornerX;
                            cornerX = vertices[2];
                        }
                        else if (vertices[2].x > cornerY.x)
                        {
                            cornerZ = cornerY;
                            cornerY = vertices[2];
                        }

                        Vector3 cornerYSubX = cornerY - cornerX;

                        float width = Vector3.Magnitude(cornerYSubX) * 0.5f;
	                    float height = Vector3.Distance(cornerX + Vector3.Normalize(cornerYSubX) * width, cornerZ) * 0.5f;

                        // Both sides are halved. For (-1,0), (1,0), (0,3): width is 2 * 0.5 = 1,
                        // the point one width along the X–Y edge is its midpoint (0,0), height is
                        // 3 * 0.5 = 1.5, and the size is (1, 1.5, 1).
                        boxCollider.size = new Vector3(width, height, 1);
                    }
                }
                if ((componentBits & (int)ComponentBits.BIT_RIGIDBODY) != 0)
				{
					// The same bit made GetTriangleObject pick a template with a rigidbody, so
					// this lookup finds one.
					Rigidbody rigidBody = chunk.GetComponent<Rigidbody>();
					rigidBody.useGravity = false;
					rigidBody.drag = 4;
                    rigidBody.angularDrag = 0.05f;
                    rigidBody.mass = 0.01f;
                    // Motion stays in the XY plane with spin only around Z, matching the Z-only
                    // angular velocity the explosions set.
                    rigidBody.constraints = RigidbodyConstraints.FreezePositionZ | RigidbodyConstraints.FreezeRotationX | RigidbodyConstraints.FreezeRotationY;

					// Indexed like pieces; without the rigidbody bit, the slot stays null.
					rigidbodies[m_numPieces] = rigidBody;
				}
				// Set after parenting, so the centroid is measured in the parent's space.
				chunk.transform.localPosition = triangleCenter;

				pieces[m_numPieces] = chunk;
                // Reconstruct moves the piece back here. The shared index must advance only after
                // all three writes.
                m_originalLocalPosition[m_numPieces] = triangleCenter;
                m_numPieces++;
            }
        }

        /// <summary>
        /// Picks a pooled template from the component bits; a collider without a rigidbody uses the
        /// empty template, and GenerateTriangle adds the BoxCollider it needs.
        /// </summary>
        private GameObject GetTriangleObject(int componentBits)
        {
            bool hasCollider = (componentBits & (int)ComponentBits.BIT_BOX_COLLIDER) != 0;
            bool hasRigid = (componentBits & (int)ComponentBits.BIT_RIGIDBODY) != 0;
            GameObject chunk = null;
            if (hasCollider && hasRigid)
            {
                chunk = CommonObjectsLibrary.main.GetGameObject(CommonObjectsLibrary.ObjectType.GameObjectWithRigidBodyAndBoxCollider);
            }
            else if (hasCollider)
            {
                chunk = CommonObjectsLibrary.main.GetGameObject(CommonObjectsLibrary.ObjectType.GameObjectEmpty);
            }
            else if (hasRigid)
            {
                chunk = CommonObjectsLibrary.main.GetGameObject(CommonObjectsLibrary.ObjectType.GameObjectWithRigidBody);
            }
            else
            {
                chunk = CommonObjectsLibrary.main.GetGameObject(CommonObjectsLibrary.ObjectType.GameObjectEmpty);
            }
            chunk.SetActive(true);
            return chunk;
        }

        public static int numTriangles = 0;

        /// <summary>
        /// Per-piece parameters for the isosceles batch. transform is the live piece transform that
        /// the updater reads each frame.
        /// </summary>
        public struct TriangleGeometryHandlerStruct
        {
            public float triangleWidth;
            public float triangleMainAngle;
            public float rotationOffset;
            public Transform transform;
        }
        
        /// <summary>
        /// Per-piece data for the custom batch: the centered XY vertices plus the piece transform.
        /// </summary>
        public struct TriangleCustomGeometryHandlerStruct
        {
            public Vector2 vertex0;
            public Vector2 vertex1;
            public Vector2 vertex2;
            public Transform transform;
        }
        /// <summary>
        /// Filled in GenerateTriangle and read every frame by the updater on the parent.
        /// </summary>
        public List<TriangleGeometryHandlerStruct> m_triangleIsoscelesHandlers;
        public List<TriangleGeometryHandlerStruct> m_triangleRectangleHandlers;
        public List<TriangleCustomGeometryHandlerStruct> m_triangleCustomHandlersCustom;
	}
}
