using UnityEngine;
using lemon;

namespace flatHeroes
{
	/// <summary>
	/// One pooled segment of a snake's trail: a disc whose trigger kills the players it touches.
	/// The owner places the segments along its path every frame.
	/// </summary>
	public class Snake : MonoBehaviour
	{
		public float radius = 0.15f;

		private Circle m_body;
		private SphereCollider m_collider;
		private KillPlayerOnTrigger m_killer;

		void Awake()
		{
			m_body = Circle.GenerateGameObject();
			m_body.name = "snake segment";
			m_body.numSegments = 12;
			m_body.inRadius = 0;
			m_body.outRadius = radius;
			m_body.space = 0;
			m_body.Init();
			m_body.transform.SetParentAndReset(transform);

			m_collider = GetComponent<SphereCollider>();
			if (m_collider == null)
			{
				m_collider = gameObject.AddComponent<SphereCollider>();
			}
			m_collider.isTrigger = true;
			m_collider.radius = radius;
			m_killer = gameObject.AddComponent<KillPlayerOnTrigger>();
		}

		public void Reset()
		{
			if (m_body == null)
				return;
			m_body.transform.localScale = Vector3.one;
			m_killer.currentlyActive = true;
		}

		/// <summary>
		/// Segments grow from nothing to full size; a harmless one is only drawn.
		/// </summary>
		public void SetScale(float scale, bool harmful)
		{
			m_body.transform.localScale = Vector3.one * scale;
			m_collider.radius = radius * scale;
			m_killer.currentlyActive = harmful;
		}

		public void SetColor(Color color)
		{
			m_body.color = color;
		}
	}
}
