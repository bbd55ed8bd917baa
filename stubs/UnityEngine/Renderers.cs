// Stand-in for Unity's Renderer, MeshRenderer and MeshFilter: keep materials, meshes and flags; draw nothing.
using UnityEngine.Rendering;

namespace UnityEngine
{
	public class Renderer : Component
	{
		Material[] m_shared = new Material[0];
		Material[] m_instances;

		public bool enabled = true;
		public int sortingOrder;
		public ShadowCastingMode shadowCastingMode = ShadowCastingMode.On;
		public LightProbeUsage lightProbeUsage = LightProbeUsage.BlendProbes;

		public Material sharedMaterial
		{
			get { return m_shared.Length > 0 ? m_shared[0] : null; }
			set { if (m_shared.Length == 0) m_shared = new Material[1]; else m_shared = (Material[])m_shared.Clone(); m_shared[0] = value; m_instances = null; }
		}
		public Material[] sharedMaterials
		{
			get { return (Material[])m_shared.Clone(); }
			set { m_shared = value == null ? new Material[0] : (Material[])value.Clone(); m_instances = null; }
		}

		// Like Unity, the first access of material(s) replaces the shared materials with copies owned by this renderer.
		public Material[] materials
		{
			get
			{
				if (m_shared.Length == 0) m_shared = new[] { new Material((Shader)null) { name = "Default-Material" } };
				if (m_instances == null || m_instances.Length != m_shared.Length) m_instances = new Material[m_shared.Length];
				for (int i = 0; i < m_shared.Length; i++)
				{
					Material m = m_shared[i];
					if (m != null && (m_instances[i] != m || m.m_owner != (object)this))
					{
						m = new Material(m) { name = m.name + " (Instance)", m_owner = this };
						m_instances[i] = m_shared[i] = m;
					}
				}
				return (Material[])m_shared.Clone();
			}
			set { sharedMaterials = value; }
		}
		public Material material
		{
			get { return materials[0]; }
			set
			{
				sharedMaterial = value;
				if (value != null && value.m_owner == null) { value.m_owner = this; m_instances = new[] { value }; }
			}
		}

		public Bounds bounds
		{
			get
			{
				MeshFilter f = GetComponent<MeshFilter>();
				TextMesh text = GetComponent<TextMesh>();
				Mesh mesh = f != null ? f.sharedMesh : null;
				if (mesh == null && text == null) return new Bounds(transform.position, Vector3.zero);
				// A TextMesh's box comes from LocalBounds, an estimate from line and character
				// counts, unlike Unity, where the bounds come from the mesh of drawn glyphs.
				Bounds local = mesh != null ? mesh.bounds : text.LocalBounds();
				Bounds b = new Bounds(transform.TransformPoint(local.min), Vector3.zero);
				for (int i = 1; i < 8; i++)
					b.Encapsulate(transform.TransformPoint(new Vector3((i & 1) == 0 ? local.min.x : local.max.x, (i & 2) == 0 ? local.min.y : local.max.y, (i & 4) == 0 ? local.min.z : local.max.z)));
				return b;
			}
		}
	}

	public class MeshRenderer : Renderer { }

	public sealed class MeshFilter : Component
	{
		Mesh m_mesh;
		Mesh m_instance;

		public Mesh sharedMesh { get { return m_mesh; } set { m_mesh = value; } }

		// Like Unity, reading mesh gives this filter its own copy of the shared mesh the first time.
		public Mesh mesh
		{
			get
			{
				if (m_mesh == null) m_mesh = m_instance = new Mesh();
				else if (m_instance != m_mesh || m_instance.m_owner != (object)this) { m_mesh = m_instance = m_mesh.Copy(); m_mesh.name += " Instance"; }
				m_mesh.m_owner = this;
				return m_mesh;
			}
			set { m_mesh = m_instance = value; if (value != null && value.m_owner == null) value.m_owner = this; }
		}
	}
}
