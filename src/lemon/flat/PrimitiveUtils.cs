using UnityEngine;

namespace lemon.flat
{
	public static class PrimitiveUtils
	{
		/// <summary>
		/// A primitive (without collider) under an empty parent, offset by pivot, so the parent's
		/// rotation and scale turn it about that point. Returns the parent.
		/// </summary>
		public static Transform GeneratePivoted(PrimitiveType type, Vector3 pivot)
		{
			Transform parent = new GameObject("pivot").transform;
			GameObject primitive = GameObject.CreatePrimitive(type);
			Object.Destroy(primitive.GetComponent<Collider>());
			primitive.transform.parent = parent;
			primitive.transform.localPosition = pivot;
			return parent;
		}
	}
}
