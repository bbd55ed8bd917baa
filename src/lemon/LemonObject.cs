using UnityEngine;

namespace lemon
{
	/// <summary>
	/// Base of every showable object: it keeps a colour and three action lists (show, hide and
	/// immediate show) that derived classes fill. Running a show marks the object active (OnActive)
	/// and starting a hide marks it inactive (OnDeactive).
	/// </summary>
	public class LemonObject : MonoBehaviour
	{
		protected ActionParallelList m_show;
		protected ActionParallelList m_hide;
		protected ActionParallelList m_showImmediate;

		private bool m_activateRenderers = true;

		private Color m_color;
		private bool m_lemonActive;

		public LemonObject()
		{
			// Built with the object rather than in Awake, since some derived classes declare an
			// Awake of their own that does not call this one.
			m_show = new StateList(this, true);
			m_hide = new StateList(this, false);
			m_showImmediate = new StateList(this, true);
		}

		protected virtual void Awake() { }

		public Color color
		{
			get { return m_color; }
			set { SetColor(value); }
		}

		public bool lemonActive
		{
			get { return m_lemonActive; }
			set
			{
				if (m_lemonActive == value)
					return;
				m_lemonActive = value;
				if (value)
					OnActive();
				else
					OnDeactive();
			}
		}

		public virtual Action Show() { return m_show; }
		public virtual Action Hide() { return m_hide; }
		public Action ShowInmediate() { return m_showImmediate; }

		public virtual void OnActive() { }
		public virtual void OnDeactive() { }

		public virtual void SetColor(Color color)
		{
			m_color = color;
		}

		/// <summary>
		/// Changes red, green and blue and keeps the current alpha.
		/// </summary>
		public void SetOpaqueColor(Color color)
		{
			SetColor(new Color(color.r, color.g, color.b, m_color.a));
		}

		public void SetAlpha(float alpha)
		{
			SetColor(new Color(m_color.r, m_color.g, m_color.b, alpha));
		}

		public Material material
		{
			get { return GetMaterial(); }
			set { SetMaterial(value); }
		}

		public virtual Material GetMaterial()
		{
			return GetComponent<Renderer>().material;
		}

		public virtual void SetMaterial(Material material)
		{
			GetComponent<Renderer>().material = material;
		}

		public virtual void SetSharedMaterial(Material material)
		{
			GetComponent<Renderer>().sharedMaterial = material;
		}

		/// <summary>
		/// Whether the renderers are on; setting it calls ActivateRenderer.
		/// </summary>
		public bool activateRenderers
		{
			get { return m_activateRenderers; }
			set { ActivateRenderer(value); }
		}

		public virtual void ActivateRenderer(bool active)
		{
			m_activateRenderers = active;
			Renderer r = GetComponent<Renderer>();
			if (r != null)
				r.enabled = active;
		}

		public void SetShowTimeMode(TimeMode mode) { m_show.timeMode = mode; m_showImmediate.timeMode = mode; }
		public void SetHideTimeMode(TimeMode mode) { m_hide.timeMode = mode; }
		public void SetShowTimeScale(float factor) { m_show.timeFactor = factor; }
		public void SetHideTimeScale(float factor) { m_hide.timeFactor = factor; }
		public void SetShowOverrideTimeMode(bool canBeOverriden) { m_show.timeOptionsCanBeOverriden = canBeOverriden; }

		/// <summary>
		/// Show fades the alpha from 0 to 1; hide fades it to 0. Replaces the show and hide lists.
		/// </summary>
		public void GenerateFadeShow(float showTime, float hideTime, Ease showEase, Ease hideEase)
		{
			m_show.Clear();
			m_hide.Clear();
			m_show.Add(new ColorAlphaObjectInterpolation(this, 0f, 1f, showTime, showEase));
			ColorAlphaObjectInterpolation fadeOut = new ColorAlphaObjectInterpolation(this, 0f, hideTime, hideEase);
			fadeOut.useCurrentValueAsStart = true;
			m_hide.Add(fadeOut);
		}

		/// <summary>
		/// Fade plus a local move: the show comes in by showOffset to where the object stands when
		/// it starts, the hide leaves by hideOffset (showOffset if not given) and puts the object back
		/// once it is invisible.
		/// </summary>
		public void GenerateFadeMovementShow(float showTime, float hideTime, Ease showEase, Ease hideEase, Vector3 showOffset)
		{
			GenerateFadeMovementShow(showTime, hideTime, showEase, hideEase, showOffset, showOffset);
		}

		public void GenerateFadeMovementShow(float showTime, float hideTime, Ease showEase, Ease hideEase, Vector3 showOffset, Vector3 hideOffset)
		{
			GenerateFadeMovement(showTime, hideTime, showEase, hideEase, showOffset, hideOffset, false);
		}

		/// <summary>
		/// Like GenerateFadeMovementShow, but the hide goes back the way the show came.
		/// </summary>
		public void GenerateFadeMovementShow2(float showTime, float hideTime, Ease showEase, Ease hideEase, Vector3 offset)
		{
			GenerateFadeMovement(showTime, hideTime, showEase, hideEase, offset, -offset, false);
		}

