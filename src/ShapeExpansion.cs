using UnityEngine;
using lemon;
using lemon.flat;

/// <summary>
/// A shape (the renderers of this object and its children) that grows from one size to another
/// while fading out, then hides. Without renderers of its own it builds a thin unit ring.
/// </summary>
public class ShapeExpansion : LemonObject
{
	public float thickness = 0.05f;
	protected Renderer[] m_renderers;
	ActionList m_expand;
	ColorAlphaObjectInterpolation m_fade;
	ScaleInterpolation m_scale;

	public virtual void Init()
	{
		if (GetComponentInChildren<Renderer>() == null)
			BuildDefaultShape();
		m_renderers = GetComponentsInChildren<Renderer>(true);
		// The fade keeps the colour the shape was made with and only changes its alpha.
		if (m_renderers.Length > 0)
			SetColor(m_renderers[0].material.color);
		ActivateRenderer(false);
	}

	protected virtual void BuildDefaultShape()
	{
		RoundedQuad ring = RoundedQuad.GenerateGameObject();
		ring.outWidth = ring.outHeight = 1f;
		ring.inWidth = ring.inHeight = 1f - thickness * 2f;
		ring.MakeItCircle();
		ring.Init();
		ring.transform.SetParentAndReset(transform);
		ring.color = Color.white;
	}

	/// <summary>
	/// Returns the same action every call, set to the given values.
	/// </summary>
	public Action Expand(float time, float initialSize, float expandSize, Ease expandEase, Ease transparencyEase)
	{
		if (m_expand == null)
		{
			m_fade = new ColorAlphaObjectInterpolation(this, 1f, 0f, time, transparencyEase);
			m_scale = new ScaleInterpolation(transform, initialSize, expandSize, time, expandEase);
			ActionParallelList expand = new ActionParallelList();
			expand.Add(m_fade);
			expand.Add(m_scale);
			m_expand = new ActionList();
			m_expand.Add(new ActivateObjectRenderer(this, true));
			m_expand.Add(expand);
			m_expand.Add(new ActivateObjectRenderer(this, false));
		}
		m_fade.Set(1f, 0f, time, transparencyEase);
		m_scale.Set(Vector3.one * initialSize, Vector3.one * expandSize, time, expandEase);
		return m_expand;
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
