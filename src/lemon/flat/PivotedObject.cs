using UnityEngine;

namespace lemon.flat
{
	/// <summary>
	/// A pivot transform with one child quad offset from it, so scaling or rotating the pivot
	/// grows or turns the quad about that point.
	/// </summary>
	public class PivotedObject : LemonObject
	{
		public GameObject target;

		/// <summary>
		/// size is the quad's scale; offset is the quad's centre relative to the pivot.
		/// </summary>
		public static PivotedObject GenerateGameObjectQuad(Vector3 size, Vector3 offset)
		{
			PivotedObject pivot = new GameObject("PivotedObject").AddComponent<PivotedObject>();
			pivot.target = GameObject.CreatePrimitive(PrimitiveType.Quad);
			Destroy(pivot.target.GetComponent<Collider>());
			pivot.target.name = "pivoted quad";
			pivot.target.transform.SetParentAndReset(pivot.transform);
			pivot.target.transform.localScale = size;
			pivot.target.transform.localPosition = offset;
			return pivot;
		}

		public override void SetColor(Color color)
		{
			base.SetColor(color);
			target.GetComponent<Renderer>().material.color = color;
		}

		public override void ActivateRenderer(bool active)
		{
			base.ActivateRenderer(active);
			target.GetComponent<Renderer>().enabled = active;
		}
	}
}
