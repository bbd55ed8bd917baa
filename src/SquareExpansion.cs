using UnityEngine;
using lemon;
using flatHeroes;

/// <summary>
/// Square outline that grows and fades out; builds its outline from SquareLines when the
/// object has no renderer of its own.
/// </summary>
public class SquareExpansion : ShapeExpansion
{
	public float thickness = 0.05f;

	public override void Init()
	{
		if (GetComponentInChildren<Renderer>() == null)
		{
			SquareLines lines = new GameObject("square expansion lines").AddComponent<SquareLines>();
			lines.thickness = thickness;
			lines.transform.SetParentAndReset(transform);
			lines.Init();
			lines.color = Color.white;
		}
		base.Init();
	}

	public Action Expand(float time, float initialSize, float expandSize, Ease ease)
	{
		return Expand(time, initialSize, expandSize, ease, ease);
	}
}
