using UnityEngine;
using lemon;

namespace flatHeroes
{
	/// <summary>
	/// Ring split into numSubCircles arcs, each its own Circle. Every arc spans a size between
	/// minSubCircleSize and maxSubCircleSize radians; the arcs start evenly around the ring.
	/// </summary>
	public class CircleOfCircles : LemonObject
	{
		public float outRadius = 1f;
		public float inRadius = 0.9f;
		public float minSubCircleSize = Mathf.PI;
		public float maxSubCircleSize = Mathf.PI;
		public int numSegmentsPerSubCircle = 16;
		public int numSubCircles = 3;
		public Circle[] subCircles;

		public static CircleOfCircles GenerateGameObject()
		{
			return new GameObject("CircleOfCircles").AddComponent<CircleOfCircles>();
		}

		public void Init()
		{
			subCircles = new Circle[numSubCircles];
			float step = Mathf.PI * 2f / numSubCircles;
			for (int i = 0; i < numSubCircles; ++i)
			{
				Circle circle = Circle.GenerateGameObject();
				circle.name = "sub circle " + i;
				circle.transform.SetParentAndReset(transform);
				circle.outRadius = outRadius;
				circle.inRadius = inRadius;
				circle.numSegments = numSegmentsPerSubCircle;
				circle.space = Mathf.PI * 2f - Random.Range(minSubCircleSize, maxSubCircleSize);
				circle.angleOffset = step * i;
				circle.Init();
				subCircles[i] = circle;
			}
		}

		public override void SetColor(Color color)
		{
			base.SetColor(color);
			if (subCircles == null)
				return;
			for (int i = 0; i < subCircles.Length; ++i)
				subCircles[i].color = color;
		}
	}
}
