/*
 * Builds a disc of circle shapes that can be blown apart and rebuilt. Init lays the circles out
 * row by row and stores each local position. AddColiders and AddRigidBodies give them physics, the
 * explosion action pushes them, and Reset puts them back from the stored positions. Colour and
 * renderer changes are passed on to every circle.
 */
using UnityEngine;
using System.Collections.Generic;
using lemon;

namespace flatHeroes
{
	/// <summary>
	/// Disc of small filled circles laid out in concentric rows (one in the centre, then rows
	/// distancePerCircle apart), each of random radius; used as debris that can be blown apart.
	/// </summary>
	public class ConcentricCircles : LemonObject
	{
		public int numRows = 3;
		public float minCircleRadius = 0.1f;
		public float maxCircleRadius = 0.2f;
		public float distancePerCircle = 0.2f;
		public List<Circle> circles = new List<Circle>();
		/// <summary>
		/// Kept index for index with circles; Reset reads circle i's starting local position from
		/// here.
		/// </summary>
		List<Vector3> m_positions = new List<Vector3>();

		public static ConcentricCircles GenerateGameObject()
		{
			return new GameObject("ConcentricCircles").AddComponent<ConcentricCircles>();
		}

		public void Init()
		{
			for (int row = 0; row < numRows; ++row)
			{
				// Row 0 has radius zero and always holds a single circle.
				float rowRadius = row * distancePerCircle;
				// Row r holds about as many circles as fit along its circumference.
				int count = Mathf.Max(1, Mathf.RoundToInt(Mathf.PI * 2f * row));
				// With the default three rows this gives 1, 6 and 13 circles (2π·r rounded), 20 in
				// all.
				for (int i = 0; i < count; ++i)
				{
					float angle = Mathf.PI * 2f * i / count;
					Circle circle = Circle.GenerateGameObject();
					circle.name = "concentric circle " + row + " " + i;
					circle.transform.parent = transform;
					circle.transform.localRotation = Quaternion.identity;
					circle.transform.localScale = Vector3.one;
					circle.transform.localPosition = new Vector3(Mathf.Sin(angle), Mathf.Cos(angle), 0f) * rowRadius;
					circle.outRadius = Random.Range(minCircleRadius, maxCircleRadius);
					circle.inRadius = 0f;
					circle.numSegments = 16;
					circle.Init();
					circles.Add(circle);
					m_positions.Add(circle.transform.localPosition);
				}
			}
			m_showImmediate.Add(new ActivateObjectRenderer(this, true));
		}

		public void AddColiders()
		{
			// Each collider's radius matches the circle's drawn outer radius.
			for (int i = 0; i < circles.Count; ++i)
				circles[i].gameObject.AddComponent<SphereCollider>().radius = circles[i].outRadius;
		}

		public void AddRigidBodies()
		{
			for (int i = 0; i < circles.Count; ++i)
				circles[i].AddRigidBody();
		}

		/// <summary>
		/// Puts every circle back in its place, at rest.
		/// </summary>
		public void Reset()
		{
			for (int i = 0; i < circles.Count; ++i)
			{
				Circle circle = circles[i];
				circle.transform.localPosition = m_positions[i];
				circle.transform.localRotation = Quaternion.identity;
				// Circles without a rigid body are only moved back; those with one also lose their
				// velocity and spin, so they stay at rest.
				if (circle.myRigidbody != null)
				{
					circle.myRigidbody.velocity = Vector3.zero;
					circle.myRigidbody.angularVelocity = Vector3.zero;
				}
			}
		}

		public AddExplosionAction GenerateAddExposionAction(Vector3 origin, float force)
		{
			// With no origin transform, the action pushes from this fixed world point.
			return new AddExplosionAction(this, origin, null, force);
		}

		public AddExplosionAction GenerateAddExposionAction(Transform origin, float force)
		{
			// The transform's position is read when the action runs, not when it is built.
			return new AddExplosionAction(this, Vector3.zero, origin, force);
		}

		public override void SetColor(Color color)
		{
			base.SetColor(color);
			for (int i = 0; i < circles.Count; ++i)
				circles[i].color = color;
		}

		public override void ActivateRenderer(bool active)
		{
			base.ActivateRenderer(active);
			for (int i = 0; i < circles.Count; ++i)
				circles[i].ActivateRenderer(active);
		}

		/// <summary>
		/// Pushes every circle away from origin (the transform's position when one is given).
		/// </summary>
		public class AddExplosionAction : Action
		{
			public Vector3 origin;
			public Transform originTransform;
			public float force;
			public float radius = 10f;
			ConcentricCircles m_target;

			public AddExplosionAction(ConcentricCircles target, Vector3 origin, Transform originTransform, float force)
			{
				m_target = target;
				this.origin = origin;
				this.originTransform = originTransform;
				this.force = force;
			}

			protected override ActionStatus Step()
			{
				// Runs once and stops. Circles with no rigid body, as before AddRigidBodies, are
				// left alone, and the push reaches only within radius of the centre.
				Vector3 center = originTransform != null ? originTransform.position : origin;
				List<Circle> circles = m_target.circles;
				for (int i = 0; i < circles.Count; ++i)
				{
					if (circles[i].myRigidbody != null)
						circles[i].myRigidbody.AddExplosionForce(force, center, radius);
				}
				return ActionStatus.Stopped;
			}
		}
	}
}
