using UnityEngine;
using lemon;

/// <summary>
/// A shape (the renderers of this object and its children) that grows from one size to another
/// while fading out, then hides.
/// </summary>
public class ShapeExpansion : LemonObject
{
	protected Renderer[] m_renderers;

	public virtual void Init()
	{
		m_renderers = GetComponentsInChildren<Renderer>(true);
		// The fade keeps the colour the shape was made with and only changes its alpha.
		if (m_renderers.Length > 0)
			SetColor(m_renderers[0].material.color);
		ActivateRenderer(false);
	}

	public Action Expand(float time, float initialSize, float expandSize, Ease expandEase, Ease transparencyEase)
	{
		ActionParallelList expand = new ActionParallelList();
		expand.Add(new ColorAlphaObjectInterpolation(this, 1f, 0f, time, transparencyEase));
		expand.Add(new ScaleInterpolation(transform, initialSize, expandSize, time, expandEase));
		ActionList sequence = new ActionList();
		sequence.Add(new ActivateObjectRenderer(this, true));
		sequence.Add(expand);
		sequence.Add(new ActivateObjectRenderer(this, false));
		return sequence;
	}

	public override void SetColor(Color color)
	{
		base.SetColor(color);
		for (int i = 0; m_renderers != null && i < m_renderers.Length; ++i)
			m_renderers[i].material.color = color;
	}

	public override void ActivateRenderer(bool active)
	{
		base.ActivateRenderer(active);
		for (int i = 0; m_renderers != null && i < m_renderers.Length; ++i)
			m_renderers[i].enabled = active;
	}
}
