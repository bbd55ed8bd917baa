/*
 * Turns one or two outer contours and optional inner contours into a flat mesh, morphing between
 * the A and B contour of each kind by blend. Without inner contours, the outline is triangulated
 * as a fan or a strip. With them, outer and inner points are interleaved and stitched into a
 * closed ring. Setting contours or blend only marks hasToUpdateVertices, and LateUpdate rebuilds
 * once while the renderer is enabled. Per-vertex buffers come from shared array pools, sized by
 * UpdateNumVertices, which the contour setters call.
 */
using UnityEngine;


namespace lemon.flat
{
	public class Shape : LemonObject
	{
		// Attributes
		public static int numInstances = 0;
		public TrianglesMode trianglesMode;

		public Contour outContourA { get; private set; }
		public Contour outContourB { get; private set; }
		public Contour inContourA { get; private set; }
		public Contour inContourB { get; private set; }

		public bool customMaterial = true;

		// Private Attributes
		public Renderer c_renderer;
		enum MaterialType { VertexColorBlended, ObjectColor, Custom }
		Mesh m_mesh;
		MaterialType m_currentMaterialType = MaterialType.Custom;

		int m_numVertices;
		Vector3[] m_shapeVertices;
		Vector3[] m_outBlendedVertices;
		Vector3[] m_inBlendedVertices;
		Color[] m_verticesColor;
		Color[] m_outBlendedColors;
		Color[] m_inBlendedColors;
		Vector2[] m_uvs;
		Vector3[] m_normals;
		public bool useContoursColor;

		int[] m_triangles;
		float m_blendAlpha = 0f;
		public bool hasToUpdateVertices = false;

		public enum TrianglesMode { Fan, Strip }

		public float blend
		{
			get
			{
				return m_blendAlpha;
			}

			set
			{
				// Only a real change marks the mesh dirty, and a flag that is already set stays
				// set.
				hasToUpdateVertices = hasToUpdateVertices || !(m_blendAlpha == value);
				m_blendAlpha = value;
			}
		}


		public static Shape GenerateGameObject()
		{
			// This counts calls, not live shapes; the instance itself is taken from the pool.
			++numInstances;
			Shape shape = InstancePoolManager<Shape>.Get().GetInstance();
			return shape;
		}

		//Methods
		protected override void Awake()
		{
			base.Awake();

			// MeshFilter.mesh gives this object its own mesh copy, so rebuilding it leaves shared
			// assets untouched.
			m_mesh = GetComponent<MeshFilter>().mesh;
			c_renderer = GetComponent<Renderer>();

			m_mesh.Clear();
		}

		public void SetOutContour(Contour contour)
		{
			this.outContourA = contour;
			outContourA.SetShape(this);
			UpdateNumVertices();
		}

		public void SetOutContourB(Contour contour)
		{
			this.outContourB = contour;
			outContourB.SetShape(this);
			UpdateNumVertices();
		}

		public void SetOutContours(Contour contourA, Contour contourB)
		{
			this.outContourA = contourA;
			outContourA.SetShape(this);
			this.outContourB = contourB;
			outContourB.SetShape(this);
			UpdateNumVertices();
		}

		public void SetInContour(Contour contour)
		{
			this.inContourA = contour;
			inContourA.SetShape(this);
			UpdateNumVertices();
		}

		public void SetInContourB(Contour contour)
		{
			this.inContourB = contour;
			inContourB.SetShape(this);
			UpdateNumVertices();
		}

		/// <summary>
		/// Unlike the single setters, this one accepts null and detaches the previous inner
		/// contours before attaching the new ones, so passing nulls removes the hole.
		/// </summary>
		public void SetInContours(Contour contourA, Contour contourB)
		{
			if (inContourA != null)
			{
				inContourA.SetShape (null);
			}
			this.inContourA = contourA;
			if(inContourA != null)
				inContourA.SetShape(this);
			if (inContourB != null)
			{
				inContourB.SetShape (null);
			}
			this.inContourB = contourB;
			if (inContourB != null)
				inContourB.SetShape(this);
			UpdateNumVertices();
		}

