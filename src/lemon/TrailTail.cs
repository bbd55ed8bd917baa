using UnityEngine;
using System.Collections.Generic;
using lemon.graphic;

namespace lemon
{
	/// <summary>
	/// A ribbon left behind by the object it sits on. While emitting, each update adds the
	/// object's position as the newest point; points older than lifeTime drop off the tail. The
	/// ribbon is a mesh on trailObj, a separate object under trailAnchorParent, so it stays where
	/// it was drawn when the emitter moves. With geometry shaders the points go, as rows, to the
	/// shared geometry of type geometryObject instead. TrailTailManager drives DoUpdate from the
	/// first emission until the trail is disabled or destroyed.
	/// </summary>
	public class TrailTail : LemonObject
	{
		public float lifeTime = 0.5f;
		/// <summary>
		/// Widths from head (first) to tail (last), spread evenly along the trail.
		/// </summary>
		public float[] trailWidths = new float[] { 0.1f };
		/// <summary>
		/// Sideways base used where the points give no direction (a single point).
		/// </summary>
		public Vector3 trailDirection = Vector3.up;
		public Transform trailAnchorParent;
		public bool startOn = true;
		public TrailTailManager.UpdateRate updateRate = TrailTailManager.UpdateRate.Low;
		public bool useGeometryShaders;
		public GeneratedGeometryObject.Type geometryObject = GeneratedGeometryObject.Type.Trails;
		public int colorIndex;
		public float colorProgresionGeometry;

		public GameObject trailObj;
		/// <summary>
		/// The points handed to the geometry shader, newest first, at most MAX_ROWS.
		/// </summary>
		public List<Vector3> m_processedRows = new List<Vector3>(MAX_ROWS);

		private const int MAX_ROWS = 12;

		private List<Vector3> m_points = new List<Vector3>();
		private List<float> m_ages = new List<float>();
		private bool m_emitting;
		private bool m_registered;
		private Mesh m_mesh;
		private Color m_materialColor = Color.white;
		// Hide progress: the fraction of the trail already gone, from the tail (or the head when
		// inverse).
		private float m_hidden;
		private bool m_hideInverse;
		private int m_framesLimit;
		private int m_framesSkip;

		protected override void Awake()
		{
			base.Awake();
			trailObj = new GameObject("Trail " + name);
			m_mesh = new Mesh();
			trailObj.AddComponent<MeshFilter>().mesh = m_mesh;
			MeshRenderer meshRenderer = trailObj.AddComponent<MeshRenderer>();
			meshRenderer.material = new Material(ShaderUtils.transparentDiffuse);
		}

		void Start()
		{
			if (startOn)
				StartEmitting();
		}

		void OnEnable()
		{
			if (m_emitting || m_points.Count > 0)
				Register();
		}

		void OnDisable()
		{
			Unregister();
		}

		void OnDestroy()
		{
			Unregister();
			if (trailObj != null)
				Destroy(trailObj);
		}

		//--------------------------------------------------------------//

		public bool IsOn()
		{
			return m_emitting;
		}

		public void StartEmitting()
		{
			m_emitting = true;
			m_hidden = 0f;
			Register();
		}

		/// <summary>
		/// The points already drawn stay and fade out with their lifetime.
		/// </summary>
		public void StopEmitting()
		{
			m_emitting = false;
		}

		public void ClearTrail()
		{
			m_points.Clear();
			m_ages.Clear();
			m_processedRows.Clear();
			UpdateMesh();
		}

		/// <summary>
		/// Draws only the newest frames points, leaving out the skip newest ones.
		/// </summary>
		public void RendererPreviousFrames(int frames, int skip)
		{
			m_framesLimit = frames;
			m_framesSkip = skip;
		}

		public void SetMaterialColor(Color color)
		{
			m_materialColor = color;
			Renderer r = trailObj.GetComponent<Renderer>();
			r.material.color = color;
		}

		public override Material GetMaterial()
		{
			return trailObj.GetComponent<Renderer>().material;
		}

		public override void SetMaterial(Material material)
		{
			trailObj.GetComponent<Renderer>().material = material;
			m_materialColor = material.color;
		}

		public override void SetSharedMaterial(Material material)
		{
			trailObj.GetComponent<Renderer>().sharedMaterial = material;
			m_materialColor = material.color;
		}

