// Stand-in for Unity's CapsuleCollider: a segment along the local axis given by direction (0 x, 1 y, 2 z) with a radius, scaled by the transform.
namespace UnityEngine
{
	public class CapsuleCollider : Collider
	{
		public Vector3 center;
		public float radius = 0.5f, height = 2f;
		public int direction = 1;

		internal override PhysicsShape GetShape()
		{
			Vector3 s = transform.lossyScale, axis = Vector3.zero;
			axis[direction] = 1f;
			float along = Mathf.Abs(s[direction]), across = 0f;
			for (int i = 0; i < 3; i++) if (i != direction) across = Mathf.Max(across, Mathf.Abs(s[i]));
			float r = radius * across, half = Mathf.Max(0f, height * along * 0.5f - r);
			Vector3 c = transform.TransformPoint(center), d = transform.rotation * axis * half;
			return PhysicsShape.Capsule(c - d, c + d, r);
		}
	}
}
