using UnityEngine;

namespace lemon.flat.ui
{
	/// <summary>
	/// On/off box: a rounded square outline with a filled square inside that grows in when the
	/// toggle turns on and shrinks away when it turns off. The status changes as the turn starts.
	/// </summary>
	public class Toggle : LemonObject
	{
		public enum Status
		{
			Off,
			On
		}

		public float size = 1f;
		RoundedQuad m_box;
		RoundedQuad m_fill;
		public Status status { get; private set; }

		public static Toggle GenerateGameObject()
		{
			Toggle toggle = new GameObject("Toggle").AddComponent<Toggle>();
			toggle.Init();
			return toggle;
		}

		void Init()
		{
			m_box = RoundedQuad.GenerateGameObject();
			m_box.name = "toggle box";
			m_box.outWidth = m_box.outHeight = size;
			m_box.outCornerRadius = size * 0.15f;
			m_box.inWidth = m_box.inHeight = size * 0.7f;
			m_box.MakeInsideRadiusRelativeToOutside();
			m_box.Init();
			m_box.transform.SetParentAndReset(transform);
			m_box.transform.localScale = Vector3.zero;

			m_fill = RoundedQuad.GenerateGameObject();
			m_fill.name = "toggle fill";
			m_fill.outWidth = m_fill.outHeight = size * 0.5f;
			m_fill.outCornerRadius = size * 0.08f;
			m_fill.inWidth = m_fill.inHeight = 0f;
			m_fill.Init();
			m_fill.transform.SetParentAndReset(m_box.transform);
			m_fill.transform.localScale = Vector3.zero;
			status = Status.Off;

			m_show.Add(new ScaleInterpolation(m_box.transform, 0f, 1f, 0.3f, Ease.OutBack));
			m_showImmediate.Add(new SetScaleAction(m_box.transform, Vector3.one));
			m_hide.Add(new ScaleInterpolation(m_box.transform, 0f, 0.2f, Ease.InQuad));
		}

		public Action GetTurnOnAction()
		{
			return new TurnAction(this, Status.On, 1f, Ease.OutBack);
		}

		public Action GetTurnOffAction()
		{
			return new TurnAction(this, Status.Off, 0f, Ease.InQuad);
		}

		public override void SetColor(Color color)
		{
			base.SetColor(color);
			if (m_box == null)
				return;
			m_box.color = color;
			m_fill.color = color;
		}

		//================================================================================

		/// <summary>
		/// Sets the status when it starts, then scales the fill to its new size.
		/// </summary>
		class TurnAction : ScaleInterpolation
		{
			Toggle m_toggle;
			Status m_status;

			public TurnAction(Toggle toggle, Status status, float fillScale, Ease ease) : base(toggle.m_fill.transform, fillScale, 0.2f, ease)
			{
				m_toggle = toggle;
				m_status = status;
				useCurrentValueAsStart = true;
			}

			protected override void OnStart()
			{
				m_toggle.status = m_status;
				base.OnStart();
			}
		}
	}
}
