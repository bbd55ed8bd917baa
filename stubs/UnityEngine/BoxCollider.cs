// Stand-in for Unity's BoxCollider: an oriented box from centre and size in local space, scaled by the transform's lossyScale.
namespace UnityEngine
{
	public class BoxCollider : Collider
	{
		public Vector3 center;
		public Vector3 size = Vector3.one;

		internal override PhysicsShape GetShape()
		{
			Vector3 s = transform.lossyScale;
			return PhysicsShape.Box(transform.TransformPoint(center), transform.rotation, new Vector3(Mathf.Abs(size.x * s.x), Mathf.Abs(size.y * s.y), Mathf.Abs(size.z * s.z)) * 0.5f);
		}
	}
}
