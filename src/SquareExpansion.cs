using UnityEngine;
using lemon;
using flatHeroes;

/// <summary>
/// Square outline that grows and fades out; without renderers of its own its outline is built
/// from SquareLines.
/// </summary>
public class SquareExpansion : ShapeExpansion
{
	protected override void BuildDefaultShape()
	{
		SquareLines lines = new GameObject("square expansion lines").AddComponent<SquareLines>();
		lines.thickness = thickness;
		lines.transform.SetParentAndReset(transform);
		lines.Init();
		lines.color = Color.white;
	}

	public Action Expand(float time, float initialSize, float expandSize, Ease ease)
	{
		return Expand(time, initialSize, expandSize, ease, ease);
	}
}
