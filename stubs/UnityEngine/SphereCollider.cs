// Stand-in for Unity's SphereCollider: centre and radius in local space, scaled by the largest axis of the transform's lossyScale.
namespace UnityEngine
{
	public class SphereCollider : Collider
	{
		public Vector3 center;
		public float radius = 0.5f;

		internal override PhysicsShape GetShape()
		{
			Vector3 c = transform.TransformPoint(center);
			return PhysicsShape.Capsule(c, c, radius * MaxAbs(transform.lossyScale));
		}
	}
}
