/*
 * Splits a target mesh into pieces along the cells of a 2D Voronoi diagram. It first finds the
 * mesh outline, made of edges used by a single triangle. It then scatters random seeds over the
 * enlarged xy bounds and assigns every mesh vertex to its nearest site. For each site it collects
 * that site's vertices, the cell corners inside the outline and the outline crossings with cell
 * edges, then fans them into a mesh under a new parent. The alternative Init clones an existing
 * splitter's pieces. m_numPieces is the shared write index into pieces, rigidbodies and
 * m_originalLocalPosition. In componentBits, bit 4 adds a BoxCollider and bit 2 adds a Rigidbody.
 */
using csDelaunay;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Rendering;
using Random = UnityEngine.Random;

namespace lemon {
    public class VoronoiSplitter : MeshSplitter {
        /// <summary>
        /// Moves a point along the axis so its projection follows the easing curve, leaving the
        /// perpendicular part unchanged. With the right axis and an easing that maps 0.5 to 0.25,
        /// (0.5, 0.7) becomes (0.25, 0.7).
        /// </summary>
        public class PointsComposition {
            private Vector2 m_axis;
            private Ease m_easing;
            public PointsComposition(Vector2 axis, Ease easing) {
                m_axis = axis;
                m_easing = easing;
            }

            public Vector2 RemapPoint(Vector2 point) {
                float x = Vector2.Dot(point, m_axis);
                float newX = Easings.InterpolateEase(m_easing, x);
                return (point + (m_axis * (newX - x)));
            }

            public static PointsComposition linear = new PointsComposition(Vector3.right, Ease.Linear);
        }

        public VoronoiSplitter() : base() { }

        /// <summary>
        /// Passing a null shared material makes each piece use the target renderer's own material
        /// instead.
        /// </summary>
        public void Init(GameObject target, int maxNumPieces, int relaxationIterations, PointsComposition pointsComposition, int componentBits) {
            Init(target, maxNumPieces, relaxationIterations, pointsComposition, null, componentBits);
        }