		public void GenerateFadeMovementShow2(float showTime, float hideTime, Ease showEase, Ease hideEase, Vector3 showOffset, Vector3 hideOffset)
		{
			GenerateFadeMovement(showTime, hideTime, showEase, hideEase, showOffset, -hideOffset, false);
		}

		/// <summary>
		/// Like GenerateFadeMovementShow, with the offsets in world space.
		/// </summary>
		public void GenerateFadeMovementShow3(float showTime, float hideTime, Ease showEase, Ease hideEase, Vector3 showOffset)
		{
			GenerateFadeMovement(showTime, hideTime, showEase, hideEase, showOffset, showOffset, true);
		}

		public void GenerateFadeMovementShow3(float showTime, float hideTime, Ease showEase, Ease hideEase, Vector3 showOffset, Vector3 hideOffset)
		{
			GenerateFadeMovement(showTime, hideTime, showEase, hideEase, showOffset, hideOffset, true);
		}

		private void GenerateFadeMovement(float showTime, float hideTime, Ease showEase, Ease hideEase, Vector3 showOffset, Vector3 hideOffset, bool world)
		{
			GenerateFadeShow(showTime, hideTime, showEase, hideEase);
			OffsetMove moveIn = new OffsetMove(transform, showOffset, showTime, showEase, true, world);
			OffsetMove moveOut = new OffsetMove(transform, hideOffset, hideTime, hideEase, false, world);
			moveIn.pair = moveOut;
			moveOut.pair = moveIn;
			m_show.Add(moveIn);
			m_hide.Add(moveOut);
		}

		/// <summary>
		/// Show scales from zero to scale, hide scales back to zero.
		/// </summary>
		public void GenerateScaleShowAction(float showTime, float hideTime, Ease showEase, Ease hideEase, Vector3 scale)
		{
			m_show.Clear();
			m_hide.Clear();
			m_show.Add(new ScaleInterpolation(transform, Vector3.zero, scale, showTime, showEase));
			m_hide.Add(new ScaleInterpolation(transform, scale, Vector3.zero, hideTime, hideEase));
		}

		//================================================================================

		private class StateList : ActionParallelList
		{
			private LemonObject m_owner;
			private bool m_active;

			public StateList(LemonObject owner, bool active)
			{
				m_owner = owner;
				m_active = active;
			}

			protected override void OnStart()
			{
				m_owner.lemonActive = m_active;
				base.OnStart();
			}
		}

		private class OffsetMove : Action
		{
			public OffsetMove pair;
			private Transform m_target;
			private Vector3 m_offset;
			private Vector3 m_rest;
			private float m_time;
			private Ease m_ease;
			private bool m_in;
			private bool m_world;

			public OffsetMove(Transform target, Vector3 offset, float time, Ease ease, bool moveIn, bool world)
			{
				m_target = target;
				m_offset = offset;
				m_time = time > 0f ? time : 0.01f;
				m_ease = ease;
				m_in = moveIn;
				m_world = world;
			}

			protected override void OnStart()
			{
				// An interrupted opposite move puts the object back at its rest place first.
				if (pair != null && pair.IsActive())
					pair.Stop();
				m_rest = m_world ? m_target.position : m_target.localPosition;
				Apply(0f);
			}

			protected override ActionStatus Step()
			{
				float ratio = Mathf.Clamp01(GetActiveTime() / m_time);
				Apply(Easings.InterpolateEase(m_ease, ratio));
				return ratio >= 1f ? ActionStatus.Stopped : ActionStatus.Started;
			}

			protected override void OnStop()
			{
				Put(m_rest);
			}

			protected override void OnFinish()
			{
				Apply(1f);
				if (!m_in)
					Put(m_rest);
				base.OnFinish();
			}

			private void Apply(float t)
			{
				Put(m_in ? m_rest - m_offset * (1f - t) : m_rest + m_offset * t);
			}

			// The same way back: a move in becomes a move out to where it came from, and the other way round.
			public override Action GenerateInverse()
			{
				Action inverse = new OffsetMove(m_target, -m_offset, m_time, Easings.GetOpposite(m_ease), !m_in, m_world);
				inverse.CopyAttributes(this);
				return inverse;
			}

			private void Put(Vector3 p)
			{
				if (m_world)
					m_target.position = p;
				else
					m_target.localPosition = p;
			}
		}

		//================================================================================

		/// <summary>
		/// Interpolates the alpha of a LemonObject. Without a start, the start is the alpha the
		/// object has when the action is built, or when it starts if useCurrentValueAsStart is set.
		/// </summary>
		public class ColorAlphaObjectInterpolation : FloatInterpolation
		{
			public bool useCurrentValueAsStart;
			private LemonObject m_target;

			public ColorAlphaObjectInterpolation() : base(0f, 0f, 0f, Ease.Linear) { }

			public ColorAlphaObjectInterpolation(LemonObject target, float end, float time, Ease style) : base(target.color.a, end, time, style)
			{
				m_target = target;
			}

			public ColorAlphaObjectInterpolation(LemonObject target, float start, float end, float time, Ease style) : base(start, end, time, style)
			{
				m_target = target;
			}