		public void UpdateNumVertices()
		{			
			// outContourA must already be set. The count is the largest among the attached
			// contours (12 outer and 8 inner gives 12), so every blend source can be sampled at
			// one size.
			int numVertices = outContourA.numShapeVertices;
			if (outContourB != null)
				numVertices = Mathf.Max(numVertices, outContourB.numShapeVertices);
			if (inContourA != null)
				numVertices = Mathf.Max(numVertices, inContourA.numShapeVertices);
			if (inContourB != null)
				numVertices = Mathf.Max(numVertices, inContourB.numShapeVertices);

			// Arrays are swapped only when the count changes to a positive value. If it drops to
			// zero, the old arrays are kept and UpdateVertices returns early.
			if (numVertices != m_numVertices && numVertices>0)
			{
				TypeArrayPool<Vector3> pool = TypeArrayPool<Vector3>.instance;
				if (m_shapeVertices != null)
					pool.ReturnArray(m_shapeVertices);
				if (m_outBlendedVertices != null)
					pool.ReturnArray(m_outBlendedVertices);
				if (m_inBlendedVertices != null)
					pool.ReturnArray(m_inBlendedVertices);
				
				TypeArrayPool<Color> poolColor = TypeArrayPool<Color>.instance;
				// Colour arrays are allocated alongside the vertex arrays, so the vertex arrays'
				// nullness decides whether the colour arrays are returned.
				if (m_shapeVertices != null)
					poolColor.ReturnArray(m_verticesColor);
				if (m_outBlendedVertices != null)
					poolColor.ReturnArray(m_outBlendedColors);
				if (m_inBlendedVertices != null)
					poolColor.ReturnArray(m_inBlendedColors);


				// The count is doubled because the hole mesh interleaves one outer and one inner
				// vertex per index.
				m_shapeVertices = pool.GetArray(numVertices * 2);
				m_outBlendedVertices = pool.GetArray(numVertices);
				m_inBlendedVertices = pool.GetArray(numVertices);


				m_verticesColor = poolColor.GetArray(numVertices * 2);
				m_outBlendedColors = poolColor.GetArray(numVertices);
				m_inBlendedColors = poolColor.GetArray(numVertices);
			}

			hasToUpdateVertices = hasToUpdateVertices || !(m_numVertices==numVertices);
			m_numVertices = numVertices;
		}

		bool HasHole()
		{
			return inContourA != null || inContourB != null;
		}