        public void Init(GameObject target, int maxNumPieces, int relaxationIterations, PointsComposition pointsComposition, Material sharedMaterial, int componentBits) {
			useGeometryShaders = false;
            useSharedMaterial = sharedMaterial != null;
            m_reconstruct = new DelegateAction(Reconstruct);
            m_componentBits = componentBits;
            parent = new GameObject("Voronoi Splitter Parent");
			// Pieces are later placed at mesh-space positions in this parent's local space, so the
			// parent takes on the target's transform.
			parent.transform.Copy(target.transform);

			// Get the original mesh from target, to get some original triangles to split
			Mesh originalMesh = target.GetComponent<MeshFilter>().mesh;
			
			// Validate this mesh is of the right topology
			if (originalMesh.GetTopology(0) != MeshTopology.Triangles)
				Debug.LogError("Mesh should be composed by triangles");
			// Both checks only log an error; generation still continues afterwards.
			if (m_numPieces > 0)
				Debug.LogError("Mesh is already generated");
			
			// First build the original mesh adyacency map
			int[] triangles = originalMesh.triangles;
			Vector3[] vertices = originalMesh.vertices;
            int numVertices = vertices.Length;
            // Edges are compared regardless of direction, so an interior edge shared by two
            // triangles is added once and removed once. For the quad (0,1,2),(0,2,3), the edge 0-2
            // cancels out and the four outline edges remain.
            HashSet<BoundarySegment> edgeMap = new HashSet<BoundarySegment>(); // edges belonging to a single triangle
            for (int i = 0; i < triangles.Length; i += 3) {
                // The repeated 0 closes the loop, giving the pairs (0,1), (1,2) and (2,0).
                int[] indexOrders = new int[] { 0, 1, 2, 0 };
                for (int k = 0; k < 3; k++) {
                    int index0 = i + indexOrders[k];
                    int index1 = i + indexOrders[k + 1];
                    // Omit really short edges
                    if ((vertices[triangles[index0]] - vertices[triangles[index1]]).sqrMagnitude < 0.0001f) continue;
                    BoundarySegment boundarySegment = new BoundarySegment(triangles[index0], triangles[index1], numVertices);
                    // If boundary contains the other side, remove it, otherwise add it
                    if (edgeMap.Contains(boundarySegment)) edgeMap.Remove(boundarySegment);
                    else edgeMap.Add(boundarySegment);
                }
            }
            // Create a LineSegment chain from the edgeMap
            LineSegment[] boundaries = new LineSegment[edgeMap.Count];
            // HashSet order is arbitrary, but every later use treats the segments independently,
            // so the order does not matter.
            int boundaryCounter = 0;
            foreach (BoundarySegment bs in edgeMap) {
                boundaries[boundaryCounter] = new LineSegment(vertices[bs.v0], vertices[bs.v1]);
                boundaryCounter++;
            }

			// Register this object in the right arrays
            pieces = new GameObject[maxNumPieces];
            rigidbodies = new Rigidbody[maxNumPieces];
			m_originalLocalPosition = new Vector3[maxNumPieces];

            // Cache material
			Material material = target.GetComponent<Renderer>().material;

            // Get the 2D boundaries of the original mesh
            Vector3 center = originalMesh.bounds.center;
            // The 10% margin lets seeds fall slightly beyond the mesh edges.
            Vector3 extents = originalMesh.bounds.extents * 1.1f;

            // make a list with uniform random points
            List<Vector2> points = new List<Vector2>(maxNumPieces);
            for (int i = 0; i < maxNumPieces; ++i) {
                // Picks a point in the unit square. The lines below map 0..1 onto center±extents:
                // with center.x 0 and extents.x 2.2, a value of 0.75 gives 1.1.
                Vector2 randomPoint = new Vector3(Random.value, Random.value);
                randomPoint = pointsComposition.RemapPoint(randomPoint);
                points.Add(new Vector2(
                    center.x + (randomPoint.x - 0.5f) * 2 * extents.x,
                    center.y + (randomPoint.y - 0.5f) * 2 * extents.y
                ));
            }

            // The clipping rectangle is centred on the origin rather than on the mesh center, so
            // it is widened to still contain off-centre seeds. With center.x 3 and extents.x 2, it
            // becomes 8, which spans -8..8 and covers the seed range 1..5.
            extents.Scale(new Vector3(1 + Mathf.Abs(center.x), 1 + Mathf.Abs(center.y)));
            Rectf bounds = new Rectf(-extents.x, -extents.y, extents.x * 2, extents.y * 2);
            // Sites are read back from the diagram's own location index, so later steps use its
            // site positions and SiteIndex values.
            Voronoi voronoi = new Voronoi(points, bounds, relaxationIterations);
            Dictionary<Vector2, Site> allSites = voronoi.SitesIndexedByLocation;
            // Group vertices by their corresponding site
            List<int>[] trianglesBySite = new List<int>[maxNumPieces];
            for (int j = 0; j < maxNumPieces; ++j)
                trianglesBySite[j] = new List<int>();
            for (int i = 0; i < numVertices; ++i) {
                Vector3 v = vertices[i];
                Vector2 v2 = new Vector2(v.x, v.y);
                // Get the closest site
                int minSiteIndex = -1;
                float minSqrDistance = float.PositiveInfinity;
                // A brute-force nearest-site search in xy only; vertex z is ignored. Its cost
                // grows with vertices times sites.
                foreach (KeyValuePair<Vector2, Site> siteKeyValue in allSites) {
                    float sqrDistance = (v2 - siteKeyValue.Key).sqrMagnitude;
                    if (sqrDistance < minSqrDistance) {
                        minSiteIndex = siteKeyValue.Value.SiteIndex;
                        minSqrDistance = sqrDistance;
                    }
                }
                // This stays -1 only when no site gave a finite distance, for example with an
                // empty diagram. Returning here leaves the arrays allocated but no pieces created.
                if (minSiteIndex == -1) {
                    Debug.LogError("The shape is probably too small, and it doesn't work, for reasons");
                    return;
                }
                trianglesBySite[minSiteIndex].Add(i);
            }

            // For each site, make a mesh
            // First generate the vertices of the polygon (or ear of the polygon)
            List<Vector3> polyVertices = new List<Vector3>();
            foreach (KeyValuePair<Vector2, Site> siteKeyValue in allSites) {
                Site site = siteKeyValue.Value;
                int siteIndex = site.SiteIndex;
                polyVertices.Clear();
                // Add points from the original mesh
                List<int> siteTriangles = trianglesBySite[siteIndex];
                for (int i = 0; i < siteTriangles.Count; ++i) {
                    polyVertices.Add(vertices[siteTriangles[i]]);
                }
                // Add points from corner intersection between the originals and the voronoites
                List<Vector2> polyVertices2 = site.Region(bounds);
                for (int i = 0; i < polyVertices2.Count; ++i) {
                    // The Vector2 converts to a Vector3 with z 0 for the test.
                    if (IsPointInsideOfBoundaries(polyVertices2[i], boundaries))
                    polyVertices.Add(polyVertices2[i]);
                }
                // Add points from ear intersection
                for (int i = 0; i < boundaries.Length; ++i) {
                    LineSegment originalEar = boundaries[i];
                    Vector2 start1 = originalEar.p0;
                    Vector2 end1 = originalEar.p1;
                    List<Edge> edges = site.Edges;
                    for (int j = 0; j < edges.Count; ++j) {
                        Edge voronoiEdge = edges[j];
                        // Discard our fake edges
                        if (voronoiEdge.ClippedEnds == null) continue;
                        Vector2 start2 = voronoiEdge.ClippedEnds[LR.LEFT];
                        Vector2 end2 = voronoiEdge.ClippedEnds[LR.RIGHT];
                        Vector2 intersection;
                        if (MathUtils.LineIntersection(start1, end1, start2, end2, out intersection)) {
                            polyVertices.Add(new Vector3(intersection.x, intersection.y, 0));
                        }
                    }
                }
                // Finally create the game object with mesh, collider and those things
                if (sharedMaterial != null)
                    GeneratePiece(polyVertices, sharedMaterial, true, componentBits, originalMesh.bounds.extents);
                else
                    GeneratePiece(polyVertices, material, false, componentBits, originalMesh.bounds.extents);
            }
        }

