// Stand-in for Unity's Material: keeps its shader and every property set on it; draws nothing.
using System.Collections.Generic;

namespace UnityEngine
{
	public class Material : Object
	{
		Dictionary<int, object> m_props = new Dictionary<int, object>();
		internal object m_owner;

		public Shader shader;
		public int renderQueue = -1;

		Material() : this((Shader)null) { }
		public Material(Shader shader) { this.shader = shader; name = ""; }
		public Material(Material source)
		{
			name = source.name;
			shader = source.shader;
			m_props = new Dictionary<int, object>(source.m_props);
			renderQueue = source.renderQueue;
		}

		T Get<T>(int id, T fallback) { object v; return m_props.TryGetValue(id, out v) && v is T t ? t : fallback; }

		public Color color { get { return GetColor("_Color"); } set { SetColor("_Color", value); } }
		public Texture mainTexture { get { return GetTexture("_MainTex"); } set { SetTexture("_MainTex", value); } }

		public void SetColor(string n, Color c) { m_props[Shader.PropertyToID(n)] = c; }
		public void SetColor(int id, Color c) { m_props[id] = c; }
		public Color GetColor(string n) { return Get(Shader.PropertyToID(n), Color.white); }
		public void SetFloat(string n, float f) { m_props[Shader.PropertyToID(n)] = f; }
		public void SetFloat(int id, float f) { m_props[id] = f; }
		public float GetFloat(string n) { return Get(Shader.PropertyToID(n), 0f); }
		public void SetVector(string n, Vector4 v) { m_props[Shader.PropertyToID(n)] = v; }
		public void SetVector(int id, Vector4 v) { m_props[id] = v; }
		public void SetTexture(string n, Texture t) { m_props[Shader.PropertyToID(n)] = t; }
		public void SetTexture(int id, Texture t) { m_props[id] = t; }
		public Texture GetTexture(string n) { return Get<Texture>(Shader.PropertyToID(n), null); }
	}
}