		public void UpdateVertices()
		{
			hasToUpdateVertices = false;

			if (m_numVertices == 0)
				return;

			// Into Blended

			Vector3[] firstPolVertices;
			Vector3[] secondPolVertices;
			int numVertices = m_numVertices;
			Color firstPolyColor;
			Color secondPolyColor;
			if (HasHole())
			{
				// At exactly 0 or 1, only one pair of contours is generated, at the larger of that
				// pair's counts, instead of sampling all four at m_numVertices.
				if (blend == 0f)
				{
					numVertices = Mathf.Max (outContourA.numShapeVertices, inContourA.numShapeVertices);
					outContourA.GenerateVertices (numVertices);
					inContourA.GenerateVertices (numVertices);
					firstPolVertices = outContourA.vertices;
					secondPolVertices = inContourA.vertices;
					firstPolyColor = outContourA.color;
					secondPolyColor = inContourA.color;
				} else if (blend == 1f)
				{
					numVertices = Mathf.Max (outContourB.numShapeVertices, inContourB.numShapeVertices);
					outContourB.GenerateVertices (numVertices);
					inContourB.GenerateVertices (numVertices);
					firstPolVertices = outContourB.vertices;
					secondPolVertices = inContourB.vertices;
					firstPolyColor = outContourB.color;
					secondPolyColor = inContourB.color;
				} else
				{
					outContourA.GenerateVertices (m_numVertices);
					outContourB.GenerateVertices (m_numVertices);
					inContourA.GenerateVertices (m_numVertices);
					inContourB.GenerateVertices (m_numVertices);

					Vector3[] outVertA = outContourA.vertices;
					Vector3[] outVertB = outContourB.vertices;
					Vector3[] inVertA = inContourA.vertices;
					Vector3[] inVertB = inContourB.vertices;

					for (int i = 0; i < m_numVertices; ++i)
					{
						// Unclamped, so a blend outside 0..1 extrapolates past either contour.
						m_outBlendedVertices [i] = Vector3.LerpUnclamped (outVertA [i], outVertB [i], m_blendAlpha);
						m_inBlendedVertices [i] = Vector3.LerpUnclamped (inVertA [i], inVertB [i], m_blendAlpha);
					}
					firstPolVertices = m_outBlendedVertices;
					secondPolVertices = m_inBlendedVertices;
					firstPolyColor = Color.Lerp(outContourA.color, outContourB.color, m_blendAlpha);
					secondPolyColor = Color.Lerp(inContourA.color, inContourB.color, m_blendAlpha);
				}

				int index = 0;
				// Even indices hold outer points and odd indices hold inner points, each with its
				// contour's colour.
				for (int i = 0; i < numVertices; ++i)
				{
					m_verticesColor [index] = firstPolyColor;
					m_shapeVertices [index++] = firstPolVertices [i];
					m_verticesColor [index] = secondPolyColor;
					m_shapeVertices [index++] = secondPolVertices [i];
				} 

				int totalVertices = numVertices * 2;

				int[] triangles = new int[totalVertices * 3]; // vertices in pairs;
				int currVertex = 0;
				int currTriangle = 0;

				// Each pass spans two vertex pairs with two triangles. With 3 pairs (6 vertices)
				// the loop gives (0,2,1), (2,3,1), (2,4,3), (4,5,3). The two triangles after it,
				// (5,4,0) and (0,1,5), join the last pair to the first and close the ring.
				for (; currTriangle < (totalVertices - 2) * 3; currTriangle += 6)
				{
					triangles [currTriangle] = currVertex;
					triangles [currTriangle + 1] = currVertex + 2;
					triangles [currTriangle + 2] = currVertex + 1;
					currVertex++;
					triangles [currTriangle + 3] = currVertex + 1;
					triangles [currTriangle + 4] = currVertex + 2;
					triangles [currTriangle + 5] = currVertex;
					currVertex++;
				}
				triangles [currTriangle] = currVertex + 1;
				triangles [currTriangle + 1] = currVertex;
				triangles [currTriangle + 2] = 0;

				currVertex++;

				triangles [currTriangle + 3] = 0;
				triangles [currTriangle + 4] = 1;
				triangles [currTriangle + 5] = currVertex;

				// Clearing the indices first lets the vertex array shrink without old indices
				// pointing past its end.
				m_mesh.triangles = null;
				m_mesh.vertices = m_shapeVertices;
				m_mesh.triangles = triangles;

				if (useContoursColor)
				{
					m_mesh.colors = m_verticesColor;				
					SetMaterial (MaterialType.VertexColorBlended);
				} else
					SetMaterial (MaterialType.ObjectColor);
			}
			else
			{
				if (blend == 0f)
				{
					numVertices = outContourA.numShapeVertices;
					outContourA.GenerateVertices (numVertices);
					firstPolVertices = outContourA.vertices;
					firstPolyColor = outContourA.color;
				} else if (blend == 1f)
				{
					numVertices = outContourB.numShapeVertices;
					outContourB.GenerateVertices (numVertices);
					firstPolVertices = outContourB.vertices;
					firstPolyColor = outContourB.color;
				} else
				{
					outContourA.GenerateVertices (m_numVertices);
					outContourB.GenerateVertices (m_numVertices);

					Vector3[] outVertA = outContourA.vertices;
					Vector3[] outVertB = outContourB.vertices;

					for (int i = 0; i < m_numVertices; ++i)
					{
						m_outBlendedVertices [i] = Vector3.LerpUnclamped (outVertA [i], outVertB [i], m_blendAlpha);
					}
					firstPolVertices = m_outBlendedVertices;
					firstPolyColor = Color.Lerp(outContourA.color, outContourB.color, m_blendAlpha);
				}

				m_mesh.triangles = null;
				m_mesh.vertices = firstPolVertices;
				m_mesh.triangles = GenerateTriangles (trianglesMode, numVertices);

				if (useContoursColor)
				{			
					// Multiplies the inherited colour by the contour colour channel by channel; an
					// alpha of 0.5 times 0.5 gives 0.25.
					firstPolyColor = new Color(color.r*firstPolyColor.r, color.g*firstPolyColor.g, 
											   color.b*firstPolyColor.b, color.a*firstPolyColor.a);
					GetComponent<Renderer> ().GetComponent<Renderer> ().material.color = firstPolyColor ;
					SetMaterial (MaterialType.ObjectColor);
				}
			}

			// This runs after both branches and decides the final material, overriding the choice
			// made inside them.
			if (useContoursColor && HasHole())
			{
				m_mesh.colors = m_verticesColor;
				SetMaterial (MaterialType.VertexColorBlended);
			}
			else
			{
				SetMaterial (MaterialType.ObjectColor);
			}
			// UVs and normals are rebuilt only when the vertex count changes. Every UV is (1,1)
			// and every normal faces -z.
			UpdateUvsAndNormals (m_mesh.vertices.Length);
			m_mesh.uv = m_uvs;
			m_mesh.normals = m_normals;
			m_mesh.RecalculateBounds();

		}