        /// <summary>
        /// Rebuilds the layout of an already initialised reference splitter on a new parent copied
        /// from target. It reuses each reference piece's mesh and original local position, so the
        /// target mesh is never read. The reference must hold m_numPieces filled entries in pieces
        /// and m_originalLocalPosition.
        /// </summary>
        public void Init(GameObject target, VoronoiSplitter reference, Material sharedMaterial, int componentBits) {
			useGeometryShaders = false;
            useSharedMaterial = sharedMaterial != null;
            m_reconstruct = new DelegateAction(Reconstruct);
            m_componentBits = componentBits;
            parent = new GameObject("Voronoi Splitter Parent");
			parent.transform.Copy(target.transform);

			// Keep numPieces from the reference
			m_numPieces = reference.m_numPieces;

			// Register this object in the right arrays
            pieces = new GameObject[m_numPieces];
            rigidbodies = new Rigidbody[m_numPieces];
			m_originalLocalPosition = new Vector3[m_numPieces];

            // Get the material from the target
            Material material = target.GetComponent<Renderer>().material;
            
			// Create the pieces, assigning the mesh recorded in the reference
			for (int p = 0; p < m_numPieces; ++p) {
            	// Generate a gameobject for each piece
            	GameObject piece = new GameObject("voronoiPiece " + p);
            	var meshRenderer = piece.AddComponent<MeshRenderer>();
                // Pieces neither cast shadows nor use light probes.
                meshRenderer.shadowCastingMode = ShadowCastingMode.Off; meshRenderer.lightProbeUsage = LightProbeUsage.Off;
            	var meshFilter = piece.AddComponent<MeshFilter>();

            	// Assign mesh
            	meshFilter.mesh = reference.pieces[p].GetComponent<MeshFilter>().mesh;

            	// Assign material
                if (sharedMaterial != null)
                    meshRenderer.sharedMaterial = sharedMaterial;
                else
                    meshRenderer.material = material;

                // If need to have a collider, add it
                if ((componentBits & 4) != 0) {
                    var collider = piece.AddComponent<BoxCollider>();
                    // Keeps the collider's fitted x and y size and forces a depth of 1.
                    collider.size = new Vector3(collider.size.x, collider.size.y, 1);
                }

                // If need to have a rigidbody, add it
                if ((componentBits & 2) != 0) {
                    var rb = piece.AddComponent<Rigidbody>();
                    // Useful values
                    rb.useGravity = false;
                    rb.drag = 4f;
                    rb.angularDrag = 0.05f;
                    rb.mass = 0.01f;
                    // Keeps each piece moving in the xy plane and rotating only around z.
                    rb.constraints = RigidbodyConstraints.FreezePositionZ | RigidbodyConstraints.FreezeRotationX | RigidbodyConstraints.FreezeRotationY;
                    rigidbodies[p] = rb;
                }

                // Using the reference's positions makes the clone assemble into the same overall
                // shape.
                m_originalLocalPosition[p] = reference.m_originalLocalPosition[p];

                // Add it as a piece in the parent
                piece.transform.parent = parent.transform;
                piece.transform.ResetLocal();
                piece.transform.localPosition = m_originalLocalPosition[p];

                pieces[p] = piece;
			}
        }

