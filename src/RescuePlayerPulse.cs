/*
 * Builds a one-shot expanding ring effect. Init assembles explodeAnimation, which shows the
 * object, grows its outer radius from 0 to finalSize while tweening its colour over time, then
 * hides it and calls OnFinish. While the radius tween runs, Update thins the ring, and SetColor
 * only works after Init has created the colour tween.
 */
using UnityEngine;
using lemon;
using lemon.flat;

public class RescuePlayerPulse : NewCircle
{
	private LemonObject.ColorObjectInterpolation m_colorInterpolation = null;
	public ActionList explodeAnimation { get; private set; }
	private float finalThickness = 0;
	[Header("Animation")]
	private float finalSize = 6;
	public bool isInAPool = false;
	private float time = 3.2f;
	private float delayTime = 0.001f;
	private NewCircle.OutRadiusInterpolation m_outRadiusInterpolation;

	public static RescuePlayerPulse GenerateGameObject()
	{
		GameObject go = new GameObject();
		Destroy(go.GetComponent<Collider>());
		go.AddComponent<MeshFilter>();
		go.AddComponent<MeshRenderer>();
		RescuePlayerPulse enemy = go.AddComponent<RescuePlayerPulse>();
		return enemy;
	}
	public override void Init()
	{
		// Init runs once: after explodeAnimation exists, later calls leave the built sequence
		// untouched.
		if (explodeAnimation != null)
		{
			return;
		}

		base.Init();

		m_colorInterpolation = new ColorObjectInterpolation(this, Color.black, Color.black, time, Ease.OutCubic);
		ActionParallelList appearAction = new ActionParallelList();
		appearAction.Add(new ActivateGameObject(gameObject, true));
		appearAction.Add(m_colorInterpolation);
		m_outRadiusInterpolation = new OutRadiusInterpolation(this, 0.0f, finalSize, time, Ease.OutQuad);
		appearAction.Add(m_outRadiusInterpolation);
		// The inner radius starts at 0, and Update then overrides it on every frame while the
		// radius tween is active.
		appearAction.Add(new SetInRadious(this, 0.0f));

		explodeAnimation = new ActionList();
		explodeAnimation.Add(appearAction);
		explodeAnimation.Add(new ActivateGameObject(gameObject, false));
		explodeAnimation.Add(new DelegateAction(OnFinish));
	}
	private float initThickness = 0.05f;
	private void Update()
	{
		if (m_outRadiusInterpolation.isActive)
		{
			// Thickness goes linearly from initThickness to finalThickness over time. With 0.05, 0
			// and 3.2, at accumTime 1.6 the ring is 0.025 thick.
			inRadius = outRadius - Mathf.Lerp(initThickness, finalThickness, m_outRadiusInterpolation.accumTime / time);
		}
	}
	public void SetColor(Color startColor, Color endColor)
	{
		m_colorInterpolation.start = startColor;
		m_colorInterpolation.end = endColor;
	}

	private void OnFinish()
	{
		// Only pooled instances go back to the pool when the sequence ends.
		if (isInAPool)
		{
			InstancePoolManager<RescuePlayerPulse>.Get().AddInstanceToPool(this);
		}
	}
}