		public override void ActivateRenderer(bool active)
		{
			base.ActivateRenderer(active);
			trailObj.GetComponent<Renderer>().enabled = active && !DrawnByGeometry();
		}

		//--------------------------------------------------------------//

		/// <summary>
		/// Adds the current position when emitting, ages the points by dt and drops those past
		/// lifeTime. A light update skips rebuilding the mesh.
		/// </summary>
		public void DoUpdate(float dt, bool useLightUpdates)
		{
			if (trailObj.transform.parent != trailAnchorParent)
				trailObj.transform.parent = trailAnchorParent;
			trailObj.transform.localPosition = Vector3.zero;
			trailObj.transform.localRotation = Quaternion.identity;
			trailObj.transform.localScale = Vector3.one;

			for (int i = 0; i < m_ages.Count; ++i)
				m_ages[i] += dt;

			if (m_emitting)
			{
				Vector3 p = ToAnchor(transform.position);
				int last = m_points.Count - 1;
				// Standing still refreshes the head instead of piling up points.
				if (last >= 0 && (m_points[last] - p).sqrMagnitude < 1e-8f)
					m_ages[last] = 0f;
				else
				{
					m_points.Add(p);
					m_ages.Add(0f);
				}
			}

			int expired = 0;
			while (expired < m_ages.Count && m_ages[expired] > lifeTime)
				++expired;
			if (expired > 0)
			{
				m_points.RemoveRange(0, expired);
				m_ages.RemoveRange(0, expired);
			}

			ProcessRows();
			if (!useLightUpdates)
				UpdateMesh();
		}

		/// <summary>
		/// Hands the rows to the shared geometry, picking the layout its type draws.
		/// </summary>
		public void ObtainMeshPoints()
		{
			if (!DrawnByGeometry() || m_processedRows.Count < 2 || !gameObject.activeInHierarchy)
				return;
			GeneratedGeometriesManager manager = GeneratedGeometriesManager.Get();
			if (manager == null || manager.generatedGeometryObjects == null || manager.generatedGeometryObjects[(int)geometryObject] == null)
				return;
			GeometryMeshData data = manager.GetMeshData(geometryObject);
			switch (geometryObject)
			{
				case GeneratedGeometryObject.Type.SeekingMinesTrails:
					data.AddTrailSeekingMine(m_processedRows, colorProgresionGeometry);
					break;
				case GeneratedGeometryObject.Type.GeneralSmallTrails:
					data.AddTrailSmallGeneral(m_processedRows, colorIndex);
					break;
				case GeneratedGeometryObject.Type.MiniArrowTrail:
					data.AddTrailArrow(m_processedRows);
					break;
				// Drawn as triangles: three points per trail.
				case GeneratedGeometryObject.Type.MissileTrails:
				case GeneratedGeometryObject.Type.MissileRedTrails:
				case GeneratedGeometryObject.Type.EnforcerTrails:
				case GeneratedGeometryObject.Type.MegaMissileTrails:
				case GeneratedGeometryObject.Type.MiniMeteorsTrail:
					data.AddTrail15(m_processedRows);
					break;
				default:
					data.AddTrail5(m_processedRows);
					break;
			}
		}

		//--------------------------------------------------------------//

		public Action ShowTrailTail()
		{
			return new ShowAction(this);
		}

		/// <summary>
		/// Stops emitting and eats the trail from its tail to its head over time, then clears it.
		/// </summary>
		public Action GenerateHideTrailTail(float time)
		{
			return new HideAction(this, time, false);
		}

		/// <summary>
		/// Like GenerateHideTrailTail, eating the trail from its head to its tail.
		/// </summary>
		public Action GenerateInverseHideTrailTail(float time)
		{
			return new HideAction(this, time, true);
		}

		/// <summary>
		/// The hide actions leave the trail reusable, so one instance can be kept and run again.
		/// </summary>
		public Action GenerateHideTrailTailToBeReused(float time)
		{
			return GenerateHideTrailTail(time);
		}

		public Action GenerateInverseHideTrailTailToBeReused(float time)
		{
			return GenerateInverseHideTrailTail(time);
		}