		void UpdateUvsAndNormals(int numVertices)
		{
			if (m_uvs != null && numVertices == m_uvs.Length)
				return;

			m_normals = new Vector3[numVertices];
			m_uvs = new Vector2[numVertices];
			for (int i = 0; i < numVertices; ++i)
			{
				m_uvs [i] = Vector2.one;
				m_normals [i] = Vector3.back;
			}
		}

	
		void SetMaterial(MaterialType material)
		{
			// A custom material is never replaced. m_currentMaterialType starts as Custom, so the
			// first request for either built-in type always swaps the shader.
			if(customMaterial || m_currentMaterialType == material)
				return;
			
			m_currentMaterialType = material;
			switch (material)
			{
				case MaterialType.VertexColorBlended:
					{
						GetComponent<Renderer> ().material.shader = Shader.Find ("lemon/Transparent/VertexColorLit");
						break;
					}
				case MaterialType.ObjectColor:
					{
						GetComponent<Renderer> ().material.shader = Shader.Find ("Diffuse");
						break;
					}
			}
		}

		int[] GenerateTriangles(TrianglesMode trianglesMode, int numVertices)
		{
			// At least three vertices are needed for a triangle. The index buffer is reused when
			// its length already fits, so successive results share one array.
			int numTriangles = numVertices - 2;
			if (m_triangles == null || m_triangles.Length		 != numTriangles * 3)
			{
				m_triangles = new int[numTriangles * 3];
			}
			switch (trianglesMode)
			{
				case TrianglesMode.Fan:
					// Fan from vertex 0: with 5 vertices this gives (0,1,2), (0,2,3), (0,3,4).
					int currPolyVertex = 0;
					for (int i = 0; i < numTriangles * 3; i += 3)
					{
						m_triangles [i] = 0;
						m_triangles [i + 1] = currPolyVertex + 1;
						m_triangles [i + 2] = currPolyVertex + 2;
						++currPolyVertex;
					}
					break;
				case TrianglesMode.Strip:
					// Zigzags inward from both ends: with 5 vertices this gives (0,1,4), then
					// (1,3,4), then (1,2,3).
					int left = 0;
					int right = numVertices - 1;
					bool incEven = true;
					for (int i = 0; i < numTriangles * 3; i += 3)
					{
						if (incEven)
						{
							m_triangles [i] = left;
							m_triangles [i + 1] = left + 1;
							m_triangles [i + 2] = right;
							++left;
						}
						else
						{
							m_triangles [i] = left;
							m_triangles [i + 1] = right - 1;
							m_triangles [i + 2] = right;
							--right;
						}
						incEven = !incEven;
					}
					break;
				default:
					break;
			}
			return m_triangles;
		}		

		void LateUpdate()
		{
			// Rebuilding here folds all changes made during the frame into one mesh update. While
			// the renderer is disabled the flag stays set and the rebuild waits.
			if (hasToUpdateVertices && c_renderer.enabled)
				UpdateVertices ();
		}

		public override void SetColor(Color color)
		{
			base.SetColor(color);
			GetComponent<Renderer>().material.color = color;
		}

		public Action GenerateBlendInterpolation(float start, float end, float time, Ease ease)
		{
			return new InterpolateBlend(this, start, end, time, ease);
		}

		public Action GenerateBlendInterpolation(float end, float time, Ease ease)
		{
			return new InterpolateBlend (this, end, time, ease);
		}

		public Action GenerateSetBlendAction(float alpha)
		{
			return new SetBlendAction (this, alpha);
		}


		// Actions

		public class InterpolateBlend : FloatInterpolation
		{
			public Shape target;
			public bool useCurrentValueAsStart;

			public InterpolateBlend(Shape target, float start, float end, float time, Ease ease) : base(start, end, time, ease)
			{
				this.target = target;
				useCurrentValueAsStart = false;
			}

			/// <summary>
			/// The blend at construction only seeds the base; OnStart reads blend again when the
			/// action actually begins.
			/// </summary>
			public InterpolateBlend(Shape target, float end, float time, Ease ease) : base(target.blend, end, time, ease)
			{
				this.target = target;
				useCurrentValueAsStart = true;
			}

			protected override void OnStart()
			{
				if (useCurrentValueAsStart)
				{
					m_start = target.blend;
				}
				// Applies the start at once so the first frame of the action already shows it.
				target.blend = m_start;
			}

			protected override void OnFinish()
			{
				base.OnFinish();
				// Writing val after the base finishes leaves blend on the interpolation's last
				// value.
				target.blend = val;
			}

			protected override ActionStatus Step()
			{
				ActionStatus ret = base.Step();
				target.blend = val;
				return ret;
			}
		}

		public class SetBlendAction : Action
		{
			public Shape target;
			public float alpha;

			public SetBlendAction(Shape target, float alpha)
			{
				this.target = target;
				this.alpha = alpha;
			}

			protected override ActionStatus Step()
			{
				target.blend = alpha;
				// Applies alpha once and reports Stopped, finishing in a single step.
				return ActionStatus.Stopped;
			}
		}
	}
}
