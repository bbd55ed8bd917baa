using UnityEngine;

namespace lemon.flat
{
	/// <summary>
	/// Thin line left behind a dash: it stretches out along the dash and then shrinks and fades,
	/// going back to its pool at the end.
	/// </summary>
	public class SpeedLine : LemonObject
	{
		public float length = 0.6f;
		ScaleInterpolation m_grow;
		ScaleInterpolation m_shrink;
		ActionList m_lineShow = new ActionList();

		protected override void Awake()
		{
			base.Awake();
			MeshFilter filter = GetComponent<MeshFilter>();
			if (filter == null)
			{
				filter = gameObject.AddComponent<MeshFilter>();
				gameObject.AddComponent<MeshRenderer>();
				// The line grows from its pivot along local y.
				Mesh mesh = filter.mesh;
				mesh.vertices = new Vector3[] { new Vector3(-0.5f, 0, 0), new Vector3(-0.5f, 1, 0), new Vector3(0.5f, 1, 0), new Vector3(0.5f, 0, 0) };
				mesh.triangles = new int[] { 0, 1, 2, 0, 2, 3 };
				mesh.RecalculateNormals();
				mesh.RecalculateBounds();
			}
		}

		/// <summary>
		/// Places the line at position pointing back against the dash direction; time is how long
		/// it takes to stretch out.
		/// </summary>
		public void Prepare(Vector3 direction, float time, Vector3 position)
		{
			transform.position = position;
			transform.rotation = Quaternion.LookRotation(Vector3.forward, -direction);
			Vector3 scale = transform.localScale;
			m_grow = new ScaleInterpolation(transform, new Vector3(scale.x, 0f, 1f), new Vector3(scale.x, length, 1f), time, Ease.OutQuad);
			m_shrink = new ScaleInterpolation(transform, new Vector3(scale.x, 0f, 1f), time * 1.5f, Ease.InQuad);
			m_shrink.useCurrentValueAsStart = true;
			m_lineShow = new ActionList();
			m_lineShow.Add(new ActivateObjectRenderer(this, true));
			m_lineShow.Add(m_grow);
			ActionParallelList fade = new ActionParallelList();
			fade.Add(m_shrink);
			fade.Add(new ColorAlphaObjectInterpolation(this, 0f, time * 1.5f, Ease.InQuad));
			m_lineShow.Add(fade);
			m_lineShow.Add(InstancePoolManager<SpeedLine>.Get().GenerateAddInstanceToPoolAction(this));
		}

		public override Action Show()
		{
			return m_lineShow;
		}

		public override void SetColor(Color color)
		{
			base.SetColor(color);
			GetComponent<Renderer>().material.color = color;
		}
	}
}