			/// <summary>
			/// Retargets a pooled instance; it will start from the alpha the object has then.
			/// </summary>
			public void Set(LemonObject target, float end, float time, Ease style)
			{
				m_target = target;
				useCurrentValueAsStart = true;
				Set(target.color.a, end, time, style);
			}

			protected override void OnStart()
			{
				if (useCurrentValueAsStart)
					m_start = m_target.color.a;
				base.OnStart();
				m_target.SetAlpha(val);
			}

			protected override ActionStatus Step()
			{
				ActionStatus ret = base.Step();
				m_target.SetAlpha(val);
				return ret;
			}

			protected override void OnFinish()
			{
				base.OnFinish();
				m_target.SetAlpha(val);
			}

			public override Action GenerateInverse()
			{
				ColorAlphaObjectInterpolation inverse = new ColorAlphaObjectInterpolation(m_target, m_end, m_start, GetTime(), Easings.GetOpposite(m_ease));
				inverse.CopyAttributes(this);
				return inverse;
			}
		}

		/// <summary>
		/// Interpolates the colour of a LemonObject. Without a start, the start is the colour the
		/// object has when the action is built, or when it starts if useCurrentValueAsStart is set.
		/// </summary>
		public class ColorObjectInterpolation : ColorInterpolation
		{
			public LemonObject target;
			public bool useCurrentValueAsStart;

			public ColorObjectInterpolation(LemonObject target, Color end, float time, Ease style) : base(target.color, end, time, style)
			{
				this.target = target;
			}

			public ColorObjectInterpolation(LemonObject target, Color start, Color end, float time, Ease style) : base(start, end, time, style)
			{
				this.target = target;
			}

			protected override void OnStart()
			{
				if (useCurrentValueAsStart)
					m_start = target.color;
				val = m_start;
				base.OnStart();
			}

			protected override ActionStatus Step()
			{
				ActionStatus ret = base.Step();
				target.color = val;
				return ret;
			}

			protected override void OnFinish()
			{
				base.OnFinish();
				target.color = val;
			}
		}

		/// <summary>
		/// Alternates between two colours, the switching frequency going from startFrequency to
		/// endFrequency (in Hz) along the ease; it ends on colorB.
		/// </summary>
		public class ColorInterpolationFlicker : Action
		{
			private LemonObject m_target;
			private Color m_colorA;
			private Color m_colorB;
			private float m_time;
			private float m_startFrequency;
			private float m_endFrequency;
			private Ease m_ease;
			private float m_phase;

			public ColorInterpolationFlicker(LemonObject target, Color colorA, Color colorB, float time, float startFrequency, float endFrequency, Ease ease)
			{
				m_target = target;
				m_colorA = colorA;
				m_colorB = colorB;
				m_time = time > 0f ? time : 0.01f;
				m_startFrequency = startFrequency;
				m_endFrequency = endFrequency;
				m_ease = ease;
			}

			protected override void OnStart()
			{
				m_phase = 0f;
				m_target.color = m_colorA;
			}

			protected override ActionStatus Step()
			{
				float ratio = Mathf.Clamp01(GetActiveTime() / m_time);
				m_phase += Mathf.Lerp(m_startFrequency, m_endFrequency, Easings.InterpolateEase(m_ease, ratio)) * m_deltaTime;
				m_target.color = ((int)(m_phase * 2f)) % 2 == 0 ? m_colorA : m_colorB;
				return ratio >= 1f ? ActionStatus.Stopped : ActionStatus.Started;
			}

			protected override void OnFinish()
			{
				m_target.color = m_colorB;
				base.OnFinish();
			}
		}

		public class SetColorObjectAction : Action
		{
			public Color color;
			private LemonObject m_target;

			public SetColorObjectAction(LemonObject target, Color color)
			{
				m_target = target;
				this.color = color;
			}

			protected override ActionStatus Step()
			{
				m_target.color = color;
				return ActionStatus.Stopped;
			}
		}

		public class SetColorAlphaObjectAction : Action
		{
			private LemonObject m_target;
			private float m_alpha;

			public SetColorAlphaObjectAction(LemonObject target, float alpha)
			{
				m_target = target;
				m_alpha = alpha;
			}

			protected override ActionStatus Step()
			{
				m_target.SetAlpha(m_alpha);
				return ActionStatus.Stopped;
			}
		}

		/// <summary>
		/// Sets lemonActive.
		/// </summary>
		public class Activate : Action
		{
			private LemonObject m_target;
			private bool m_active;

			public Activate(LemonObject target, bool active)
			{
				m_target = target;
				m_active = active;
			}

			protected override ActionStatus Step()
			{
				m_target.lemonActive = m_active;
				return ActionStatus.Stopped;
			}
		}

		public class ActivateObjectRenderer : Action
		{
			private LemonObject m_target;
			private bool m_active;

			public ActivateObjectRenderer(LemonObject target, bool active)
			{
				m_target = target;
				m_active = active;
			}

			protected override ActionStatus Step()
			{
				m_target.ActivateRenderer(m_active);
				return ActionStatus.Stopped;
			}
		}
	}
}