        /// <summary>
        /// Treats a point as inside when it lies on the same side of the line through every outline
        /// segment, or exactly on any of those lines. For a convex outline with consistently wound
        /// segments, its centre is on one side of all of them and passes. At least one segment is
        /// required.
        /// </summary>
        private bool IsPointInsideOfBoundaries(Vector3 point, LineSegment[] boundaries) {
            LineSegment boundary = boundaries[0];
            float origSign = MathUtils.IsPointLeftOfLine(point, boundary.p0, boundary.p1);
            if (origSign == 0) return true;
            for (int i = 1; i < boundaries.Length; ++i) {
                boundary = boundaries[i];
                float sign = MathUtils.IsPointLeftOfLine(point, boundary.p0, boundary.p1);
                if (sign == 0) return true;
                if ((origSign < 0) != (sign < 0)) return false;
            }
            return true;
        }

        /// <summary>
        /// Builds one piece from an unordered point set. Fewer than 3 points create nothing and
        /// leave m_numPieces unchanged. Otherwise the points are centred on their average, sorted
        /// by angle and joined as a triangle fan from the first point. The piece is placed at that
        /// average and fills the next slot of all three arrays.
        /// </summary>
        public void GeneratePiece(List<Vector3> vertices, Material material, bool sharedMaterial, int componentBits, Vector3 extents) {
            int numVertices = vertices.Count;
            if (numVertices < 3) {
                return;
            }
            // Center the vertices around their average
            Vector3 center = Vector3.zero;
            for (int i = 0; i < numVertices; ++i) {
                center += vertices[i];
            }
            // The average becomes the piece's local position, so centring the vertices on it keeps
            // their parent-space positions unchanged.
            center /= numVertices;
            for (int i = 0; i < numVertices; ++i) {
                vertices[i] -= center;
            }
            // Sort vertices for correct mesh generation
            vertices.Sort(CompareVertices);
            // Build the Mesh
            int trisCount = vertices.Count - 2;
            Vector3[] vertArray = new Vector3[numVertices];
            Vector2[] uvArray = new Vector2[numVertices];
            int[] triangles = new int[trisCount * 3];
            for (int v = 0; v < numVertices; ++v) {
                vertArray[v] = vertices[v];
            }
            // Generate the UV coordinates
            for (int v = 0; v < numVertices; ++v) {
                // Adding center back recovers the mesh-space position. Dividing by the extents
                // then maps -extents..+extents onto 0..1: x = extents.x gives u = 1, and x =
                // -extents.x gives u = 0.
                uvArray[v] = new Vector2((vertices[v].x + center.x) / extents.x + 1, (vertices[v].y + center.y) / extents.y + 1) * 0.5f;
            }
            // With 5 points this writes the triangles (0,1,2), (0,2,3) and (0,3,4).
            for (int v = 1; v < numVertices - 1; ++v) {
                int idx = (v - 1) * 3;
                triangles[idx] = 0; triangles[idx + 1] = v; triangles[idx + 2] = v + 1;
            }
            GameObject piece = new GameObject("voronoiPiece " + m_numPieces);
            var meshRenderer = piece.AddComponent<MeshRenderer>();
            meshRenderer.shadowCastingMode = ShadowCastingMode.Off; meshRenderer.lightProbeUsage = LightProbeUsage.Off;
            var meshFilter = piece.AddComponent<MeshFilter>();
            Mesh mesh = new Mesh();
            mesh.name = "generatedPiece";
            mesh.vertices = vertArray;
            mesh.triangles = triangles;
            mesh.uv = uvArray;
            mesh.RecalculateNormals();
            meshFilter.mesh = mesh;
            if (sharedMaterial)
                meshRenderer.sharedMaterial = material;
            else
                meshRenderer.material = material;
            // If need to have a collider, add it
            if ((componentBits & 4) != 0) {
                var collider = piece.AddComponent<BoxCollider>();
                collider.size = new Vector3(collider.size.x, collider.size.y, 1);
            }
            // If need to have a rigidbody, add it
            if ((componentBits & 2) != 0) {
                var rb = piece.AddComponent<Rigidbody>();
                // Useful values
                rb.useGravity = false;
                rb.drag = 4f;
                rb.angularDrag = 0.05f;
                rb.mass = 0.01f;
                rb.constraints = RigidbodyConstraints.FreezePositionZ | RigidbodyConstraints.FreezeRotationX | RigidbodyConstraints.FreezeRotationY;
                // The slot stays null when bit 2 is clear.
                rigidbodies[m_numPieces] = rb;
            }

            // Add it as a piece in the parent
            piece.transform.parent = parent.transform;
            piece.transform.ResetLocal();
            piece.transform.localPosition = center;

            pieces[m_numPieces] = piece;
            m_originalLocalPosition[m_numPieces] = center;
            // Incremented last so that every write above uses the same slot index.
            ++m_numPieces;
        }

