// Stand-in for Unity's Camera: keeps its settings and does the real projection math; renders nothing.
using System.Collections.Generic;

namespace UnityEngine
{
	public class Camera : Behaviour
	{
		static readonly List<Camera> s_cameras = new List<Camera>();
		float m_aspect = -1f;

		public bool orthographic;
		public float orthographicSize = 5f;
		public float fieldOfView = 60f;
		public float nearClipPlane = 0.3f;
		public float farClipPlane = 1000f;
		public CameraClearFlags clearFlags = CameraClearFlags.Skybox;
		public Color backgroundColor = new Color(0.19f, 0.3f, 0.47f, 0f);
		public RenderTexture targetTexture;
		public Rect rect = new Rect(0f, 0f, 1f, 1f);
		public float depth;
		public RenderingPath renderingPath = RenderingPath.UsePlayerSettings;

		internal override void OnAddedInternal() { base.OnAddedInternal(); s_cameras.Add(this); }

		static List<Camera> Live()
		{
			s_cameras.RemoveAll(c => !c);
			return s_cameras.FindAll(c => c.enabled && c.gameObject.activeInHierarchy);
		}

		public static Camera main
		{
			get
			{
				List<Camera> live = Live();
				Camera tagged = live.Find(c => c.gameObject.CompareTag("MainCamera"));
				// With no live camera tagged MainCamera, this stub falls back to the first live
				// camera, unlike Unity, where Camera.main is then null.
				return tagged != null ? tagged : live.Count > 0 ? live[0] : null;
			}
		}

		public Rect pixelRect
		{
			get
			{
				float w = targetTexture != null ? targetTexture.width : Screen.width, h = targetTexture != null ? targetTexture.height : Screen.height;
				return new Rect(rect.x * w, rect.y * h, rect.width * w, rect.height * h);
			}
		}
		public int pixelWidth { get { return Mathf.RoundToInt(pixelRect.width); } }
		public int pixelHeight { get { return Mathf.RoundToInt(pixelRect.height); } }
		public float aspect
		{
			get { return m_aspect > 0f ? m_aspect : pixelHeight > 0 ? pixelRect.width / pixelRect.height : 1f; }
			set { m_aspect = value; }
		}
		public void ResetAspect() { m_aspect = -1f; }

		// Draws nothing: there is no GPU behind this stand-in.
		public void Render() { }

		float HalfHeight(float z) { return orthographic ? orthographicSize : Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad) * z; }

		public Vector3 WorldToViewportPoint(Vector3 p)
		{
			Vector3 l = Quaternion.Inverse(transform.rotation) * (p - transform.position);
			float h = HalfHeight(l.z);
			if (h == 0f) return new Vector3(0.5f, 0.5f, l.z);
			return new Vector3(l.x / (h * aspect) * 0.5f + 0.5f, l.y / h * 0.5f + 0.5f, l.z);
		}
		public Vector3 ViewportToWorldPoint(Vector3 v)
		{
			float h = HalfHeight(v.z);
			Vector3 l = new Vector3((v.x - 0.5f) * 2f * h * aspect, (v.y - 0.5f) * 2f * h, v.z);
			return transform.position + transform.rotation * l;
		}
		public Vector3 ViewportToScreenPoint(Vector3 v)
		{
			Rect r = pixelRect;
			return new Vector3(r.x + v.x * r.width, r.y + v.y * r.height, v.z);
		}
		public Vector3 ScreenToViewportPoint(Vector3 s)
		{
			Rect r = pixelRect;
			return new Vector3((s.x - r.x) / r.width, (s.y - r.y) / r.height, s.z);
		}
		public Vector3 WorldToScreenPoint(Vector3 p) { return ViewportToScreenPoint(WorldToViewportPoint(p)); }
		public Vector3 ScreenToWorldPoint(Vector3 s) { return ViewportToWorldPoint(ScreenToViewportPoint(s)); }
	}
}