		/// <summary>
		/// Cuts the trail at the point nearest splitPoint, or at expectedProgress (0 tail, 1 head)
		/// when that is not negative. This trail keeps the head part; the tail part goes to a new
		/// non-emitting trail, which is returned. Returns null when there is nothing to cut off.
		/// </summary>
		public TrailTail Split(Vector3 splitPoint, float expectedProgress)
		{
			int count = m_points.Count;
			if (count < 3)
				return null;
			int index;
			if (expectedProgress >= 0f)
			{
				index = Mathf.RoundToInt(Mathf.Clamp01(expectedProgress) * (count - 1));
			}
			else
			{
				Vector3 local = ToAnchor(splitPoint);
				index = 0;
				float best = float.PositiveInfinity;
				for (int i = 0; i < count; ++i)
				{
					float d = (m_points[i] - local).sqrMagnitude;
					if (d < best)
					{
						best = d;
						index = i;
					}
				}
			}
			if (index <= 0 || index >= count - 1)
				return null;

			TrailTail other = new GameObject(name + " split").AddComponent<TrailTail>();
			other.startOn = false;
			other.lifeTime = lifeTime;
			other.trailWidths = trailWidths;
			other.trailDirection = trailDirection;
			other.trailAnchorParent = trailAnchorParent;
			other.updateRate = updateRate;
			other.useGeometryShaders = useGeometryShaders;
			other.geometryObject = geometryObject;
			other.colorIndex = colorIndex;
			other.colorProgresionGeometry = colorProgresionGeometry;
			other.SetSharedMaterial(trailObj.GetComponent<Renderer>().sharedMaterial);
			other.SetMaterialColor(m_materialColor);
			other.transform.position = FromAnchor(m_points[index]);
			other.m_points.AddRange(m_points.GetRange(0, index + 1));
			other.m_ages.AddRange(m_ages.GetRange(0, index + 1));
			m_points.RemoveRange(0, index);
			m_ages.RemoveRange(0, index);
			other.Register();
			other.DoUpdate(0f, false);
			DoUpdate(0f, false);
			return other;
		}

		/// <summary>
		/// Disposes of a trail made by Split; null is ignored.
		/// </summary>
		public void RecycleTrailTail(TrailTail other)
		{
			if (other != null && other != this)
				Destroy(other.gameObject);
		}

		//--------------------------------------------------------------//

		private bool DrawnByGeometry()
		{
			return useGeometryShaders && GeneratedGeometriesManager.geometryShadersAvailable && geometryObject != GeneratedGeometryObject.Type.Count;
		}

		private void Register()
		{
			if (m_registered || TrailTailManager.Get() == null)
				return;
			TrailTailManager.Get().TrailEnabled(this, updateRate);
			m_registered = true;
		}

		private void Unregister()
		{
			if (!m_registered)
				return;
			if (TrailTailManager.Get() != null)
				TrailTailManager.Get().TrailDisabled(this, updateRate);
			m_registered = false;
		}

		private Vector3 ToAnchor(Vector3 world)
		{
			return trailAnchorParent != null ? trailAnchorParent.InverseTransformPoint(world) : world;
		}

		private Vector3 FromAnchor(Vector3 local)
		{
			return trailAnchorParent != null ? trailAnchorParent.TransformPoint(local) : local;
		}

		/// <summary>
		/// Index range [first, end) of the points still shown after the hide progress and the
		/// previous-frames limit.
		/// </summary>
		private void VisibleRange(out int first, out int end)
		{
			int count = m_points.Count;
			end = count;
			first = 0;
			if (m_framesLimit > 0)
			{
				end = Mathf.Max(0, count - m_framesSkip);
				first = Mathf.Max(0, end - m_framesLimit);
			}
			int cut = Mathf.RoundToInt(m_hidden * (end - first));
			if (m_hideInverse)
				end -= cut;
			else
				first += cut;
		}

		private void ProcessRows()
		{
			m_processedRows.Clear();
			int first, end;
			VisibleRange(out first, out end);
			int n = end - first;
			if (n <= 0)
				return;
			int rows = Mathf.Min(n, MAX_ROWS);
			for (int r = 0; r < rows; ++r)
			{
				// Newest first, spread evenly over the visible points.
				int i = end - 1 - (rows == 1 ? 0 : Mathf.RoundToInt((float)r * (n - 1) / (rows - 1)));
				m_processedRows.Add(FromAnchor(m_points[i]));
			}
		}