        /// <summary>
        /// Atan2 returns values from -π to π, so the descending order starts just above the
        /// negative x axis and sweeps through positive y first.
        /// </summary>
        private int CompareVertices(Vector3 a, Vector3 b) {
            // Orders the centred vertices clockwise by their angle around the centroid, so the
            // fan from vertex 0 winds every triangle the same way.
            return Mathf.Atan2(b.y, b.x).CompareTo(Mathf.Atan2(a.y, a.x));
        }

        /// <summary>
        /// Serves as an undirected edge key. The hash is smaller index times numVertices plus the
        /// larger one, so with numVertices 10, both (3,7) and (7,3) hash to 37. Equals compares
        /// only the hash, and v0 and v1 keep the direction of the triangle that first added the
        /// edge.
        /// </summary>
        private class BoundarySegment {
            public int v0;
            public int v1;
            public int hash;
            public BoundarySegment(int v0, int v1, int numVertices) {
                this.v0 = v0; this.v1 = v1;
                hash = v0 * numVertices + v1;
                if (v0 > v1) hash = v1 * numVertices + v0;
            }

            public override int GetHashCode() {
                return hash;
            }

            public override bool Equals(object obj) {
                if (obj is BoundarySegment) {
                    return hash == (obj as BoundarySegment).hash;
                } else {
                    return false;
                }
            }
        }
    }
}
