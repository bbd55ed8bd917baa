using UnityEngine;
using lemon;

namespace flatHeroes
{
	/// <summary>
	/// Put on a rigid piece: while shatteringActive, a hit faster than minImpactSpeed hides the
	/// piece and blows its triangle chunks away from the contact point.
	/// </summary>
	public class ShatterOnCollision : MonoBehaviour
	{
		public bool shatteringActive = true;
		public float minImpactSpeed;
		public float explosionPower = 2f;
		TriangleSplitter m_splitter;
		Renderer m_renderer;
		bool m_shattered;

		public void Init(float minImpactSpeed, int tesselationLevel, int componentBits)
		{
			this.minImpactSpeed = minImpactSpeed;
			m_renderer = GetComponent<Renderer>();
			m_splitter = gameObject.AddComponent<TriangleSplitter>();
			m_splitter.Init(gameObject, tesselationLevel, componentBits);
			m_splitter.parent.transform.parent = transform;
			m_splitter.parent.SetActive(false);
		}

		void OnCollisionEnter(Collision collision)
		{
			if (!shatteringActive || m_shattered || collision.relativeVelocity.magnitude < minImpactSpeed)
				return;
			Vector3 origin = collision.contacts.Length > 0 ? collision.contacts[0].point : transform.position;
			Shatter(origin, collision.relativeVelocity.magnitude * 0.1f + explosionPower);
		}

		public void Shatter(Vector3 origin, float power)
		{
			m_shattered = true;
			m_renderer.enabled = false;
			m_splitter.parent.SetActive(true);
			m_splitter.ExplodeOrigin(origin, power);
		}

		/// <summary>
		/// Puts the chunks back; the piece shows again when showPiece is set.
		/// </summary>
		public void Reset(bool showPiece)
		{
			m_shattered = false;
			m_splitter.Reconstruct();
			m_splitter.parent.SetActive(false);
			m_renderer.enabled = showPiece;
		}

		public class SetShatteringActive : Action
		{
			ShatterOnCollision m_target;
			bool m_active;

			public SetShatteringActive(ShatterOnCollision target, bool active)
			{
				m_target = target;
				m_active = active;
			}

			protected override ActionStatus Step()
			{
				m_target.shatteringActive = m_active;
				return ActionStatus.Stopped;
			}
		}
	}
}