		private float WidthAt(float t)
		{
			if (trailWidths == null || trailWidths.Length == 0)
				return 0f;
			if (trailWidths.Length == 1)
				return trailWidths[0];
			float f = Mathf.Clamp01(t) * (trailWidths.Length - 1);
			int i = Mathf.Min((int)f, trailWidths.Length - 2);
			return Mathf.Lerp(trailWidths[i], trailWidths[i + 1], f - i);
		}

		private void UpdateMesh()
		{
			Renderer r = trailObj.GetComponent<Renderer>();
			r.enabled = activateRenderers && !DrawnByGeometry();
			m_mesh.Clear();
			int first, end;
			VisibleRange(out first, out end);
			int n = end - first;
			if (n < 2 || DrawnByGeometry())
				return;

			int numVertices = n * 2;
			Vector3[] vertices;
			Vector3[] normals;
			Vector2[] uvs;
			Color[] colors;
			int[] triangles;
			if (TrailTailManager.Get() != null)
			{
				TrailTailManager.Get().RequestTemporaryArraysOfSize(numVertices, out vertices, out normals, out uvs, out colors, out triangles);
			}
			else
			{
				vertices = new Vector3[numVertices];
				normals = new Vector3[numVertices];
				uvs = new Vector2[numVertices];
				colors = new Color[numVertices];
				triangles = new int[6 * (n - 1)];
			}

			for (int k = 0; k < n; ++k)
			{
				int i = first + k;
				Vector3 dir = i + 1 < m_points.Count ? m_points[i + 1] - m_points[i] : (i > 0 ? m_points[i] - m_points[i - 1] : Vector3.zero);
				Vector3 side = dir.sqrMagnitude > 1e-10f ? Vector3.Cross(dir.normalized, Vector3.forward) : trailDirection.normalized;
				// t runs from 0 at the head to 1 at the end of the lifetime.
				float t = lifeTime > 0f ? m_ages[i] / lifeTime : 0f;
				Vector3 half = side * (WidthAt(t) * 0.5f);
				vertices[k * 2] = m_points[i] - half;
				vertices[k * 2 + 1] = m_points[i] + half;
				normals[k * 2] = normals[k * 2 + 1] = Vector3.back;
				float v = (float)k / (n - 1);
				uvs[k * 2] = new Vector2(v, 0f);
				uvs[k * 2 + 1] = new Vector2(v, 1f);
				Color c = new Color(m_materialColor.r, m_materialColor.g, m_materialColor.b, m_materialColor.a * (1f - Mathf.Clamp01(t)));
				colors[k * 2] = colors[k * 2 + 1] = c;
				if (k < n - 1)
				{
					int tri = k * 6;
					int a = k * 2;
					triangles[tri] = a;
					triangles[tri + 1] = a + 2;
					triangles[tri + 2] = a + 1;
					triangles[tri + 3] = a + 1;
					triangles[tri + 4] = a + 2;
					triangles[tri + 5] = a + 3;
				}
			}
			m_mesh.vertices = vertices;
			m_mesh.normals = normals;
			m_mesh.uv = uvs;
			m_mesh.colors = colors;
			m_mesh.triangles = triangles;
		}

		//--------------------------------------------------------------//

		private class ShowAction : Action
		{
			private TrailTail m_trail;

			public ShowAction(TrailTail trail)
			{
				m_trail = trail;
			}

			protected override ActionStatus Step()
			{
				m_trail.StartEmitting();
				m_trail.UpdateMesh();
				return ActionStatus.Stopped;
			}
		}

		private class HideAction : Action
		{
			private TrailTail m_trail;
			private float m_time;
			private bool m_inverse;

			public HideAction(TrailTail trail, float time, bool inverse)
			{
				m_trail = trail;
				m_time = time;
				m_inverse = inverse;
			}

			protected override void OnStart()
			{
				m_trail.StopEmitting();
				m_trail.m_hideInverse = m_inverse;
				m_trail.m_hidden = 0f;
			}

			protected override ActionStatus Step()
			{
				float progress = m_time > 0f ? Mathf.Clamp01(GetActiveTime() / m_time) : 1f;
				m_trail.m_hidden = progress;
				m_trail.ProcessRows();
				m_trail.UpdateMesh();
				if (progress < 1f)
					return ActionStatus.Started;
				m_trail.ClearTrail();
				m_trail.m_hidden = 0f;
				return ActionStatus.Stopped;
			}
		}
	}
}
